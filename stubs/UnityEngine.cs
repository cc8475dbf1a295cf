// Stands in for the Unity engine (UnityEngine): maths through System.Numerics, GameObjects and components,
// and physics against the scene's SphereColliders. Only the members this project calls.
using System;
using System.Collections.Generic;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;
		public static readonly Vector3 forward = new Vector3(0, 0, 1);
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		internal N.Vector3 num => new N.Vector3(x, y, z);
		internal static Vector3 from(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public Vector3 normalized => from(N.Vector3.Normalize(num));
		public float sqrMagnitude => num.LengthSquared();
		public static Vector3 Cross(Vector3 a, Vector3 b) => from(N.Vector3.Cross(a.num, b.num));
		public static Vector3 operator +(Vector3 a, Vector3 b) => from(a.num + b.num);
		public static Vector3 operator -(Vector3 a, Vector3 b) => from(a.num - b.num);
		public static Vector3 operator *(Vector3 a, float d) => from(a.num * d);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	// System.Numerics rotates in the same order and sense as Unity: z, then x, then y.
	public struct Quaternion {
		internal N.Quaternion num;
		public static Quaternion identity => new Quaternion { num = N.Quaternion.Identity };
		public static Quaternion Euler(Vector3 euler) {
			const float toRadians = (float)Math.PI / 180;
			return new Quaternion { num = N.Quaternion.CreateFromYawPitchRoll(euler.y * toRadians, euler.x * toRadians, euler.z * toRadians) };
		}
		public static Vector3 operator *(Quaternion q, Vector3 v) => Vector3.from(N.Vector3.Transform(v.num, q.num));
	}

	// Laid out in memory as Unity's column-major matrix.
	public struct Matrix4x4 {
		internal N.Matrix4x4 num;
		public static Matrix4x4 identity => new Matrix4x4 { num = N.Matrix4x4.Identity };
		public static Matrix4x4 Translate(Vector3 v) => new Matrix4x4 { num = N.Matrix4x4.CreateTranslation(v.num) };
		public static Matrix4x4 Rotate(Quaternion q) => new Matrix4x4 { num = N.Matrix4x4.CreateFromQuaternion(q.num) };
		// Unity's a * b applies b first; System.Numerics composes the other way round.
		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) => new Matrix4x4 { num = b.num * a.num };
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color red => new Color(1, 0, 0);
		public static Color gold => new Color(1, 0.843f, 0);
		public static Color cyan => new Color(0, 1, 1);
		public static Color black => new Color(0, 0, 0);
	}

	public static class Time {
		/// <summary>
		/// The clock starts when Time is first used in this stub, not at application start as in
		/// Unity.
		/// </summary>
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static double realtimeSinceStartupAsDouble => clock.Elapsed.TotalSeconds;
	}

	public enum FindObjectsInactive { Exclude, Include }

	public class Object {
		internal static readonly List<Component> live = new List<Component>();

		public static T FindFirstObjectByType<T>(FindObjectsInactive findObjectsInactive) where T : Object {
			foreach(var component in live)
				if(component is T found && (findObjectsInactive == FindObjectsInactive.Include || !(component is Behaviour behaviour) || behaviour.enabled))
					return found;
			return null;
		}

		// Destroying a GameObject disables its behaviours and takes its components out of the scene.
		public static void Destroy(Object obj) {
			// This stub leaves anything but a GameObject alone and removes it at once. Unity also
			// destroys components and delays destruction to the end of the frame.
			if(!(obj is GameObject gameObject))
				return;
			foreach(var component in gameObject.components) {
				if(component is Behaviour behaviour)
					behaviour.enabled = false;
				live.Remove(component);
			}
		}
	}

	public class GameObject : Object {
		public int layer;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component>();

		public GameObject() {
			transform = AddComponent<Transform>();
		}

		public T AddComponent<T>() where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add(component);
			live.Add(component);
			// Enabling sends OnEnable at once, but unlike Unity no Awake is sent.
			if(component is Behaviour behaviour)
				behaviour.enabled = true;
			return component;
		}

		public T GetComponent<T>() {
			foreach(var component in components)
				if(component is T found)
					return found;
			return default;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
	}

	public class Behaviour : Component {
		bool isEnabled;
		// Like Unity, sends OnEnable or OnDisable to the script, whatever their access, when the flag changes.
		public bool enabled {
			get => isEnabled;
			set {
				if(isEnabled == value)
					return;
				isEnabled = value;
				GetType().GetMethod(value ? "OnEnable" : "OnDisable", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
			}
		}
	}

	public class MonoBehaviour : Behaviour { }

	public class Collider : Component { }

	public class SphereCollider : Collider {
		public Vector3 center;
		public float radius = 0.5f;
		internal Vector3 worldCenter => transform.TransformPoint(center);
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
	}

	public static class Physics {
		// Every sphere the ray enters within maxDistance on the mask's layers, unsorted; a ray that starts inside a sphere misses it, as in Unity.
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask) {
			// Only SphereColliders are tested here, whereas Unity casts against every collider
			// type.
			int count = 0;
			foreach(var component in Object.live) {
				if(count == results.Length)
					break;
				if(!(component is SphereCollider sphere) || (layerMask & (1 << sphere.gameObject.layer)) == 0)
					continue;
				Vector3 toCenter = sphere.worldCenter - ray.origin;
				float along = N.Vector3.Dot(toCenter.num, ray.direction.num);
				float discriminant = along * along - toCenter.sqrMagnitude + sphere.radius * sphere.radius;
				if(discriminant < 0)
					continue;
				float distance = along - (float)Math.Sqrt(discriminant);
				if(distance < 0 || distance > maxDistance)
					continue;
				results[count++] = new RaycastHit { point = ray.origin + ray.direction * distance, distance = distance };
			}
			return count;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			// Only SphereColliders are checked, by comparing the distance between centres with the
			// summed radii. Unity includes every collider type.
			var overlapping = new List<Collider>();
			foreach(var component in Object.live) {
				if(component is SphereCollider sphere) {
					float reach = radius + sphere.radius;
					if((sphere.worldCenter - position).sqrMagnitude <= reach * reach)
						overlapping.Add(sphere);
				}
			}
			return overlapping.ToArray();
		}
	}
}
