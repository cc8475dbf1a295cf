using UnityEngine;

// The surfaces objects are placed on.
public class PlacementTargetProvider : MonoBehaviour {
	public enum PlacementTypes {
		Ground,
	}
}
