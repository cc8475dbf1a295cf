using UnityEngine;

// The base of the player's interaction modes; the scene fills in gameHud and interactDistance.
public abstract class InteractionMode : MonoBehaviour {
	public GameHud gameHud;
	public float interactDistance;

	public abstract ResearchId requiredResearch { get; }

	public abstract string GetUIID();

	public abstract string GetEnglishName();

	public virtual void ActivateMode() {
		enabled = true;
	}

	public virtual void DeactivateMode() {
		enabled = false;
	}
}
