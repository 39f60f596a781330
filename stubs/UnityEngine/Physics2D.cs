// Stand-in for the Unity engine (not Unity's code): boxes, point casts, falling bodies and the
// collisions that the game's scripts are told of.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour { }

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal bool Holds(Vector2 p)
		{
			Vector3 s = transform.lossyScale, c = transform.position;
			return Mathf.Abs(p.x - c.x) <= size.x * Mathf.Abs(s.x) / 2 && Mathf.Abs(p.y - c.y) <= size.y * Mathf.Abs(s.y) / 2;
		}

		internal bool Overlaps(BoxCollider2D other)
		{
			Vector3 s = transform.lossyScale, o = other.transform.lossyScale;
			Vector3 c = transform.position, d = other.transform.position;
			return Mathf.Abs(c.x - d.x) * 2 <= size.x * Mathf.Abs(s.x) + other.size.x * Mathf.Abs(o.x)
				&& Mathf.Abs(c.y - d.y) * 2 <= size.y * Mathf.Abs(s.y) + other.size.y * Mathf.Abs(o.y);
		}
	}

	public class Rigidbody2D : Component
	{
		public float gravityScale = 1;
		[System.NonSerialized] internal float fallSpeed;
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }

		/// <summary>True where it hit.</summary>
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		private static HashSet<(Rigidbody2D, BoxCollider2D)> contacts = new HashSet<(Rigidbody2D, BoxCollider2D)>();

		private static List<BoxCollider2D> Colliders()
		{
			return Engine.ActiveComponents(typeof(BoxCollider2D)).Cast<BoxCollider2D>().Where(c => c.enabled).ToList();
		}

		/// <summary>A hit for every collider whose box holds the point (casts from a point to itself).</summary>
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end)
		{
			return Colliders().Where(c => c.Holds(start)).Select(c => new RaycastHit2D { collider = c, point = start }).ToArray();
		}

		/// <summary>Bodies fall under 9.81 x gravityScale; a body whose box starts to overlap another
		/// stops there, and its scripts get OnCollisionEnter2D.</summary>
		internal static void Step(float deltaTime)
		{
			var now = new HashSet<(Rigidbody2D, BoxCollider2D)>();
			foreach (Rigidbody2D body in Engine.ActiveComponents(typeof(Rigidbody2D)).Cast<Rigidbody2D>().ToList())
			{
				body.fallSpeed += 9.81f * body.gravityScale * deltaTime;
				body.transform.position += new Vector3(0, -body.fallSpeed * deltaTime, 0);
				BoxCollider2D own = body.GetComponent<BoxCollider2D>();
				if (own == null || !own.enabled) continue;
				foreach (BoxCollider2D other in Colliders().Where(c => c.gameObject != body.gameObject && own.Overlaps(c)))
				{
					now.Add((body, other));
					if (contacts.Contains((body, other))) continue;
					body.fallSpeed = 0;
					body.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { collider = other }, SendMessageOptions.DontRequireReceiver);
				}
			}
			contacts = now;
		}
	}
}
