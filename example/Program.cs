// The start: builds in code the scene that Unity and the game would load, switches Pipe-Vision mode
// on as the player would, renders a frame, then switches it off and renders again.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

// Chains three fabricators through the pipe sphere. Each link joins an output point (index 1) to
// the next prop's input point (index 0), and the chain ends at the far fabricator, 140 units
// beyond the rest.
unsafe {
	World world = SystemHolder.instance.world;
	Prop* near = world.addProp(PropPrototypeId.Fabricator, new Vector3(0, 0, 10), new Vector3(0, 30, 0));
	Prop* sphere = world.addProp(PropPrototypeId.IntermediatePipeSphere, new Vector3(4, 0, 10), new Vector3(0, 0, 0));
	Prop* second = world.addProp(PropPrototypeId.Fabricator, new Vector3(8, 0, 10), new Vector3(0, 0, 0));
	Prop* far = world.addProp(PropPrototypeId.Fabricator, new Vector3(0, 0, 150), new Vector3(0, 0, 0));
	world.addProp(PropPrototypeId.Fabricator, new Vector3(-8, 0, 10), new Vector3(0, 0, 0)); // left unconnected
	world.connect(point(near, 1), point(sphere, 0));
	world.connect(point(sphere, 1), point(second, 0));
	world.connect(point(second, 1), point(far, 0));
}

var player = new GameObject();
player.AddComponent<FirstPersonController>();
var mode = player.AddComponent<PipeVisionInteractionMode>();
// AddComponent leaves a behaviour enabled, so the mode is switched off here. ActivateMode below
// turns it on only after its HUD and reach have been set.
mode.enabled = false;
mode.gameHud = new GameObject().AddComponent<GameHud>();
mode.interactDistance = 8;
var camera = new GameObject().AddComponent<Camera>();
camera.gameObject.AddComponent<PipeVision>().enabled = false;
var ground = new GameObject { layer = 6 }; // a large sphere whose top lies 2 units below the camera
ground.transform.position = new Vector3(0, -500, 0);
ground.AddComponent<SphereCollider>().radius = 498;

mode.ActivateMode();
Console.WriteLine($"{mode.GetEnglishName()} on: HUD pipe style {mode.gameHud.pipeGUIStyle}, tooltips within {mode.gameHud.tooltipDistance}");
// Render returns the draws recorded for this frame, and print lists them with their counts.
print(camera.Render());
player.transform.position = new Vector3(5, 0, 5);
Console.WriteLine($"{mode.GetEnglishName()} off, the player having moved to {player.transform.position}:");
mode.DeactivateMode();
print(camera.Render());
Console.WriteLine($"The player stands at {player.transform.position}");

// Takes connection point k of the prop's first node. Every prototype has one node of two points,
// so k is 0 or 1.
static unsafe ConnectionPoint* point(Prop* prop, int k) => prop->getNode(0).p->getConnectionPoint(k).p;

static void print(List<Draw> draws) {
	Console.WriteLine($"  {draws.Count} draws");
	foreach(var draw in draws)
		Console.WriteLine("  " + draw);
	// Counts the distinct nonzero positions in the first draw's mesh; zero vectors are left out of
	// the count.
	if(draws.Count > 0)
		Console.WriteLine($"  scanner points: {draws[0].mesh.vertices.Where(v => v.sqrMagnitude > 0).Distinct().Count()}");
}
