/*
 * A URP render-graph pass that runs after normal rendering, clears the camera target to black and
 * redraws the world as a scan view. It draws a persistent cloud of random raycast hit points as
 * short red strokes, every directed pipe connection as a gold line, and each prop with at least
 * one connected connection point as an instanced wireframe. Batch rebuilds a world-space line mesh
 * on the CPU every frame and draws it once. WireframeBatch holds a fixed outline mesh per prop
 * prototype and draws all its instances with one indirect call. Both batch types follow start,
 * fill, end inside a single ExecutePass, which reads the camera that RecordRenderGraph stored in
 * fields.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.RenderGraphModule;
using UnityEngine.Rendering.Universal;


[System.Serializable]
public class PipeVisionRenderPass : ScriptableRenderPass {
	UniversalCameraData cameraData;
	Camera camera;
	int screenWidth;
	int screenHeight;

	/// <summary>
	/// Created lazily on the first ExecutePass; see the null check there.
	/// </summary>
	Batch scannerBatch;
	Batch pipesBatch;
	WireframeBatch cubesBatch;

	const int hitBufferSize = 64;
	/// <summary>
	/// Shared by both raycast stages in ExecutePass; a ray that hits more than 64 colliders reports
	/// only 64 of them.
	/// </summary>
	RaycastHit[] hits = new RaycastHit[hitBufferSize];
	RaycastHitComparer raycastHitComparer = new RaycastHitComparer();

	System.Random random = new System.Random();

	/// <summary>
	/// Each new hit overwrites a random slot, so older points are replaced gradually rather than in
	/// order, and all 30000 slots are drawn every frame.
	/// </summary>
	Vector3[] hitPoints = new Vector3[30000];
	double lastHitPointsUpdate = -999;

	/// <summary>
	/// Per-prototype caches, created on first use and kept for the pass's lifetime: detailed meshes
	/// for nearby props, and bounding-box meshes for the rest.
	/// </summary>
	Dictionary<PropPrototypeId, WireframeBatch> wireframeBatches = new Dictionary<PropPrototypeId, WireframeBatch>();
	Dictionary<PropPrototypeId, WireframeBatch> wireframeBoxBatches = new Dictionary<PropPrototypeId, WireframeBatch>();

	public PipeVisionRenderPass() {
		// Runs after the camera's normal rendering, so the clear in ExecutePass replaces that
		// image.
		renderPassEvent = RenderPassEvent.AfterRendering;
	}

	public override void RecordRenderGraph(RenderGraph renderGraph, ContextContainer frameData) {
		using (var builder = renderGraph.AddRasterRenderPass<PassData>("PipeVision pass", out PassData passData)) {
			// ExecutePass reads the camera from these fields rather than from PassData, so they
			// hold the values from the most recent RecordRenderGraph call.
			cameraData = frameData.Get<UniversalCameraData>();
			var descriptor = cameraData.cameraTargetDescriptor;
			screenWidth = descriptor.width;
			screenHeight = descriptor.height;
			camera = cameraData.camera;

			UniversalResourceData resourceData = frameData.Get<UniversalResourceData>();

			// Color and depth are both attached so that the full clear in ExecutePass can reset
			// both of them.
			builder.SetRenderAttachment(resourceData.activeColorTexture, 0, AccessFlags.Write);
			builder.SetRenderAttachmentDepth(resourceData.activeDepthTexture, AccessFlags.Write);

			builder.SetRenderFunc<PassData>((PassData data, RasterGraphContext context) => ExecutePass(data, context));
		}
	}

    private unsafe void ExecutePass(PassData data, RasterGraphContext context) {
		// Materials and meshes are built on the first execution; scannerBatch doubles as the flag
		// for all three.
		if (scannerBatch == null) {
			scannerBatch = new Batch(Shader.Find("Custom/PipeViewShader"));
			pipesBatch = new Batch(Shader.Find("Custom/PipeViewShader"));
			cubesBatch = new WireframeBatch();

			PropPrototype prototype = PropPrototypes.instance[PropPrototypeId.Fabricator];
			cubesBatch.setMesh(prototype.wireframeComplexMesh, prototype.wireframeTriangleMesh);
		}

		// Wipes the normal scene render: black color, depth 1 and stencil 0.
		context.cmd.ClearRenderTarget(RTClearFlags.All, Color.black, 1, 0);

		lastHitPointsUpdate = Time.realtimeSinceStartupAsDouble;

		Vector3 rayStartPoint = camera.transform.position;

		// Probes straight ahead up to 100 units, with the same layer mask the scan rays use.
		int hitsSize = Physics.RaycastNonAlloc(new Ray(camera.transform.position, camera.transform.forward), hits, 100, 64);
		if(hitsSize > 0) {
			// Only the filled prefix is sorted; entries past hitsSize are stale from earlier
			// calls.
			System.Array.Sort(hits, 0, hitsSize, raycastHitComparer);
			Vector3 dirFromHitToOrigin = camera.transform.position - hits[0].point;
			Vector3 rayDirNormal = dirFromHitToOrigin.normalized;
			// Backs the start point 1.5 units off the first hit in comparer order, toward the
			// camera. For example, a camera at (0,0,10) and a hit at (0,0,0) give (0,0,1.5).
			rayStartPoint = hits[0].point + rayDirNormal*1.5f;
		}

		int rayCount = 20;
		for(int i = 0; i < rayCount; i++) {
			// Each axis lies in [-1, 1); the Ray constructor normalizes the vector.
			Vector3 currentRandom = new Vector3((float)(random.NextDouble()*2-1), (float)(random.NextDouble()*2-1), (float)(random.NextDouble()*2-1));

			// With rayCount 20, rayCount/6 is 3, so rays 0 to 3 start from the point near the
			// looked-at surface and rays 4 to 19 start from the camera.
			int innerHitsSize = Physics.RaycastNonAlloc(new Ray(i <= rayCount/6 ? rayStartPoint : camera.transform.position, currentRandom), hits, 100, 64);
			for(int j = 0; j < innerHitsSize; j++) {
				// The slot is random, so one ray can replace points anywhere in the cloud, and the
				// same slot can be written twice in one frame.
				hitPoints[random.Next(0, hitPoints.Length)] = hits[j].point;
			}
		}

		scannerBatch.start();
		for(int i = 0; i < hitPoints.Length; i++) {
			// Each point becomes a 0.1-unit vertical stroke 5 px wide, adding 4 vertices and 6
			// indices. This batch therefore always holds 120000 vertices and 180000 indices.
			scannerBatch.strokeLineWorld(
				hitPoints[i],
				hitPoints[i] + new Vector3(0, 0.1f, 0), 5, Color.red);
		}
		scannerBatch.end(context);

		pipesBatch.start();

		// Each directed connection is drawn from its a end to its b end; positions are read
		// through raw pointers into the world's storage.
		foreach(var conn in SystemHolder.instance.world.directedConnections) {
			Vector3 start = conn.a.p->getPosition(SystemHolder.instance.world);
			Vector3 end = conn.b.p->getPosition(SystemHolder.instance.world);
			pipesBatch.strokeLineWorld(start, end, 5, Color.gold);
		}
		pipesBatch.end(context);

		// Every cached batch is reset before the prop loop, so a prototype with no qualifying prop
		// this frame ends with zero instances and skips its draw.
		foreach(var kv in wireframeBoxBatches) {
			kv.Value.start();
		}
		foreach(var kv in wireframeBatches) {
			kv.Value.start();
		}
		// Walks every slab slot, including free ones, which the allocated check filters out.
		for(int i = 0; i < SystemHolder.instance.world.props.slabs.size; i++) {
			Prop* propPointer = SystemHolder.instance.world.props.slabs.get(i);
			if(!propPointer->slabHeader.allocated || propPointer->prototypeId == PropPrototypeId.IntermediatePipeSphere)
				continue;
			Vector3 position = propPointer->position;

			bool isUsed = false;
			// A prop counts as used once any connection point on any of its nodes is connected;
			// the flag breaks out of both loops.
			for(int j = 0; j < propPointer->nodeCount; j++) {
				Node* node = propPointer->getNode(j).p;
				for(int k = 0; k < node->connectionPointCount; k++) {
					var connectionPoint = node->getConnectionPoint(k);
					if(connectionPoint.p->connectedTo != null) {
						isUsed = true;
						break;
					}
				}
				if(isUsed) {
					break;
				}
			}

			if(!isUsed) {
				continue;
			}

			Quaternion rotation = Quaternion.Euler(propPointer->eulerRotation);
			PropPrototype prototype = PropPrototypes.instance[propPointer->prototypeId];
			WireframeBatch batch = null;
			if(prototype.wireframeTriangleMesh != null) {
				Vector3 vectorToCamera = position - camera.transform.position;
				// Detailed meshes are used only within 100 units, compared squared against 10000.
				if (vectorToCamera.sqrMagnitude < 100*100) {
					wireframeBatches.TryGetValue(propPointer->prototypeId, out batch);
					if(batch == null) {
						batch = new WireframeBatch();
						batch.setMesh(prototype.wireframeComplexMesh, prototype.wireframeTriangleMesh);
						wireframeBatches[propPointer->prototypeId] = batch;
					}
				}
			}
			// batch is still null here when the prop is far away or its prototype has no triangle
			// mesh.
			if(batch == null) {
				wireframeBoxBatches.TryGetValue(propPointer->prototypeId, out batch);
				if(batch == null) {
					batch = new WireframeBatch();
					batch.setMeshFromPropBounds(prototype.bounds);
					wireframeBoxBatches[propPointer->prototypeId] = batch;
				}
			}
			// The instance transform is translate times rotate with no scale, so the mesh keeps
			// its prototype size.
			batch.add(Matrix4x4.Translate(position) * Matrix4x4.Rotate(rotation));
		}

		// Detailed wireframes are submitted before box outlines; every batch was started above,
		// including ones created during the loop.
		foreach(var kv in wireframeBatches) {
			kv.Value.end(context);
		}
		foreach(var kv in wireframeBoxBatches) {
			kv.Value.end(context);
		}
	}

	/// <summary>
	/// Empty: the render function reads its inputs from the pass's fields instead.
	/// </summary>
	class PassData {
	}

	/// <summary>
	/// Matches the LineVertex field order: two float4 values and one uint in a single stream, 36
	/// bytes per vertex.
	/// </summary>
	static VertexAttributeDescriptor[] lineVertexAttributes = new VertexAttributeDescriptor[] {
		new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 4, stream: 0),
		new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 4, stream: 0),
		new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.UInt32, 1, stream: 0),
	};
	private struct LineVertex {
		public Vector4 f0; // position
		public Vector4 f1; // position+width
		public uint u0; // color and bitmask

		public LineVertex(Vector3 posA, Vector3 posB, bool selectAB, bool sign, float widthInPx, Color color) {
			this.f0 = new Vector4(posA.x, posA.y, posA.z, 0);
			this.f1 = new Vector4(posB.x, posB.y, posB.z, widthInPx);
			var pos = selectAB ? 1 : 0;
			var signInt = sign ? 1u : 0;
        	var bitMask = 1u; // for shader
			// Packs 8-bit RGB into the top three bytes and drops alpha. The low bits hold end
			// select (bit 2), sign (bit 1) and a set flag (bit 0). For example, Color.red with
			// selectAB true and sign false gives 0xFF000005.
			this.u0 = ((uint)(color.r * 255) << 24) | ((uint)(color.g * 255) << 16) | ((uint)(color.b * 255) << 8) | (((uint)pos << 2) | (signInt<<1) | bitMask);
		}
		
		public LineVertex(Vector3 pos, Color color) {
			this.f0 = new Vector4(pos.x, pos.y, pos.z, 0);
			this.f1 = new Vector4(0, 0, 0, 0);
			uint bitMask = 0;
			// Flag bit 0 is clear and f1 is zero, unlike the line-corner constructor.
			this.u0 = ((uint)(color.r * 255) << 24) | ((uint)(color.g * 255) << 16) | ((uint)(color.b * 255) << 8) | bitMask;
		}
	}


	/// <summary>
	/// A line mesh rebuilt from scratch between start and end and drawn once; positions are
	/// world-space.
	/// </summary>
	public class	Batch {

		Mesh mesh;
		Material material;
		int vertexCapacity = 0;
		int indexCapacity = 0;
		List<LineVertex> verticesList = new List<LineVertex>();
		List<uint> indicesList = new List<uint>();

        public Batch(Shader shader) {
			mesh = new Mesh();
			mesh.MarkDynamic();
			material = new Material(shader);
        }

		public void	start() {
			verticesList.Clear();
			indicesList.Clear();
		}

		public void	end(RasterGraphContext context) {
			// GPU buffers follow the lists' capacity, not their count, so they are reallocated
			// only when a list grows. Clear keeps capacity, so steady frames reuse the buffers.
			if(verticesList.Capacity != vertexCapacity) {
				mesh.SetVertexBufferParams(verticesList.Capacity, lineVertexAttributes);
				vertexCapacity = verticesList.Capacity;
			}
			if(indicesList.Capacity != indexCapacity) {
				mesh.SetIndexBufferParams(indicesList.Capacity, IndexFormat.UInt32);
				indexCapacity = indicesList.Capacity;
			}

			// Skips index validation and bounds recalculation; indices are assumed to be in range,
			// and bounds stay as previously set.
			var updateFlags = MeshUpdateFlags.DontValidateIndices 
				| MeshUpdateFlags.DontNotifyMeshUsers
				| MeshUpdateFlags.DontResetBoneBounds
				| MeshUpdateFlags.DontRecalculateBounds
				| MeshUpdateFlags.DontValidateLodRanges;
			mesh.SetVertexBufferData(verticesList, 0, 0, verticesList.Count, flags: updateFlags);
			mesh.SetIndexBufferData(indicesList, 0, 0, indicesList.Count, updateFlags);
			mesh.subMeshCount = 1;
			mesh.SetSubMesh(0, new SubMeshDescriptor(0, indicesList.Count, MeshTopology.Triangles), updateFlags);
			// Identity matrix because the vertices already hold world positions.
			context.cmd.DrawMesh(mesh, Matrix4x4.identity, material, 0, 0);
		}

		/// <summary>
		/// Emits the line as a quad: four vertices that share both ends and the width but differ in
		/// their select and sign bits. They are split into triangles (0,1,2) and (1,3,2) relative
		/// to startIndex, so the second line in a batch uses 4,5,6,5,7,6.
		/// </summary>
		public void	strokeLineWorld(Vector3 a, Vector3 b, float widthInPx, Color color) {
			uint startIndex = (uint)verticesList.Count;
			verticesList.Add(new LineVertex(posA: a, posB: b, selectAB: false, sign: true, widthInPx: widthInPx, color: color));
			verticesList.Add(new LineVertex(posA: a, posB: b, selectAB: false, sign: false, widthInPx: widthInPx, color: color));
			verticesList.Add(new LineVertex(posA: a, posB: b, selectAB: true, sign: true, widthInPx: widthInPx, color: color));
			verticesList.Add(new LineVertex(posA: a, posB: b, selectAB: true, sign: false, widthInPx: widthInPx, color: color));
			indicesList.Add(startIndex);
			indicesList.Add(startIndex + 1);
			indicesList.Add(startIndex + 2);
			indicesList.Add(startIndex + 1);
			indicesList.Add(startIndex + 3);
			indicesList.Add(startIndex + 2);

		}
	}

	/// <summary>
	/// Equality compares endpoints in order, so a line from a to b differs from one from b to a.
	/// </summary>
	public struct Line: System.IEquatable<Line> {
		public Vector3 a;
		public Vector3 b;


		public bool Equals(Line other) {
        	return a.Equals(other.a) && b.Equals(other.b);
		}

		public override bool Equals(object obj) {
			if(obj is Line other) {
				return Equals(other);
			}
			return false;
        }

		public override int GetHashCode() {
			return System.HashCode.Combine(a, b);
		}

		public static bool operator ==(Line left, Line right) {
			return left.Equals(right);
		}

		public static bool operator !=(Line left, Line right) {
			return !left.Equals(right);
		}
	}

	/// <summary>
	/// One mesh drawn many times. setMesh or setMeshFromPropBounds builds it once; then each frame,
	/// start, one add per instance and end issue a single indirect instanced draw.
	/// </summary>
	public class	WireframeBatch {

		Mesh mesh;
		Material material;
		GraphicsBuffer bufferWithArgs;
		GraphicsBuffer.IndirectDrawIndexedArgs[] bufferWithArgsData;
		int perInstanceBufferCapacity = 0;
		GraphicsBuffer perInstanceBuffer;
		List<PerInstanceData> perInstanceDataList = new List<PerInstanceData>();

		public WireframeBatch() {
			mesh = new Mesh();
			Shader shader = Shader.Find("Custom/InstancedWireframe"); 
			material = new Material(shader);
			// Holds one indexed-indirect args record: setMesh fills the index count, end fills the
			// instance count, and the other fields stay zero.
			bufferWithArgs = new GraphicsBuffer(GraphicsBuffer.Target.IndirectArguments, 1, GraphicsBuffer.IndirectDrawIndexedArgs.size);
			bufferWithArgsData = new GraphicsBuffer.IndirectDrawIndexedArgs[1];

		}

		public void	start() {
			perInstanceDataList.Clear();
		}

		public void	add(Matrix4x4 objectMatrix) {
			perInstanceDataList.Add(new PerInstanceData() {
				objectMatrix = objectMatrix,
			});
		}

		public void	end(RasterGraphContext context) {

			// No instances means no upload and no draw, and perInstanceBuffer is not touched
			// before it exists.
			if(perInstanceDataList.Count == 0)
				return;
			// The buffer grows with the list capacity and is rebound to the material, but it never
			// shrinks. Each element is 64 bytes, one 4x4 float matrix.
			if(perInstanceBufferCapacity < perInstanceDataList.Capacity) {
				perInstanceBuffer = new GraphicsBuffer(GraphicsBuffer.Target.Structured, perInstanceDataList.Capacity, System.Runtime.InteropServices.Marshal.SizeOf(typeof(PerInstanceData)));
				perInstanceBufferCapacity = perInstanceDataList.Capacity;

				material.SetBuffer("_PerInstanceData", perInstanceBuffer);
			}
			// Uploads only the filled count; instanceCount limits the draw to that prefix.
			perInstanceBuffer.SetData(perInstanceDataList, 0, 0, perInstanceDataList.Count);

			bufferWithArgsData[0].instanceCount = (uint)perInstanceDataList.Count;
			bufferWithArgs.SetData(bufferWithArgsData);
			context.cmd.DrawMeshInstancedIndirect(mesh, 0, material, 0, bufferWithArgs, 0);
		}

		
		/// <summary>
		/// Three float4 values plus one uint per vertex in WireframeVertex order, 52 bytes each.
		/// </summary>
		static VertexAttributeDescriptor[] wireframeVertexAttributes = new VertexAttributeDescriptor[] {
			new VertexAttributeDescriptor(VertexAttribute.TexCoord0, VertexAttributeFormat.Float32, 4, stream: 0),
			new VertexAttributeDescriptor(VertexAttribute.TexCoord1, VertexAttributeFormat.Float32, 4, stream: 0),
			new VertexAttributeDescriptor(VertexAttribute.TexCoord2, VertexAttributeFormat.Float32, 4, stream: 0),
			new VertexAttributeDescriptor(VertexAttribute.TexCoord3, VertexAttributeFormat.UInt32, 1, stream: 0),
		};
		private struct WireframeVertex {
			public Vector4 f0; // position
			public Vector4 f1; // position+width
			public Vector4 f2; // position
			public uint u0; // color and bitmask

			public WireframeVertex(Vector3 posA, Vector3 posB, Vector3 posC, bool selectAB, bool sign, float widthInPx, Color color) {
				this.f0 = new Vector4(posA.x, posA.y, posA.z, 0);
				this.f1 = new Vector4(posB.x, posB.y, posB.z, widthInPx);
				this.f2 = new Vector4(posC.x, posC.y, posC.z, 0);
				var pos = selectAB ? 1 : 0;
				var signInt = sign ? 1u : 0;
				var bitMask = 1u; // for shader
				// Same packing as LineVertex; f2 carries a third point from the same face.
				this.u0 = ((uint)(color.r * 255) << 24) | ((uint)(color.g * 255) << 16) | ((uint)(color.b * 255) << 8) | (((uint)pos << 2) | (signInt<<1) | bitMask);
			}
			
			/// <summary>
			/// Used for the triangle mesh: black, with flag bit 0 clear.
			/// </summary>
			public WireframeVertex(Vector3 pos, Color color) {
				this.f0 = new Vector4(pos.x, pos.y, pos.z, 0);
				this.f1 = new Vector4(0, 0, 0, 0);
				this.f2 = new Vector4(0, 0, 0, 0);
				uint bitMask = 0;
				this.u0 = ((uint)(color.r * 255) << 24) | ((uint)(color.g * 255) << 16) | ((uint)(color.b * 255) << 8) | bitMask;
			}
		}

		struct PerInstanceData {
			public Matrix4x4 objectMatrix;
		}

		/// <summary>
		/// Each face edge becomes a line quad tagged with a third point on that face. The triangle
		/// mesh, if given, is then appended with its indices offset past the line vertices.
		/// </summary>
		public void	setMesh(ComplexPolygonMesh complex, Mesh triangleMesh) {
			var verticesList = new List<WireframeVertex>();
			var indicesList = new List<uint>();


			void	strokeLine(Vector3 a, Vector3 b, Vector3 objCenter, float widthInPx, Color color) {
				uint startIndex = (uint)verticesList.Count;
				verticesList.Add(new WireframeVertex(posA: a, posB: b, posC: objCenter, selectAB: false, sign: true, widthInPx: widthInPx, color: color));
				verticesList.Add(new WireframeVertex(posA: a, posB: b, posC: objCenter, selectAB: false, sign: false, widthInPx: widthInPx, color: color));
				verticesList.Add(new WireframeVertex(posA: a, posB: b, posC: objCenter, selectAB: true, sign: true, widthInPx: widthInPx, color: color));
				verticesList.Add(new WireframeVertex(posA: a, posB: b, posC: objCenter, selectAB: true, sign: false, widthInPx: widthInPx, color: color));
				indicesList.Add(startIndex);
				indicesList.Add(startIndex + 1);
				indicesList.Add(startIndex + 2);
				indicesList.Add(startIndex + 1);
				indicesList.Add(startIndex + 3);
				indicesList.Add(startIndex + 2);
			}
			foreach(List<short> face in complex.faces) {
				// We can do weird things here because the faces are convex and have 3+ points.
				for(int i = 0; i < face.Count; i++) {
					Vector3 a = complex.vertices[face[i]];
					Vector3 b = complex.vertices[face[(i+1) % face.Count]];
					Vector3 center = default;
					for(int j = 0; j < face.Count; j++) {
						// Tries the other face vertices starting two past i. If all are colinear,
						// the last candidate is b itself, at j = Count-1. For face 0,2,3,1 and
						// i=3, the edge is v1 to v0 and the first candidate is v2.
						center = complex.vertices[face[(i+2 + j) % face.Count]];
						if(!Utils.areColinear(a, b, center)) {
							break;
						}
					}
					// An edge shared by two faces is stroked twice, once with each face's point.
					strokeLine(a, b, center, widthInPx: 5, Color.cyan);
				}
			}
			if(triangleMesh != null) {
				int startTriangleVertex = verticesList.Count;
				foreach(var v in triangleMesh.vertices) {
					verticesList.Add(new WireframeVertex(v, Color.black));
				}
				foreach(var i in triangleMesh.GetIndices(0)) {
					// For the box, 24 edges give 96 line vertices and 144 indices, so triangle
					// indices start at 96 and the total reaches 180.
					indicesList.Add((uint)(startTriangleVertex + i));
				}
			}

			// Sized to the exact counts, since this mesh is built once.
			mesh.SetVertexBufferParams(verticesList.Count, wireframeVertexAttributes);
			mesh.SetIndexBufferParams(indicesList.Count, IndexFormat.UInt32);
			var updateFlags = MeshUpdateFlags.DontValidateIndices 
				| MeshUpdateFlags.DontNotifyMeshUsers
				| MeshUpdateFlags.DontResetBoneBounds
				| MeshUpdateFlags.DontRecalculateBounds
				| MeshUpdateFlags.DontValidateLodRanges;
			mesh.SetVertexBufferData(verticesList, 0, 0, verticesList.Count, flags: updateFlags);
			mesh.SetIndexBufferData(indicesList, 0, 0, indicesList.Count, updateFlags);
			mesh.subMeshCount = 1;
			mesh.SetSubMesh(0, new SubMeshDescriptor(0, indicesList.Count, MeshTopology.Triangles), updateFlags);

			// Only the index count is stored here; end supplies the instance count.
			bufferWithArgsData[0].indexCountPerInstance = (uint)indicesList.Count;
		}

		public void	setMeshFromPropBounds(PropBounds bounds) {
			// Corners are numbered by bits: p0 to p3 take xMax and p4 to p7 take xMin, and within
			// each group +2 selects yMax and +1 selects zMax.
			Vector3 p0 = new Vector3(bounds.xMax, bounds.yMin, bounds.zMin);
			Vector3 p1 = new Vector3(bounds.xMax, bounds.yMin, bounds.zMax);
			Vector3 p2 = new Vector3(bounds.xMax, bounds.yMax, bounds.zMin);
			Vector3 p3 = new Vector3(bounds.xMax, bounds.yMax, bounds.zMax);
			Vector3 p4 = new Vector3(bounds.xMin, bounds.yMin, bounds.zMin);
			Vector3 p5 = new Vector3(bounds.xMin, bounds.yMin, bounds.zMax);
			Vector3 p6 = new Vector3(bounds.xMin, bounds.yMax, bounds.zMin);
			Vector3 p7 = new Vector3(bounds.xMin, bounds.yMax, bounds.zMax);
			ComplexPolygonMesh complex = new(){
				vertices = {
					p0, p1, p2, p3, p4, p5, p6, p7
				},
				faces = {
					new List<short> { 0, 2, 3, 1 }, // +X
					new List<short> { 5, 7, 3, 1 }, // +Z
					new List<short> { 4, 6, 7, 5 }, // -X
					new List<short> { 4, 6, 2, 0 }, // -Z
					new List<short> { 6, 2, 3, 7 }, // +Y
					new List<short> { 4, 0, 1, 5 }, // -Y
				},
			};
			Mesh triangleMesh = new Mesh();
			triangleMesh.SetVertices(new List<Vector3>{p0, p1, p2, p3, p4, p5, p6, p7});
			// Twelve triangles, two per box face, over the same eight corners, for 36 indices.
			triangleMesh.SetIndices(new List<int>{2, 3, 0, 0, 3, 1, 0, 1, 5, 5, 4, 0, 0, 4, 6, 6, 2, 0, 6, 4, 5, 5, 7, 6, 5, 1, 3, 3, 7, 5, 2, 6, 3, 3, 6, 7}, MeshTopology.Triangles, 0);
			setMesh(complex, triangleMesh);
		}
	}
}
