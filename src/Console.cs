/*
 * Static logger that mirrors messages to the Unity log and, once a UI panel is assigned, to an
 * on-screen Text. Every public method returns at once while DEBUG is false. Assigning console
 * caches the Text that error, trace and warning append to; until then only the Unity log is
 * written.
 */
using UnityEngine;
using System;
using UnityEngine.UI;



using Object = UnityEngine.Object;

public class Console {

	public static readonly uint LEVEL_ERROR = 1;
	public static readonly uint LEVEL_WARNING = 2;
	public static readonly uint LEVEL_HIGH_PRIORITY = 3;
	public static readonly uint LEVEL_MEDIUM_PRIORITY = 4;
	public static readonly uint LEVEL_LOW_PRIORITY = 5;

	public static bool DEBUG = true;

	private static Transform _consoleTransform;
	private static Text _console;

	public static Transform console {
		set {
			_consoleTransform = value;
			// Expects a ScrollRect child holding a Text child, whose Text component is cached for
			// later appends.
			Transform scrollRect = value.FindChild("ScrollRect");
			Transform text = scrollRect.FindChild("Text");
			_console = text.GetComponent<Text>();
		}
	}

	public static bool visible {
		set {
			if (!DEBUG)
				return;

			if (_consoleTransform) {
				_consoleTransform.gameObject.SetActive(value);
			}
		}
	}

	public static void error(params object[] parameters) {
		if (!DEBUG)
			return;

		// Each parameter becomes its own line, so error("a", 2) adds two red lines and two log
		// entries.
		for (int i = 0; i < parameters.Length; i++) {
			if (_console) {
				_console.text += "<color=red>" + parameters[i] + "</color>\n";
			}
			Debug.LogError(parameters[i]);
		}
	}

	public static void trace(params object[] parameters) {
		if (!DEBUG)
			return;

		for (int i = 0; i < parameters.Length; i++) {
			if (_console) {
				_console.text += parameters[i] +"\n";
			}
			Debug.Log(parameters[i]);
		}
	}

	public static void traceArray(object[] array) {
		traceArray(array, null);
	}

	public static void traceArray(object[] array, string property) {
		if (!DEBUG)
			return;

		string traceResult = string.Empty;
		
		for (int i = 0; i < array.Length; i++) {
			if (property != null) {
				object instance = array[i];
				if (instance != null) {
					// Reads the named property by reflection on each element's runtime type.
					traceResult += instance.GetType().GetProperty(property).
						GetValue(instance, null) + ", ";
				} else {
					traceResult += "null, ";
				}
			} else {
				if (array[i] != null) {
					traceResult += array[i] + ", ";
				} else {
					traceResult += "null, ";
				}
			}
		}

		// Goes only to the Unity log, never the on-screen text; {1, null} yields "1, null, " with
		// a trailing separator.
		Debug.Log(traceResult);
	}

	public static void warning(params object[] parameters) {
		if (!DEBUG)
			return;

		for (int i = 0; i < parameters.Length; i++) {
			if (_console) {
				_console.text += "<color=yellow>" + parameters[i] + "</color>\n";
			}
			Debug.LogWarning(parameters[i]);
		}
	}
}
