// Stand-in for the Unity engine (part 7: 2D colliders in world x/y and trigger enter/exit messages),
// used because no engine runs here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Collider2D : Behaviour
	{
		internal Vector2 Center
		{
			get { Vector3 p = transform.position; return new Vector2(p.x, p.y); }
		}
		internal bool Alive { get { return !destroyed && enabled && gameObject.activeInHierarchy && !Engine.IsAsset(gameObject); } }
		internal abstract Vector2 HalfExtents();
		public abstract bool OverlapPoint(Vector2 point);
		public bool IsTouching(Collider2D other)
		{
			return other != null && other != this && Alive && other.Alive && Physics2DState.Overlap(this, other);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal override Vector2 HalfExtents() { float r = WorldRadius; return new Vector2(r, r); }
		public override bool OverlapPoint(Vector2 point) { return Alive && (point - Center).sqrMagnitude <= WorldRadius * WorldRadius; }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		internal override Vector2 HalfExtents() { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2); }
		public override bool OverlapPoint(Vector2 point)
		{
			Vector2 c = Center, h = HalfExtents();
			return Alive && Math.Abs(point.x - c.x) <= h.x && Math.Abs(point.y - c.y) <= h.y;
		}
	}

	public static class Physics2D
	{
		// the project's layer collision matrix (a setting: kept across Engine.Reset)
		internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			ignored.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignored.Contains((Math.Min(layer1, layer2), Math.Max(layer1, layer2))); }
	}

	static class Physics2DState
	{
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Clear() { touching = new HashSet<(Collider2D, Collider2D)>(); }

		internal static bool Overlap(Collider2D a, Collider2D b)
		{
			if (a is BoxCollider2D && b is CircleCollider2D) { Collider2D t = a; a = b; b = t; }
			Vector2 ca = a.Center, cb = b.Center;
			if (a is CircleCollider2D c1 && b is CircleCollider2D c2)
			{
				float r = c1.WorldRadius + c2.WorldRadius;
				return (ca - cb).sqrMagnitude <= r * r;
			}
			Vector2 hb = b.HalfExtents();
			if (a is CircleCollider2D c)
			{
				float dx = Math.Max(Math.Abs(ca.x - cb.x) - hb.x, 0), dy = Math.Max(Math.Abs(ca.y - cb.y) - hb.y, 0);
				return dx * dx + dy * dy <= c.WorldRadius * c.WorldRadius;
			}
			Vector2 ha = a.HalfExtents();
			return Math.Abs(ca.x - cb.x) <= ha.x + hb.x && Math.Abs(ca.y - cb.y) <= ha.y + hb.y;
		}

		internal static void Step(List<Component> live)
		{
			List<Collider2D> cols = new List<Collider2D>();
			foreach (Component c in live) if (c is Collider2D col && col.Alive) cols.Add(col);
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
					if (cols[i].gameObject != cols[j].gameObject && !Physics2D.GetIgnoreLayerCollision(cols[i].gameObject.layer, cols[j].gameObject.layer)
						&& Overlap(cols[i], cols[j])) now.Add((cols[i], cols[j]));
			HashSet<(Collider2D, Collider2D)> before = touching;
			touching = now;
			foreach ((Collider2D a, Collider2D b) p in before)
				if (!now.Contains(p)) { Send(p.a, "OnTriggerExit2D", p.b); Send(p.b, "OnTriggerExit2D", p.a); }
			foreach ((Collider2D a, Collider2D b) p in now)
				if (!before.Contains(p)) { Send(p.a, "OnTriggerEnter2D", p.b); Send(p.b, "OnTriggerEnter2D", p.a); }
		}

		static void Send(Collider2D to, string message, Collider2D other)
		{
			if (to.destroyed || to.gameObject.destroyed) return;
			foreach (Component c in to.gameObject.comps.ToArray())
			{
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				System.Reflection.MethodInfo m = Engine.FindMethod(c.GetType(), message, 1);
				if (m != null) Engine.Invoke(m, c, new object[] { other });
			}
		}
	}
}
