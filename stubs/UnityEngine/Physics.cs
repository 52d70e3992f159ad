// Stand-in for UnityEngine's physics (Unity is not here): bodies keep their values and drift by their velocity; no collision world.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags] public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// Steps each non-kinematic body only by moving it along its velocity and turning it by its
		/// angular velocity, after capping that at maxAngularVelocity. Gravity, useGravity, drag,
		/// constraints, sleeping and collisions are all ignored, and velocity never changes.
		/// Unity's Physics.Simulate runs a full physics step instead.
		/// </summary>
		public static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
			{
				if (rb == null || rb.isKinematic) continue;
				Transform t = rb.transform;
				t.position += rb.velocity * dt;
				if (rb.angularVelocity.magnitude > rb.maxAngularVelocity) rb.angularVelocity = rb.angularVelocity.normalized * rb.maxAngularVelocity;
				float w = rb.angularVelocity.magnitude;
				if (w > 0f) t.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, rb.angularVelocity / w) * t.rotation;
			}
		}

		/// <summary>
		/// No collision world exists in this stub, so each Raycast overload returns false and
		/// hitInfo is default. Unity tests the ray against the scene's colliders.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -5) => false;
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5) { hitInfo = default; return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -5) { hitInfo = default; return false; }
		/// <summary>
		/// Always an empty array here, while Unity returns the colliders that overlap the sphere.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) => new Collider[0];
		public static void IgnoreCollision(Collider a, Collider b, bool ignore = true) { }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity, centerOfMass;
		public bool isKinematic, useGravity = true, detectCollisions = true, freezeRotation;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f, sleepThreshold = 0.005f;
		public RigidbodyConstraints constraints;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		bool sleeping;

		public Vector3 position { get => transform.position; set => transform.position = value; }
		public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

		static Vector3 Delta(Vector3 f, ForceMode mode, float m)
		{
			switch (mode)
			{
				case ForceMode.Force: return f / m * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / m;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				default: return f;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Delta(force, mode, mass); sleeping = false; }
		/// <summary>
		/// Torque is divided by mass rather than by an inertia tensor, so the change in angular
		/// velocity differs from Unity's.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Delta(torque, mode, mass); sleeping = false; }
		/// <summary>
		/// The transform is set at once here. Unity moves the body during the next physics step
		/// instead.
		/// </summary>
		public void MovePosition(Vector3 p) => transform.position = p;
		public void MoveRotation(Quaternion q) => transform.rotation = q;
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() => sleeping = false;
		public bool IsSleeping() => sleeping && velocity == Vector3.zero && angularVelocity == Vector3.zero;
	}

	public class PhysicMaterial : Object
	{
		public float dynamicFriction = 0.6f, staticFriction = 0.6f, bounciness;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public PhysicMaterial sharedMaterial;
		public PhysicMaterial material { get => sharedMaterial; set => sharedMaterial = value; }
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		protected virtual Bounds local => new Bounds(Vector3.zero, Vector3.zero);
		public Bounds bounds => Renderer.WorldBox(transform, local);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		protected override Bounds local => new Bounds(center, size);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		protected override Bounds local => new Bounds(center, Vector3.one * (2f * radius));
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f, height = 2f;
		public int direction = 1;
		protected override Bounds local
		{
			get
			{
				float d = 2f * radius, h = Mathf.Max(height, d);
				return new Bounds(center, new Vector3(direction == 0 ? h : d, direction == 1 ? h : d, direction == 2 ? h : d));
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;
		protected override Bounds local => sharedMesh != null ? sharedMesh.bounds : base.local;
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
		public float separation;
		public ContactPoint(Vector3 point, Vector3 normal) : this() { this.point = point; this.normal = normal; }
	}

	public class Collision
	{
		public Collider collider;
		public GameObject gameObject;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public Transform transform => gameObject != null ? gameObject.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;

		public Collision(GameObject other, Vector3 relativeVelocity = default, params ContactPoint[] contacts)
		{
			gameObject = other;
			collider = other != null ? other.GetComponent<Collider>() : null;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts ?? new ContactPoint[0];
		}
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider != null ? collider.transform : null;
		public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
	}

	public struct JointLimits { public float min, max, bounciness; }
	public struct JointMotor { public float targetVelocity, force; public bool freeSpin; }

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor, axis = Vector3.right, connectedAnchor;
		public bool enableCollision, autoConfigureConnectedAnchor = true;
		public float breakForce = float.PositiveInfinity, breakTorque = float.PositiveInfinity;
	}

	public class HingeJoint : Joint
	{
		public bool useLimits, useMotor, useSpring;
		public JointLimits limits;
		public JointMotor motor;
		public float angle;
	}
}
