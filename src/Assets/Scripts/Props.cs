/*
 * Keeps props, nodes and connection points in fixed native arrays that point at one another. A
 * Prop points at its run of Nodes, and a Node at its run of ConnectionPoints. Each ConnectionPoint
 * points back at its prop by index and at its partner by pointer. Storage never moves a run once
 * it is handed out, so these pointers stay usable.
 */
using System.Runtime.InteropServices;
using UnityEngine;

// Fixed-capacity storage of unmanaged items: pointers into it stay valid while it fills.
public unsafe class Storage<T> where T : unmanaged {
	readonly T* items;
	readonly int capacity;
	public int size;

	public Storage(int capacity) {
		this.capacity = capacity;
		items = (T*)Marshal.AllocHGlobal(capacity * sizeof(T));
	}

	public T* get(int i) {
		return items + i;
	}

	/// <summary>
	/// Reserves the next count items and returns a pointer to the first, so with size 3, add(2)
	/// makes size 5 and returns items + 3. An overfull request throws with size unchanged.
	/// </summary>
	public T* add(int count) {
		if(size + count > capacity)
			throw new System.InvalidOperationException("Storage of " + typeof(T).Name + " is full");
		size += count;
		return items + size - count;
	}
}

public class SlabAllocator<T> where T : unmanaged {
	public readonly Storage<T> slabs;

	public SlabAllocator(int capacity) {
		slabs = new Storage<T>(capacity);
	}
}

public unsafe struct Ptr<T> where T : unmanaged {
	public T* p;

	public Ptr(T* p) {
		this.p = p;
	}
}

public struct SlabHeader {
	public bool allocated;
}

public unsafe struct Prop {
	public SlabHeader slabHeader;
	public PropPrototypeId prototypeId;
	public Vector3 position;
	public Vector3 eulerRotation;
	public int nodeCount;
	public Node* nodes;

	public Ptr<Node> getNode(int i) {
		return new Ptr<Node>(nodes + i);
	}
}

public unsafe struct Node {
	public int connectionPointCount;
	public ConnectionPoint* connectionPoints;

	public Ptr<ConnectionPoint> getConnectionPoint(int i) {
		return new Ptr<ConnectionPoint>(connectionPoints + i);
	}
}

public unsafe struct ConnectionPoint {
	public int propIndex;
	public Vector3 offset; // relative to the prop
	public ConnectionPoint* connectedTo;

	public Vector3 getPosition(World world) {
		// Finds the prop by index, rotates the offset by the prop's Euler angles and adds its
		// position. The near fabricator at (0, 0, 10), turned 30 degrees about y, puts its output
		// (0, 0.5, 1) at about (0.50, 0.50, 10.87).
		Prop* prop = world.props.slabs.get(propIndex);
		return prop->position + Quaternion.Euler(prop->eulerRotation) * offset;
	}
}
