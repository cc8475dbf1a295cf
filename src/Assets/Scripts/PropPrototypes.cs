/*
 * Describes the two prop shapes by id. The fabricator is a prism with a polygon wireframe, a
 * triangle mesh, bounds and one node of two connection points. The pipe sphere has only bounds and
 * one node whose two points both sit at its centre. World.addProp reads only the nodes and copies
 * each offset into a connection point.
 */
using System.Collections.Generic;
using UnityEngine;

public enum PropPrototypeId {
	Fabricator,
	IntermediatePipeSphere,
}

public class ComplexPolygonMesh {
	public List<Vector3> vertices = new List<Vector3>();
	public List<List<short>> faces = new List<List<short>>(); // convex, 3+ vertex indices each
}

public struct PropBounds {
	public float xMin, xMax, yMin, yMax, zMin, zMax;
}

public class PropPrototype {
	public ComplexPolygonMesh wireframeComplexMesh = new ComplexPolygonMesh();
	public Mesh wireframeTriangleMesh;
	public PropBounds bounds;
	public Vector3[][] nodes; // the connection points of each node, relative to the prop
}

public static class PropPrototypes {
	public static readonly Dictionary<PropPrototypeId, PropPrototype> instance = new Dictionary<PropPrototypeId, PropPrototype> {
		[PropPrototypeId.Fabricator] = fabricator(),
		[PropPrototypeId.IntermediatePipeSphere] = new PropPrototype {
			bounds = new PropBounds { xMin = -0.25f, xMax = 0.25f, yMin = -0.25f, yMax = 0.25f, zMin = -0.25f, zMax = 0.25f },
			nodes = new[] { new[] { new Vector3(0, 0, 0), new Vector3(0, 0, 0) } },
		},
	};

	// A triangular prism along z, input at its -z end and output at its +z end.
	static PropPrototype fabricator() {
		// Vertices 0 to 2 form the -z end triangle and 3 to 5 the +z end, each with its apex at y
		// 1.5. The same list serves as the polygon mesh's vertices, so face indices and triangle
		// indices agree.
		var vertices = new List<Vector3> {
			new Vector3(-1, 0, -1), new Vector3(1, 0, -1), new Vector3(0, 1.5f, -1),
			new Vector3(-1, 0, 1), new Vector3(1, 0, 1), new Vector3(0, 1.5f, 1),
		};
		Mesh triangleMesh = new Mesh();
		triangleMesh.SetVertices(vertices);
		// Eight triangles: the two ends, then each rectangular side split in two, so face 0,1,4,3
		// becomes 0,1,4 and 4,3,0.
		triangleMesh.SetIndices(new List<int> { 0, 2, 1, 3, 4, 5, 0, 1, 4, 4, 3, 0, 1, 2, 5, 5, 4, 1, 2, 0, 3, 3, 5, 2 }, MeshTopology.Triangles, 0);
		return new PropPrototype {
			wireframeComplexMesh = new ComplexPolygonMesh {
				vertices = vertices,
				faces = {
					new List<short> { 0, 2, 1 },
					new List<short> { 3, 4, 5 },
					new List<short> { 0, 1, 4, 3 },
					new List<short> { 1, 2, 5, 4 },
					new List<short> { 2, 0, 3, 5 },
				},
			},
			wireframeTriangleMesh = triangleMesh,
			bounds = new PropBounds { xMin = -1, xMax = 1, yMin = 0, yMax = 1.5f, zMin = -1, zMax = 1 },
			nodes = new[] { new[] { new Vector3(0, 0.5f, -1), new Vector3(0, 0.5f, 1) } },
		};
	}
}
