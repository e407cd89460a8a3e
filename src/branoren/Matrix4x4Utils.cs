/*
 * Splits a TRS matrix into position, rotation and scale read from its columns.
 */
using UnityEngine;

namespace branoren
{
	public class Matrix4x4Utils
	{
		//http://answers.unity3d.com/questions/402280/how-to-decompose-a-trs-matrix.html
		public static Vector3 extractPosition (Matrix4x4 matrix)
		{
			Vector3 position;
			position.x = matrix.m03;
			position.y = matrix.m13;
			position.z = matrix.m23;
			return position;
		}
		
		public static Quaternion extractRotation (Matrix4x4 matrix)
		{
			// Columns 2 and 1 are the scaled forward and up axes, and LookRotation normalizes
			// them, so scale does not change the rotation.
			Quaternion rotation = Quaternion.LookRotation(
				matrix.GetColumn(2),
		    	matrix.GetColumn(1)
			);
			return rotation;
		}

		public static Vector3 extractScale (Matrix4x4 matrix)
		{
			Vector3 scale;
			var c0 = matrix.GetColumn(0);
			// Column length is the axis scale; magnitude is never negative, so a mirrored axis
			// comes back positive.
			scale.x = c0.magnitude;
			scale.y = matrix.GetColumn(1).magnitude;
			scale.z = matrix.GetColumn(2).magnitude;
			return scale;
		}
	}
}
