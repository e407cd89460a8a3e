/*
 * Drives the game from standard input. After reading the arguments, it loads level 0 and runs one
 * frame. Each non-empty line then goes through apply, which turns a command word into an Engine
 * input call or hands it to click to invoke a method by reflection. A failing command prints its
 * error and the loop goes on. After every line, printScreen shows the active texts and input
 * fields by their hierarchy paths, then any URLs opened since the last print.
 */
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does the engine's part: loads level 0, then reads a line at a time from standard input, applies
/// it as the engine would and prints what the screen shows. The game's log goes to standard error.
/// </summary>
public static class Program
{
	/// <summary>
	/// Count of Engine.openedUrls entries already printed. It only grows, so each URL is printed
	/// once.
	/// </summary>
	static int urlsShown;

	public static int Main(string[] args)
	{
		string prefs = "player.prefs";
		// Options come in pairs. An unknown word, or a flag with no value after it, prints the
		// usage and exits with 2.
		for (int i = 0; i < args.Length; i += 2)
		{
			if (args[i] == "--platform" && i + 1 < args.Length) Engine.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), args[i + 1]);
			else if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[i + 1];
			else
			{
				System.Console.Error.WriteLine("usage: dotnet run --project example [--platform NAME] [--prefs FILE]");
				return 2;
			}
		}
		Engine.UsePrefs(prefs);
		Levels.register();
		Engine.LoadLevel(0);
		// One frame, so Start and the first Update have run before the first screen print.
		Engine.Run(1);
		printScreen();

		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			if (line.Trim().Length == 0) continue;
			try
			{
				apply(line.Trim());
			}
			catch (Exception e)
			{
				// click's reflective call wraps the game's exception, so the inner exception
				// carries the real message.
				System.Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
			printScreen();
			if (Engine.quitCalled)
			{
				System.Console.WriteLine("quit");
				break;
			}
		}
		// Quitting, or the end of the input, shuts the level down as the engine does on quitting.
		Engine.Unload();
		return 0;
	}

	static void apply(string line)
	{
		string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "frames": Engine.Run(int.Parse(words[1])); break;
			case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
			case "axis": Engine.SetAxis(words[1], number(words[2])); break;
			case "mouse": Engine.PressMouse(MouseButton.LEFT_BUTTON); break;
			// Takes everything after the word type with inner spaces kept: "type high score" sets
			// the text to "high score".
			case "type": ((InputField)Engine.Find(typeof(InputField))).text = line.Substring(4).Trim(); break;
			case "touch": Engine.Touch((TouchPhase)Enum.Parse(typeof(TouchPhase), words[1]), number(words[2]), number(words[3])); break;
			case "tilt": Engine.Tilt(new Vector3(number(words[1]), number(words[2]), number(words[3]))); break;
			case "background": Engine.Pause(true); break;
			case "foreground": Engine.Pause(false); break;
			default: click(words); break;
		}
	}

	/// <summary>
	/// Calls a public method of the live component of that type, as a UI button's click does.
	/// </summary>
	static void click(string[] words)
	{
		string[] names = words[0].Split('.');
		if (names.Length != 2) throw new ArgumentException("unknown command " + words[0]);
		Type type = null;
		foreach (Type t in typeof(MainMenu).Assembly.GetTypes())
		{
			// Only the assembly holding MainMenu is searched, and the last type with that simple
			// name wins.
			if (t.Name == names[0]) type = t;
		}
		Component component = type == null ? null : Engine.Find(type);
		if (component == null) throw new ArgumentException("no " + names[0] + " on screen");
		foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
		{
			ParameterInfo[] parameters = method.GetParameters();
			// The method is picked by name and argument count. Each word is converted to its
			// parameter's type, so "Type.method 3" passes 3 to an int parameter.
			if (method.Name != names[1] || parameters.Length != words.Length - 1) continue;
			object[] values = new object[parameters.Length];
			for (int i = 0; i < values.Length; i++)
			{
				values[i] = Convert.ChangeType(words[i + 1], parameters[i].ParameterType, CultureInfo.InvariantCulture);
			}
			method.Invoke(component, values);
			return;
		}
		throw new ArgumentException("no method " + words[0] + " taking " + (words.Length - 1) + " arguments");
	}

	static float number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	static void printScreen()
	{
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy) continue;
			Text text = go.GetComponent<Text>();
			// Newlines are escaped so each label stays on one output line, for example App\nStore.
			if (text != null && text.enabled && text.text.Length > 0) System.Console.WriteLine(path(go.transform) + ": " + text.text.Replace("\n", "\\n"));
			InputField input = go.GetComponent<InputField>();
			if (input != null && input.enabled) System.Console.WriteLine(path(go.transform) + " [input]: " + input.text);
		}
		for (; urlsShown < Engine.openedUrls.Count; urlsShown++) System.Console.WriteLine("url: " + Engine.openedUrls[urlsShown]);
		System.Console.WriteLine();
	}

	static string path(Transform transform)
	{
		// Joins names from the root down, giving paths such as
		// Canvas/MainMenuPanel/AppStoreButton/Text.
		return transform.parent == null ? transform.name : path(transform.parent) + "/" + transform.name;
	}
}
