/*
 * Draws arrows with Unity Gizmos in the shared static color, as a shaft ray plus two head rays
 * from its tip. The YZ variants spread the head by yawing around the arrow's local up axis, and
 * the XY variants by pitching around its local right axis. The two-point overloads turn the end
 * point into a direction.
 */
using UnityEngine;

namespace branoren {
	public class GizmosLite {
		
		public static Color color = Color.white;

		public static void drawArrowYZ(Vector3 from, Vector3 to) {
			to -= from;
			drawArrowYZ(from, to, 0.35f, 25.0f);
		}

		public static void drawArrowYZ (Vector3 pos, Vector3 direction, float arrowHeadLength, float arrowHeadAngle) {
			// Turning 180 degrees plus or minus the head angle points each barb back along the
			// shaft, splayed 25 degrees by default.
			Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180+arrowHeadAngle, 0) * Vector3.forward;
			Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(0, 180-arrowHeadAngle, 0) * Vector3.forward;
			Gizmos.color = color;
			Gizmos.DrawRay(pos, direction);
			Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
			Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
		}

		
		public static void drawArrowXY(Vector3 from, Vector3 to) {
			to -= from;
			drawArrowXY(from, to, 0.2f, 20.0f);
		}
		
		public static void drawArrowXY (Vector3 pos, Vector3 direction, float arrowHeadLength, float arrowHeadAngle) {
			Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(180 + arrowHeadAngle, 0, 0) * Vector3.forward;
			Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(180 - arrowHeadAngle, 0, 0) * Vector3.forward;
			Gizmos.color = color;
			Gizmos.DrawRay(pos, direction);
			Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
			Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
		}
	}
}
