// Stands in for the Unity engine: 2D colliders and rigidbodies, with trigger detection between circles.
using System.Collections.Generic;

namespace UnityEngine {
	public enum CollisionDetectionMode2D { Discrete, Continuous }

	public sealed class Rigidbody2D : Component {
		public bool isKinematic;
		public float drag, gravityScale = 1, mass = 1;
		public CollisionDetectionMode2D collisionDetectionMode;
		internal Vector2? target;

		/// <summary>The body gets there at the next physics step.</summary>
		public void MovePosition(Vector2 position) {
			target = position;
			TriggerWorld.moved.Add(this);
		}
	}

	/// <summary>Every collider counts as a circle round its centre; see WorldRadius.</summary>
	public abstract class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;

		protected Collider2D() { TriggerWorld.colliders.Add(this); }

		internal abstract float LocalRadius { get; }

		internal Vector2 WorldCenter => (Vector2)transform.position + (Vector2)Vector3.Scale(offset, transform.lossyScale);

		internal float WorldRadius {
			get { Vector3 s = transform.lossyScale; return LocalRadius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); }
		}
	}

	public sealed class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override float LocalRadius => radius;
	}

	public sealed class PolygonCollider2D : Collider2D {
		public Vector2[] points = new Vector2[0];

		internal override float LocalRadius {
			get {
				if (points.Length == 0) return 0.5f;
				float r = 0;
				foreach (Vector2 p in points) r = Mathf.Max(r, p.magnitude);
				return r;
			}
		}
	}

	/// <summary>Run by the engine loop after each fixed step: applies MovePosition, then sends OnTriggerEnter2D to both
	/// objects of every pair of colliders that newly overlap, where at least one has a Rigidbody2D (on its object or a
	/// parent) and the two do not share the same one.</summary>
	internal static class TriggerWorld {
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> moved = new List<Rigidbody2D>();
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Step() {
			foreach (Rigidbody2D body in moved) {
				if (body == null || body.target == null) continue;
				Vector2 p = body.target.Value;
				body.transform.position = new Vector3(p.x, p.y, body.transform.position.z);
				body.target = null;
			}
			moved.Clear();

			colliders.RemoveAll(c => c == null);
			// Each live collider's body and circle, worked out once per step.
			var live = colliders.FindAll(c => c.enabled && c.gameObject.activeInHierarchy)
				.ConvertAll(c => (c, body: c.GetComponentInParent<Rigidbody2D>(), center: c.WorldCenter, radius: c.WorldRadius));
			var now = new HashSet<(Collider2D, Collider2D)>();
			var entered = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < live.Count; i++) {
				for (int j = i + 1; j < live.Count; j++) {
					var (a, b) = (live[i], live[j]);
					if ((a.body == null && b.body == null) || a.body == b.body) continue;
					if (Vector2.Distance(a.center, b.center) >= a.radius + b.radius) continue;
					now.Add((a.c, b.c));
					if (!touching.Contains((a.c, b.c))) entered.Add((a.c, b.c));
				}
			}
			touching = now;
			foreach ((Collider2D a, Collider2D b) in entered) {
				a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
				b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
