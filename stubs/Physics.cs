// Stand-in for Unity's physics: gravity, rigid bodies with velocity, freeze constraints and Sleep,
// and box colliders whose trigger overlaps send OnTriggerEnter. Unity itself cannot be had here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints
	{
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14
	}

	public class Rigidbody : Component
	{
		private Vector3 currentVelocity;
		internal bool sleeping;

		public RigidbodyConstraints constraints { get; set; }

		/// <summary>
		/// Setting it wakes a sleeping body.
		/// </summary>
		public Vector3 velocity {
			get { return currentVelocity; }
			set {
				currentVelocity = value;
				sleeping = false;
			}
		}

		/// <summary>
		/// Stops the body until its velocity is set again.
		/// </summary>
		public void Sleep()
		{
			currentVelocity = Vector3.zero;
			sleeping = true;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}

	/// <summary>
	/// An axis-aligned box of the given size around the object's position.
	/// </summary>
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = new Vector3(1, 1, 1);
	}

	public class Collision
	{
	}

	public static class Physics
	{
		internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		/// <summary>
		/// Applies gravity and moves each awake body along its free axes, then sends OnTriggerEnter
		/// to both objects when a body's collider starts to overlap an active trigger.
		/// </summary>
		internal static void Step(float dt)
		{
			var bodies = new List<BoxCollider>();
			var triggers = new List<BoxCollider>();
			foreach (GameObject obj in Engine.objects) {
				if (!obj.activeInHierarchy)
					continue;
				var body = obj.GetComponent<Rigidbody>();
				var box = obj.GetComponent<BoxCollider>();
				if (body != null) {
					Move(body, dt);
					if (box != null)
						bodies.Add(box);
				} else if (box != null && box.isTrigger) {
					triggers.Add(box);
				}
			}

			var entered = new List<(Collider, Collider)>();
			var now = new HashSet<(Collider, Collider)>();
			foreach (BoxCollider body in bodies) {
				foreach (BoxCollider trigger in triggers) {
					if (!Overlap(body, trigger))
						continue;
					now.Add((body, trigger));
					if (!touching.Contains((body, trigger)))
						entered.Add((body, trigger));
				}
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach ((Collider body, Collider trigger) in entered) {
				trigger.gameObject.Send("OnTriggerEnter", body);
				body.gameObject.Send("OnTriggerEnter", trigger);
			}
		}

		private static void Move(Rigidbody body, float dt)
		{
			if (body.sleeping)
				return;
			RigidbodyConstraints frozen = body.constraints;
			Vector3 v = body.velocity + new Vector3(gravity.x * dt, gravity.y * dt, gravity.z * dt);
			if ((frozen & RigidbodyConstraints.FreezePositionX) != 0)
				v.x = 0;
			if ((frozen & RigidbodyConstraints.FreezePositionY) != 0)
				v.y = 0;
			if ((frozen & RigidbodyConstraints.FreezePositionZ) != 0)
				v.z = 0;
			body.velocity = v;
			body.transform.position = body.transform.position + new Vector3(v.x * dt, v.y * dt, v.z * dt);
		}

		private static bool Overlap(BoxCollider a, BoxCollider b)
		{
			Vector3 d = a.transform.position - b.transform.position;
			return Math.Abs(d.x) * 2 < a.size.x + b.size.x && Math.Abs(d.y) * 2 < a.size.y + b.size.y && Math.Abs(d.z) * 2 < a.size.z + b.size.z;
		}
	}
}
