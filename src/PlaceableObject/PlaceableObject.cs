using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Public fields are serialized by Unity, so inspector values replace these defaults.
/// </summary>
public class PlaceableObject : MonoBehaviour {
    //the PlacementTargetProvider this object is placed upon
    public PlacementTargetProvider.PlacementTypes placedOn;

    public string placeableName = "default object";

    private List<PlaceableObject> currentlyCollidingWith; //Keep track of all collisions
    public bool isPlaced;
}
