using System.Collections.Generic;

/// <summary>
/// Named debug values; each name keeps only the latest value set.
/// </summary>
public class Stats
{
	public static bool DEBUG = false;

	private static Dictionary<string, object> values = new Dictionary<string, object>();

	public static void setValue(string name, object value)
	{
		values[name] = value;
	}
}
