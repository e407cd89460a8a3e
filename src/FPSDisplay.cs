/// <summary>
/// Switch for the frame rate display; the scenes turn it off.
/// </summary>
public class FPSDisplay
{
	public static bool DEBUG = false;
}
