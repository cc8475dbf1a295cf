/*
 * An interaction mode that enables the PipeVision component and the HUD's pipe style while it is
 * active, and turns on noclip at the player's current spot.
 */
using UnityEngine;

public class PipeVisionInteractionMode : InteractionMode {

	public override ResearchId requiredResearch => ResearchId.Base;

	public override string GetUIID() {
		return "pipevision-mode";
	}

	public override string GetEnglishName() {
		return "Pipe-Vision mode";
	}

	public override void ActivateMode() {
		base.ActivateMode();
		Object.FindFirstObjectByType<PipeVision>(FindObjectsInactive.Include).enabled = true;
		gameHud.SetPipeGUIStyle(true);
		gameHud.SetTooltipValues(true, interactDistance);
		var cameraController = GetComponent<FirstPersonController>();
		// Remembers where the player was; DeactivateMode calls returnToFakePosition to go back
		// there.
		cameraController.fakePosition = transform.position;
		cameraController.noclip = true;
	}

	public override void DeactivateMode() {
		base.DeactivateMode();
		Object.FindFirstObjectByType<PipeVision>(FindObjectsInactive.Include).enabled = false;
		gameHud.SetPipeGUIStyle(false);
		GetComponent<FirstPersonController>().returnToFakePosition();
		GetComponent<FirstPersonController>().noclip = false;
	}
}
