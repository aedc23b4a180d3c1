/*
 * Helpers for grid snapping: vector masks that keep or drop one axis's component, ignoring its
 * sign, and a table of snap-unit scale factors. Also declares two marker attributes that classes
 * can carry.
 */
using UnityEngine;
using System;

namespace ProGrids
{
	public static class pg_Enum
	{
		/**
         * Masks by axis and inverts.
         * e.g. { (1,1,1), Y } -> (1,0,1)
         */
		public static Vector3 InverseAxisMask(Vector3 v, Axis axis)
		{
			// Negative axes share the positive case. Any Axis value not listed returns v
			// unchanged.
			switch (axis)
			{
				case Axis.X:
				case Axis.NegX:
					return Vector3.Scale(v, new Vector3(0, 1, 1));

				case Axis.Y:
				case Axis.NegY:
					return Vector3.Scale(v, new Vector3(1, 0, 1));

				case Axis.Z:
				case Axis.NegZ:
					return Vector3.Scale(v, new Vector3(1, 1, 0));
			}
			return v;
		}

		/**
         * Masks by axis.
         * e.g. { (1,1,1), Y } -> (0,1,0)
         */
		public static Vector3 AxisMask(Vector3 v, Axis axis)
		{
			// Keeps one component, so (2,3,4) with NegZ gives (0,0,4). Unlisted axes return v.
			switch (axis)
			{
				case Axis.X:
				case Axis.NegX:
					return Vector3.Scale(v, new Vector3(1, 0, 0));

				case Axis.Y:
				case Axis.NegY:
					return Vector3.Scale(v, new Vector3(0, 1, 0));

				case Axis.Z:
				case Axis.NegZ:
					return Vector3.Scale(v, new Vector3(0, 0, 1));
			}
			return v;
		}

		/// <summary>
		/// Maps a snap unit to a scale factor. Units not listed fall back to 1.
		/// </summary>
		public static float SnapUnitValue(SnapUnit su)
		{
			switch (su)
			{
				case SnapUnit.Meter:
					return 1.0f;

				case SnapUnit.Centimeter:
					return .01f;

				case SnapUnit.Millimeter:
					return .001f;

				case SnapUnit.Inch:
					return 0.025399987f;

				case SnapUnit.Foot:
					return 0.30480000001582100000f;

				case SnapUnit.Yard:
					return 0.9144f;

				case SnapUnit.Parsec:
					return 5f;
			}

			return 1;
		}
	}
}

namespace ProGrids
{
	/// <summary>
	/// Marker attribute with no members, usable once per class and inherited by subclasses.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class ProGridsNoSnapAttribute : Attribute { }

	/**
     * Add this property to exclude the class from having it's transforms automatically modified.
     */
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class ProGridsConditionalSnapAttribute : Attribute { }
}
