// Stands in for Unity's Universal Render Pipeline and its RenderGraph: rendering a camera raises
// beginCameraRendering, then records and runs the passes queued on that camera's renderer into one
// raster command buffer, which keeps each draw instead of drawing it.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Rendering.RenderGraphModule;
using UnityEngine.Rendering.Universal;

namespace UnityEngine {
	public struct RenderTextureDescriptor {
		public int width, height;
	}

	public class Camera : Behaviour {
		internal readonly UniversalAdditionalCameraData additionalData = new UniversalAdditionalCameraData();

		// One frame of this camera; returns what it drew.
		public List<Draw> Render() {
			RenderPipelineManager.beginRendering(this);
			var frameData = new ContextContainer();
			var cameraData = frameData.Get<UniversalCameraData>();
			cameraData.camera = this;
			// The target size is fixed at 1920 by 1080 here, whereas URP fills in the camera's
			// real target.
			cameraData.cameraTargetDescriptor = new RenderTextureDescriptor { width = 1920, height = 1080 };
			var renderGraph = new RenderGraph();
			var queue = additionalData.scriptableRenderer.queue;
			foreach(var pass in queue)
				pass.RecordRenderGraph(renderGraph, frameData);
			queue.Clear();
			var context = new RasterGraphContext { cmd = new RasterCommandBuffer() };
			renderGraph.execute(context);
			return context.cmd.draws;
		}
	}
}

namespace UnityEngine.Rendering {
	public enum RTClearFlags { All = 7 }

	public struct ScriptableRenderContext { }

	public static class RenderPipelineManager {
		public static event Action<ScriptableRenderContext, Camera> beginCameraRendering;
		internal static void beginRendering(Camera camera) { beginCameraRendering?.Invoke(new ScriptableRenderContext(), camera); }
	}

	public class ContextContainer {
		readonly Dictionary<Type, object> items = new Dictionary<Type, object>();
		public T Get<T>() where T : class, new() {
			if(!items.TryGetValue(typeof(T), out var item))
				items[typeof(T)] = item = new T();
			return (T)item;
		}
	}

	public class Draw {
		public readonly string shader;
		public readonly Mesh mesh;
		public readonly int vertexCount, indexCount, instanceCount;
		internal Draw(Material material, Mesh mesh, int indexCount, int instanceCount) {
			shader = material.shader.name; this.mesh = mesh; vertexCount = mesh.writtenVertexCount; this.indexCount = indexCount; this.instanceCount = instanceCount;
		}
		public override string ToString() => $"{shader}: {vertexCount} vertices, {indexCount} indices, {instanceCount} instance(s)";
	}

	public class RasterCommandBuffer {
		public readonly List<Draw> draws = new List<Draw>();

		/// <summary>
		/// Clearing does nothing in this stub.
		/// </summary>
		public void ClearRenderTarget(RTClearFlags clearFlags, Color backgroundColor, float depth, uint stencil) { }

		/// <summary>
		/// This stub ignores the matrix and shader pass and keeps only the shader name, the mesh
		/// and the submesh index count.
		/// </summary>
		public void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int submeshIndex, int shaderPass) {
			draws.Add(new Draw(material, mesh, mesh.GetSubMesh(submeshIndex).indexCount, 1));
		}

		public void DrawMeshInstancedIndirect(Mesh mesh, int submeshIndex, Material material, int shaderPass, GraphicsBuffer bufferWithArgs, int argsOffset) {
			// argsOffset counts bytes, so dividing by the 20-byte argument size picks the entry.
			// Start index, base vertex and start instance are not kept.
			var args = ((GraphicsBuffer.IndirectDrawIndexedArgs[])bufferWithArgs.data)[argsOffset / GraphicsBuffer.IndirectDrawIndexedArgs.size];
			draws.Add(new Draw(material, mesh, (int)args.indexCountPerInstance, (int)args.instanceCount));
		}
	}
}

namespace UnityEngine.Rendering.RenderGraphModule {
	public enum AccessFlags { Write = 2 }

	public struct TextureHandle { }

	public delegate void BaseRenderFunc<PassData, ContextType>(PassData data, ContextType renderGraphContext) where PassData : class, new();

	public class RasterGraphContext {
		public RasterCommandBuffer cmd;
	}

	public interface IRasterRenderGraphBuilder : IDisposable {
		void SetRenderAttachment(TextureHandle tex, int index, AccessFlags flags);
		void SetRenderAttachmentDepth(TextureHandle tex, AccessFlags flags);
		void SetRenderFunc<PassData>(BaseRenderFunc<PassData, RasterGraphContext> renderFunc) where PassData : class, new();
	}

	public class RenderGraph {
		readonly List<Action<RasterGraphContext>> passes = new List<Action<RasterGraphContext>>();

		public IRasterRenderGraphBuilder AddRasterRenderPass<PassData>(string passName, out PassData passData) where PassData : class, new() {
			passData = new PassData();
			return new Builder(this, passData);
		}

		internal void execute(RasterGraphContext context) {
			foreach(var pass in passes)
				pass(context);
		}

		// Attachments are the one camera target here.
		class Builder : IRasterRenderGraphBuilder {
			readonly RenderGraph renderGraph;
			readonly object passData;
			public Builder(RenderGraph renderGraph, object passData) { this.renderGraph = renderGraph; this.passData = passData; }
			public void SetRenderAttachment(TextureHandle tex, int index, AccessFlags flags) { }
			public void SetRenderAttachmentDepth(TextureHandle tex, AccessFlags flags) { }
			public void SetRenderFunc<PassData>(BaseRenderFunc<PassData, RasterGraphContext> renderFunc) where PassData : class, new() {
				renderGraph.passes.Add(context => renderFunc((PassData)passData, context));
			}
			public void Dispose() { }
		}
	}
}

namespace UnityEngine.Rendering.Universal {
	public enum RenderPassEvent { AfterRendering = 1000 }

	public abstract class ScriptableRenderPass {
		public RenderPassEvent renderPassEvent { get; set; }
		public virtual void RecordRenderGraph(RenderGraph renderGraph, ContextContainer frameData) { }
	}

	public class ScriptableRenderer {
		internal readonly List<ScriptableRenderPass> queue = new List<ScriptableRenderPass>();
		public void EnqueuePass(ScriptableRenderPass pass) { queue.Add(pass); }
	}

	public class UniversalAdditionalCameraData {
		public ScriptableRenderer scriptableRenderer { get; } = new ScriptableRenderer();
	}

	public class UniversalCameraData {
		public Camera camera;
		public RenderTextureDescriptor cameraTargetDescriptor;
	}

	public class UniversalResourceData {
		public TextureHandle activeColorTexture, activeDepthTexture;
	}

	public static class CameraExtensions {
		public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) => camera.additionalData;
	}
}
