/*
 * Geometry helpers: a colinearity test through the cross product's squared length, and a comparer
 * that orders raycast hits nearest first.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Utils {
	public static bool areColinear(Vector3 a, Vector3 b, Vector3 c) {
		return Vector3.Cross(b - a, c - a).sqrMagnitude < 1e-10f;
	}
}

// Nearest hit first.
public class RaycastHitComparer : IComparer<RaycastHit> {
	public int Compare(RaycastHit x, RaycastHit y) {
		return x.distance.CompareTo(y.distance);
	}
}
