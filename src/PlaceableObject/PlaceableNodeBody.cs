/*
 * A PlaceableObject subclass that adds no members of its own.
 */
using UnityEngine;

public class PlaceableNodeBody : PlaceableObject {

}
