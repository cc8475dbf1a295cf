/*
 * Xunit tests that build Unity scenes in code and check pipe vision, world connections and
 * pipe-midpoint collision. SceneTest gives each test a new World in the shared SystemHolder. Its
 * Dispose destroys every GameObject made through newObject. Parallel runs are switched off because
 * all tests replace that one shared world. The frame tests read the list of draws that a
 * PipeVision camera's Render returns, and the first entry is the scanner's mesh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds its scene and world in code, as the example does, and takes the scene down after.
public abstract class SceneTest : IDisposable {
	/// <summary>
	/// Objects made through newObject, kept so Dispose can destroy them.
	/// </summary>
	readonly List<GameObject> created = new List<GameObject>();

	protected SceneTest() {
		// A fresh World per test, so props and connections left by an earlier test do not carry
		// over.
		SystemHolder.instance.world = new World();
	}

	protected GameObject newObject(Vector3 position = default, int layer = 0) {
		var gameObject = new GameObject { layer = layer };
		gameObject.transform.position = position;
		created.Add(gameObject);
		return gameObject;
	}

	protected SphereCollider newSphere(Vector3 position, float radius, int layer = 0) {
		var sphere = newObject(position, layer).AddComponent<SphereCollider>();
		sphere.radius = radius;
		return sphere;
	}

	// At the origin, looking along +z.
	protected Camera newCamera(bool withPipeVision) {
		var camera = newObject().AddComponent<Camera>();
		if(withPipeVision)
			camera.gameObject.AddComponent<PipeVision>();
		return camera;
	}

	/// <summary>
	/// Gets connection point k of the prop's first node. The World test treats point 1 as the
	/// output.
	/// </summary>
	protected static unsafe ConnectionPoint* point(Prop* prop, int k) {
		return prop->getNode(0).p->getConnectionPoint(k).p;
	}

	/// <summary>
	/// Only objects in the created list are destroyed. The World is left until the next test's
	/// constructor replaces it.
	/// </summary>
	public void Dispose() {
		foreach(var gameObject in created)
			UnityEngine.Object.Destroy(gameObject);
	}
}

public class PipeVisionModeTests : SceneTest {
	[Fact]
	public void switchingTheModeOnAndOffTogglesPipeVisionHudAndNoclipAndPutsThePlayerBack() {
		var player = newObject(new Vector3(1, 2, 3));
		var controller = player.AddComponent<FirstPersonController>();
		var mode = player.AddComponent<PipeVisionInteractionMode>();
		mode.gameHud = newObject().AddComponent<GameHud>();
		mode.interactDistance = 7;
		var pipeVision = newCamera(true).GetComponent<PipeVision>();
		// Disabled first, so the assert after ActivateMode shows that the mode turned it on.
		pipeVision.enabled = false;

		mode.ActivateMode();
		Assert.True(pipeVision.enabled && mode.gameHud.pipeGUIStyle && mode.gameHud.showTooltips && controller.noclip);
		Assert.Equal(7, mode.gameHud.tooltipDistance);

		// Moving the player shows that DeactivateMode restores the position held at activation,
		// not the current one.
		player.transform.position = new Vector3(9, 9, 9);
		mode.DeactivateMode();
		Assert.False(pipeVision.enabled || mode.gameHud.pipeGUIStyle || controller.noclip);
		Assert.Equal(new Vector3(1, 2, 3), player.transform.position);
	}
}

public class PipeVisionFrameTests : SceneTest {
	[Fact]
	public unsafe void aFrameDrawsEachPipeAndOnlyConnectedPropsNearOnesByWireframeFarOnesByBoundsBox() {
		World world = SystemHolder.instance.world;
		Prop* near = world.addProp(PropPrototypeId.Fabricator, new Vector3(0, 0, 10), new Vector3(0, 30, 0));
		Prop* sphere = world.addProp(PropPrototypeId.IntermediatePipeSphere, new Vector3(4, 0, 10), default);
		Prop* far = world.addProp(PropPrototypeId.Fabricator, new Vector3(0, 0, 150), default);
		// An unconnected Fabricator close to the camera, which must not be drawn.
		world.addProp(PropPrototypeId.Fabricator, new Vector3(-8, 0, 10), default);
		world.connect(point(near, 1), point(sphere, 0));
		world.connect(point(sphere, 1), point(far, 0));
		// Has no PipeVision, so its Render at the end must return nothing.
		var plainCamera = newCamera(false);

		var draws = newCamera(true).Render();
		// the scanner, the pipes, the near props' wireframes, the far props' boxes
		Assert.Equal(4, draws.Count);
		// Two pipes, near to sphere and sphere to far, with six indices each.
		Assert.Equal(2 * 6, draws[1].indexCount);
		// The pipe mesh starts at the near prop's output point.
		Assert.Equal(point(near, 1)->getPosition(world), draws[1].mesh.vertices[0]);
		var fabricator = PropPrototypes.instance[PropPrototypeId.Fabricator];
		// Six indices for each vertex of every complex-mesh face, plus the triangle wireframe's
		// own indices.
		int wireframeIndices = fabricator.wireframeComplexMesh.faces.Sum(face => face.Count) * 6 + fabricator.wireframeTriangleMesh.GetIndices(0).Length;
		// One instance, for the connected near Fabricator; the unconnected one at x = -8 adds
		// none.
		Assert.Equal((wireframeIndices, 1), (draws[2].indexCount, draws[2].instanceCount));
		// One box, for the far Fabricator at z = 150, with 6 * 4 * 6 + 36 = 180 indices.
		Assert.Equal((6 * 4 * 6 + 36, 1), (draws[3].indexCount, draws[3].instanceCount));
		Assert.Empty(plainCamera.Render());
	}

	[Fact]
	public void theScannerKeepsHitPointsOnLayerSixSurfacesOnly() {
		var camera = newCamera(true);
		// Radius 4 on layer 6, so every kept point lies at squared distance 16 from its centre,
		// within ±0.01.
		var scanned = newSphere(new Vector3(0, 0, 10), 4, layer: 6);
		// On the default layer 0, so a point kept from this sphere would fail the range check.
		newSphere(new Vector3(12, 0, 0), 8);

		var points = new List<Vector3>();
		// Points are gathered over 20 frames, and zero vectors are left out.
		for(int frame = 0; frame < 20; frame++)
			points.AddRange(camera.Render()[0].mesh.vertices.Where(v => v.sqrMagnitude > 0));
		Assert.NotEmpty(points);
		Assert.All(points, p => Assert.InRange((p - scanned.transform.position).sqrMagnitude, 15.99f, 16.01f));
	}
}

public class WorldTests : SceneTest {
	[Fact]
	public unsafe void aRotatedPropsConnectionPointLiesWhereTheRotationPutsItAndConnectLinksBothEnds() {
		World world = SystemHolder.instance.world;
		Prop* rotated = world.addProp(PropPrototypeId.Fabricator, new Vector3(10, 0, 0), new Vector3(0, 90, 0));
		Prop* other = world.addProp(PropPrototypeId.Fabricator, new Vector3(20, 0, 0), default);
		ConnectionPoint* output = point(rotated, 1);

		// the output sits at (0, 0.5, 1) on the prop; a quarter turn about y takes +z to +x
		Assert.InRange((output->getPosition(world) - new Vector3(11, 0.5f, 0)).sqrMagnitude, 0, 1e-8f);
		// The point has no link before connect.
		Assert.True(output->connectedTo == null);
		world.connect(output, point(other, 0));
		Assert.True(output->connectedTo == point(other, 0) && point(other, 0)->connectedTo == output);
		// The linked pair is recorded as one directed connection, not two.
		Assert.Single(world.directedConnections);
	}
}

public class PlaceablePipeMidpointTests : SceneTest {
	[Fact]
	public void aPipeMidpointCollidesWithItselfAndTheSpheresItsColliderOverlapsOnly() {
		var own = newSphere(new Vector3(0, 0, 0), 1);
		// Offsets the collider centre to x = 1, so the sphere spans x from 0 to 2.
		own.center = new Vector3(1, 0, 0);
		var midpoint = own.gameObject.AddComponent<PlaceablePipeMidpoint>();
		// Centred at 2.5 with radius 1, it spans 1.5 to 3.5 and overlaps the offset collider.
		var overlapping = newSphere(new Vector3(2.5f, 0, 0), 1);
		newSphere(new Vector3(-1.5f, 0, 0), 1); // would overlap a collider centred on the object itself

		// The result includes the midpoint's own collider as well.
		Assert.Equal(new HashSet<Collider> { own, overlapping }, midpoint.GetColliding().ToHashSet());
	}
}
