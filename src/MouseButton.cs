public class MouseButton
{	
	public const int	LEFT_BUTTON = 0;
	/// <summary>
	/// Follows Unity's Input.GetMouseButton numbering: 1 is middle and 2 is right.
	/// </summary>
	public const int	MIDDLE_BUTTON = 1;
	public const int	RIGHT_BUTTON = 2;	
}
