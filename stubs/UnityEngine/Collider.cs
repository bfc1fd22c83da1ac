// Stand-in for the Unity engine: collider as a world-space box, with a ray test (no physics simulation).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;

		internal virtual Vector3 LocalCenter
		{
			get { return Vector3.zero; }
		}

		internal virtual Vector3 LocalSize
		{
			get { return Vector3.zero; }
		}

		/// <summary>World-space box around the transformed local box.</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 c = LocalCenter, e = LocalSize * 0.5f;
				float[] min = { float.MaxValue, float.MaxValue, float.MaxValue };
				float[] max = { float.MinValue, float.MinValue, float.MinValue };
				for (int i = 0; i < 8; i++)
				{
					Vector3 p = transform.TransformPoint(new Vector3(
						c.x + ((i & 1) == 0 ? -e.x : e.x), c.y + ((i & 2) == 0 ? -e.y : e.y), c.z + ((i & 4) == 0 ? -e.z : e.z)));
					float[] q = { p.x, p.y, p.z };
					for (int a = 0; a < 3; a++)
					{
						min[a] = Math.Min(min[a], q[a]);
						max[a] = Math.Max(max[a], q[a]);
					}
				}
				return new Bounds(new Vector3((min[0] + max[0]) * 0.5f, (min[1] + max[1]) * 0.5f, (min[2] + max[2]) * 0.5f),
					new Vector3(max[0] - min[0], max[1] - min[1], max[2] - min[2]));
			}
		}

		/// <summary>Slab test of the ray against bounds; a ray starting inside does not hit.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!enabled)
				return false;
			// The ray is tested against the world-space bounding box, so every collider shape and
			// rotation is hit at its axis-aligned box, and the normal always points along one
			// axis; Unity tests the collider's real shape.
			Bounds b = bounds;
			Vector3 dir = ray.direction.normalized, lo = b.min, size = b.size;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] d = { dir.x, dir.y, dir.z };
			float[] min = { lo.x, lo.y, lo.z };
			float[] max = { lo.x + size.x, lo.y + size.y, lo.z + size.z };
			float near = float.MinValue, far = float.MaxValue, side = 0f;
			int axis = -1;
			for (int a = 0; a < 3; a++)
			{
				if (Math.Abs(d[a]) < 1e-8f)
				{
					if (o[a] < min[a] || o[a] > max[a])
						return false;
					continue;
				}
				float t1 = (min[a] - o[a]) / d[a], t2 = (max[a] - o[a]) / d[a], s = -1f;
				if (t1 > t2)
				{
					float t = t1;
					t1 = t2;
					t2 = t;
					s = 1f;
				}
				if (t1 > near)
				{
					near = t1;
					axis = a;
					side = s;
				}
				far = Math.Min(far, t2);
				if (near > far)
					return false;
			}
			if (axis < 0 || near < 0f || near > distance)
				return false;
			hitInfo.collider = this;
			hitInfo.distance = near;
			hitInfo.point = ray.origin + dir * near;
			hitInfo.normal = new Vector3(axis == 0 ? side : 0f, axis == 1 ? side : 0f, axis == 2 ? side : 0f);
			return true;
		}
	}
}
