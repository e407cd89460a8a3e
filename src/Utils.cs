using System;
using UnityEngine;

public class Utils {
	
	/**
	* Output a legible Vector2[] version
	* @param array an Array of Vector2
	* @return the Array values like a String ("[x, y], [x, y], ....)
	*/
	public static string arrayToString(Vector2[] array) {
		string result = string.Empty;
		for (int i =0; i<array.Length; i++)
		{
			// Every element, the last included, is followed by ", "; an empty array gives an empty
			// string.
			result = result + array[i].ToString() + ", ";
		}
		return result;
	}
	
	/**
	* Output a legible Vector3[] version
	* @param array an Array of Vector3
	* @return the Array values like a String ("[x, y, z], [x, y, z], ....)
	*/
	public static string arrayToString(Vector3[] array) {
		string result = string.Empty;
		for (int i =0; i<array.Length; i++) {
			result = result + array[i].ToString() + ", ";
		}
		return result;
	}
	
	/**
	 * Output a legible bool[] version
	 * @param array an Array of bool
	 * @return the Array values like a String ("false, true, false, ....)
	 */
	public static string arrayToString(bool[] array) {
		string result = string.Empty;
		for (int i = 0; i < array.Length; i++) {
			result = result + array[i].ToString() + ", ";
		}
		return result;
	}
	
	/**
	 * Output a legible int[] version
	 * @param array an Array of int
	 * @return the Array values like a String (1, 2, 3, 4, ....)
	 */
	public static string arrayToString(int[] array) {
		string result = string.Empty;
		for (int i = 0; i < array.Length; i++) {
			result = result + array[i].ToString() + ", ";
		}
		return result;
	}
	
	/**
	 * Output a legible double[] version
	 * @param array an Array of double
	 * @return the Array values like a String (1, 2, 3, 4, ....)
	 */
	public static string arrayToString(double[] array) {
		string result = string.Empty;
		for (int i = 0; i < array.Length; i++) {
			result = result + array[i].ToString() + ", ";
		}
		return result;
	}
	
	/**
	 * Output a legible float[] version
	 * @param array an Array of float
	 * @return the Array values like a String (1, 2, 3, 4, ....)
	 */
	public static string arrayToString(float[] array) {
		string result = string.Empty;
		for (int i = 0; i < array.Length; i++) {
			result = result + array[i].ToString() + ", ";
		}
		return result;
	}
	
	/**
	* Reverses a String letter by letter
	* @param s the String to be reversed
	* @return a new String containing the reverse String of "s"
	*/
	public static string reverse (string s) {
		string result = string.Empty;
		// Reverses UTF-16 code units one at a time, building a new string on each step.
		for (int i = s.Length - 1; i >= 0; i--) {
			result += s[i];
		}
		return result;
	}
	
	public static bool Approx(Vector3 val, Vector3 about, float range) {
		// Squared lengths avoid a square root; a distance exactly equal to range is not
		// approximate.
		return ( (val - about).sqrMagnitude < range*range );
	}
	
	public static bool compare(float a, float b, float tolerance) {
		// Inclusive: a difference exactly equal to tolerance still counts as equal.
		return (Mathf.Abs(a - b) <= tolerance);
	}
	
	/// <summary>
	/// One full turn in radians, as float.
	/// </summary>
	public const float PI2 = (((float)Math.PI) * 2);

	/**
	 * @param angle normalized angle to 2PI [-2PI, 2PI]
	 * @return normalized angle to [0, 2PI]
	 */
	public static float normalizeAngle(float angle, float angleLimit = PI2) {
		// Floor rather than truncation wraps any input into [0, angleLimit): 7 gives about 0.72,
		// and -1 gives about 5.28.
		float numberOfRotations = Mathf.Floor(angle / angleLimit);
		return angle - numberOfRotations * angleLimit;
	}

	public static Vector3 parseVector3(string source) {
		// Drops the first and last characters, expecting "(x, y, z)"; needs at least three
		// comma-separated parts, and float.Parse follows the current culture's number format.
		var tempVec = source.Substring(1, source.Length - 2);
		string[] temp = tempVec.Split(',');
		var newVector = new Vector3();
		newVector.x = float.Parse(temp[0]);
		newVector.y = float.Parse(temp[1]);
		newVector.z = float.Parse(temp[2]);

		return newVector;
	}
}
