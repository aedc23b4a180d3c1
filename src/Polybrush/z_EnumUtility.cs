/*
 * Converts Polybrush mirror flags and direction values into vectors for mesh painting.
 */
using UnityEngine;

namespace Polybrush
{
	/// <summary>
	/// Contains extension methods that deal with common operations for z_BrushMirror.
	/// </summary>
	public static class z_BrushMirrorUtility
	{
		/// <summary>
		/// Convert z_BrushMirror to a Vector3 representation.
		/// </summary>
		/// <param name="mirror"></param>
		/// <returns></returns>
		public static Vector3 ToVector3(this z_BrushMirror mirror)
		{
			z_BrushMirror rep = mirror;
			Vector3 v = Vector3.one;

			// Each set flag flips its axis, so X|Z gives (-1,1,-1). No flags leave (1,1,1), which
			// acts as a plain scale.
			if ((rep & z_BrushMirror.X) > 0) v.x = -1f;
			if ((rep & z_BrushMirror.Y) > 0) v.y = -1f;
			if ((rep & z_BrushMirror.Z) > 0) v.z = -1f;
			return v;
		}
	}

	/// <summary>
	/// Contains extension methods that deal with common operations for z_Direction.
	/// </summary>
	public static class z_DirectionUtil
	{
		/// <summary>
		/// Convert z_Direction to a Vector3 representation.
		/// </summary>
		/// <param name="dir"></param>
		/// <returns></returns>
		public static Vector3 ToVector3(this z_Direction dir)
		{
			// Only Up, Right and Forward map to unit vectors. Any other value gives zero.
			switch (dir)
			{
				case z_Direction.Up:
					return Vector3.up;
				case z_Direction.Right:
					return Vector3.right;
				case z_Direction.Forward:
					return Vector3.forward;
				default:
					return Vector3.zero;
			}
		}
	}
}
