/*
 * Holds the single world reached through SystemHolder.instance. It keeps fixed storage for props,
 * nodes and connection points, plus a list of connections in the order they were made. addProp
 * builds a prop's nodes and points from its prototype, and connect pairs two points.
 */
using System.Collections.Generic;
using UnityEngine;

public class SystemHolder {
	public static SystemHolder instance = new SystemHolder();
	public World world = new World();
}

public struct DirectedConnection {
	public Ptr<ConnectionPoint> a;
	public Ptr<ConnectionPoint> b;
}

public unsafe class World {
	public readonly SlabAllocator<Prop> props = new SlabAllocator<Prop>(1024);
	public readonly Storage<Node> nodes = new Storage<Node>(1024);
	public readonly Storage<ConnectionPoint> connectionPoints = new Storage<ConnectionPoint>(4096);
	public readonly List<DirectedConnection> directedConnections = new List<DirectedConnection>();

	// A prop with the nodes and connection points that its prototype lays out.
	public Prop* addProp(PropPrototypeId prototypeId, Vector3 position, Vector3 eulerRotation) {
		Vector3[][] layout = PropPrototypes.instance[prototypeId].nodes;
		// The size before adding is the new prop's slot, and each of its connection points keeps
		// that slot as propIndex.
		int propIndex = props.slabs.size;
		Prop* prop = props.slabs.add(1);
		*prop = new Prop {
			slabHeader = new SlabHeader { allocated = true },
			prototypeId = prototypeId,
			position = position,
			eulerRotation = eulerRotation,
			nodeCount = layout.Length,
			nodes = nodes.add(layout.Length),
		};
		// Each prop gets one run of nodes, and each node one run of points, in prototype order.
		for(int j = 0; j < layout.Length; j++) {
			Node* node = prop->nodes + j;
			node->connectionPointCount = layout[j].Length;
			node->connectionPoints = connectionPoints.add(layout[j].Length);
			for(int k = 0; k < layout[j].Length; k++)
				node->connectionPoints[k] = new ConnectionPoint { propIndex = propIndex, offset = layout[j][k] };
		}
		return prop;
	}

	/// <summary>
	/// Each point records the other, while the list keeps a single entry with a first and b second.
	/// </summary>
	public void connect(ConnectionPoint* a, ConnectionPoint* b) {
		a->connectedTo = b;
		b->connectedTo = a;
		directedConnections.Add(new DirectedConnection { a = new Ptr<ConnectionPoint>(a), b = new Ptr<ConnectionPoint>(b) });
	}
}
