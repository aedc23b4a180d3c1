/*
 * Small extensions: a linear search of a Transform array, the sum of a Vector3's components, and a
 * camera viewport test.
 */
using UnityEngine;

namespace ProGrids
{
	public static class PGExtensions
	{
		public static bool Contains(this Transform[] t_arr, Transform t)
		{
			for (int i = 0; i < t_arr.Length; i++)
			{
				if (t_arr[i] == t) return true;
			}

			return false;
		}

		public static float Sum(this Vector3 v)
		{
			return v[0] + v[1] + v[2];
		}

		public static bool InFrustum(this Camera cam, Vector3 point)
		{
			Vector3 p = cam.WorldToViewportPoint(point);

			// Viewport x and y must lie in 0..1 and z must be non-negative, so points behind the
			// camera fail.
			return p.x >= 0 && p.x <= 1 && p.y >= 0 && p.y <= 1 && p.z >= 0;
		}
	}
}
