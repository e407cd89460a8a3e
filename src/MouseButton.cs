public class MouseButton
{	
	public const int	LEFT_BUTTON = 0;
	/// <summary>
	/// Follows Unity's Input.GetMouseButton numbering: 1 is right and 2 is middle.
	/// </summary>
	public const int	MIDDLE_BUTTON = 2;
	public const int	RIGHT_BUTTON = 1;	
}
