// Stands in for the Unity engine's graphics objects: no GPU, they keep what they are given,
// so that a recorded draw can be read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using UnityEngine.Rendering;

namespace UnityEngine {
	public class Shader {
		public readonly string name;
		Shader(string name) { this.name = name; }

		// Only a name that one of the game's .shader files, copied beside the build, declares.
		public static Shader Find(string name) {
			var declaration = new Regex("^\\s*Shader\\s+\"" + Regex.Escape(name) + "\"", RegexOptions.Multiline);
			foreach(var file in Directory.GetFiles(AppContext.BaseDirectory, "*.shader", SearchOption.AllDirectories))
				if(declaration.IsMatch(File.ReadAllText(file)))
					return new Shader(name);
			return null;
		}
	}

	public class Material {
		public readonly Shader shader;
		public Material(Shader shader) { this.shader = shader ?? throw new ArgumentNullException(nameof(shader)); }
		/// <summary>
		/// SetBuffer keeps nothing in this stub, whereas Unity binds the buffer to the material's
		/// shader property.
		/// </summary>
		public void SetBuffer(string name, GraphicsBuffer value) { }
	}

	public enum MeshTopology { Triangles }

	public class Mesh {
		byte[] vertexData = new byte[0];
		int vertexStride;
		int[] indexData = new int[0];
		SubMeshDescriptor[] subMeshes = new SubMeshDescriptor[1];
		internal int writtenVertexCount;

		public void MarkDynamic() { }

		public void SetVertexBufferParams(int vertexCount, params VertexAttributeDescriptor[] attributes) {
			vertexStride = 0;
			foreach(var attribute in attributes)
				vertexStride += 4 * attribute.dimension;
			vertexData = new byte[vertexCount * vertexStride];
		}

		/// <summary>
		/// This stub ignores the index format and stores every index as an int, whereas Unity sizes
		/// the buffer to the format.
		/// </summary>
		public void SetIndexBufferParams(int indexCount, IndexFormat format) { indexData = new int[indexCount]; }

		public void SetVertexBufferData<T>(List<T> data, int dataStart, int meshBufferStart, int count, int stream = 0, MeshUpdateFlags flags = 0) where T : struct {
			MemoryMarshal.AsBytes(data.GetRange(dataStart, count).ToArray().AsSpan()).CopyTo(vertexData.AsSpan(meshBufferStart * vertexStride));
			writtenVertexCount = meshBufferStart + count;
		}

		public void SetIndexBufferData<T>(List<T> data, int dataStart, int meshBufferStart, int count, MeshUpdateFlags flags = 0) where T : struct {
			for(int i = 0; i < count; i++)
				indexData[meshBufferStart + i] = Convert.ToInt32(data[dataStart + i]);
		}

		public int subMeshCount {
			get => subMeshes.Length;
			set => Array.Resize(ref subMeshes, value);
		}

		public void SetSubMesh(int index, SubMeshDescriptor desc, MeshUpdateFlags flags = 0) { subMeshes[index] = desc; }
		public SubMeshDescriptor GetSubMesh(int index) => subMeshes[index];

		// The first three floats of each written vertex: its position, or TEXCOORD0.xyz for the game's line vertices.
		public Vector3[] vertices {
			get {
				var positions = new Vector3[writtenVertexCount];
				for(int i = 0; i < positions.Length; i++)
					positions[i] = MemoryMarshal.Read<Vector3>(vertexData.AsSpan(i * vertexStride));
				return positions;
			}
		}

		public void SetVertices(List<Vector3> positions) {
			SetVertexBufferParams(positions.Count, new VertexAttributeDescriptor(VertexAttribute.Position));
			SetVertexBufferData(positions, 0, 0, positions.Count);
		}

		public void SetIndices(List<int> indices, MeshTopology topology, int submesh) {
			SetIndexBufferParams(indices.Count, IndexFormat.UInt32);
			SetIndexBufferData(indices, 0, 0, indices.Count);
			SetSubMesh(submesh, new SubMeshDescriptor(0, indices.Count, topology));
		}

		public int[] GetIndices(int submesh) => new ArraySegment<int>(indexData, subMeshes[submesh].indexStart, subMeshes[submesh].indexCount).ToArray();
	}

	public class GraphicsBuffer {
		public enum Target { IndirectArguments, Structured }

		public struct IndirectDrawIndexedArgs {
			public const int size = 20;
			public uint indexCountPerInstance, instanceCount, startIndex, baseVertexIndex, startInstance; // as laid out on the GPU
		}

		internal Array data;
		/// <summary>
		/// This stub ignores target, count and stride and keeps a copy of the data. A ranged
		/// SetData replaces all stored data and ignores graphicsBufferStartIndex, whereas Unity
		/// writes at that offset.
		/// </summary>
		public GraphicsBuffer(Target target, int count, int stride) { }
		public void SetData(Array data) { this.data = (Array)data.Clone(); }
		public void SetData<T>(List<T> data, int managedBufferStartIndex, int graphicsBufferStartIndex, int count) where T : struct { this.data = data.GetRange(managedBufferStartIndex, count).ToArray(); }
	}
}

namespace UnityEngine.Rendering {
	public enum VertexAttribute { Position, TexCoord0, TexCoord1, TexCoord2, TexCoord3 }
	public enum VertexAttributeFormat { Float32, UInt32 }
	public enum IndexFormat { UInt16, UInt32 }

	[Flags]
	public enum MeshUpdateFlags { DontValidateIndices = 1, DontResetBoneBounds = 2, DontNotifyMeshUsers = 4, DontRecalculateBounds = 8, DontValidateLodRanges = 16 }

	public struct VertexAttributeDescriptor {
		public int dimension; // four bytes each
		public VertexAttributeDescriptor(VertexAttribute attribute, VertexAttributeFormat format = VertexAttributeFormat.Float32, int dimension = 3, int stream = 0) { this.dimension = dimension; }
	}

	public struct SubMeshDescriptor {
		public int indexStart, indexCount;
		public SubMeshDescriptor(int indexStart, int indexCount, MeshTopology topology) { this.indexStart = indexStart; this.indexCount = indexCount; }
	}
}
