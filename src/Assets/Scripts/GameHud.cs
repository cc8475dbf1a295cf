/*
 * Holds the HUD's pipe-style flag and tooltip settings, and each setter overwrites its stored
 * values.
 */
using UnityEngine;

public class GameHud : MonoBehaviour {
	public bool pipeGUIStyle;
	public bool showTooltips;
	public float tooltipDistance;

	public void SetPipeGUIStyle(bool pipeGUIStyle) {
		this.pipeGUIStyle = pipeGUIStyle;
	}

	public void SetTooltipValues(bool showTooltips, float tooltipDistance) {
		this.showTooltips = showTooltips;
		this.tooltipDistance = tooltipDistance;
	}
}
