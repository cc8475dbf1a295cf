using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.RenderGraphModule;
using UnityEngine.Rendering.Universal;

public class PipeVision : MonoBehaviour {
    private PipeVisionRenderPass renderPass;
	private Camera thisCamera;

	public void OnEnable() {
		// No idea why OnEnable needs to be called multiple times. Check if we actually have not created this previously.
		if(renderPass == null)
			renderPass = new PipeVisionRenderPass();
        thisCamera = GetComponent<Camera>();
		// OnDisable removes this handler, so each enable and disable pair leaves one subscription
		// and the pass is reused.
		RenderPipelineManager.beginCameraRendering += InjectRenderPass;
	}
    private void OnDisable()
    {
        RenderPipelineManager.beginCameraRendering -= InjectRenderPass;
    }

    private void InjectRenderPass(ScriptableRenderContext context, Camera camera) {
		// beginCameraRendering fires for every camera, so only this object's camera gets the pass.
		if(camera != thisCamera)
			return;
		var additionalCameraData = camera.GetUniversalAdditionalCameraData();
		additionalCameraData.scriptableRenderer.EnqueuePass(renderPass);
	}
}
