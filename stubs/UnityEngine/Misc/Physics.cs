// Engine stand-in: physics settings, Rigidbody2D and 2D colliders. No simulation: forces are stored as velocities;
// whether a point is inside a collider is computed from its world position and scale.
using System.Linq;

namespace UnityEngine
{
	public static class Physics { public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f); }

	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);
		public static Collider2D OverlapPoint(Vector2 point) { return Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => c.OverlapPoint(point)); }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public void AddForce(Vector2 force) { velocity += force * Time.fixedDeltaTime; }
		public void AddTorque(float torque) { angularVelocity += torque * Time.fixedDeltaTime; }
		public void WakeUp() { }
	}

	public abstract class Collider2D : Behaviour { public abstract bool OverlapPoint(Vector2 point); }

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			return (point - (Vector2)transform.position).sqrMagnitude <= r * r;
		}
	}
}
