/// <summary>
/// Easing curves for a 0 to 1 blend.
/// </summary>
public class LerpEase
{
	/// <summary>
	/// Slow at both ends and fastest in the middle: 0 gives 0, 0.5 gives 0.5 and 1 gives 1.
	/// </summary>
	public static float easeInOut(float t)
	{
		return t * t * (3f - 2f * t);
	}
}
