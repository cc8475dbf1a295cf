/*
 * Stores a return position and a noclip flag for the player.
 */
using UnityEngine;

public class FirstPersonController : MonoBehaviour {
	public Vector3 fakePosition;
	public bool noclip;

	public void returnToFakePosition() {
		transform.position = fakePosition;
	}
}
