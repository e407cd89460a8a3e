using UnityEngine;

[AddComponentMenu("Scripts/Raw/ObjectBase")]
public class ObjectBase : branoren.MonoBehaviourProxy
{
	/// <summary>
	/// State codes start at 100. Every object starts in the default state.
	/// </summary>
	public const int STATE_DEFAULT = 100;
	public const int STATE_CULLED = 101;
	public const int STATE_ACTIVATED = 102;

	/// <summary>
	/// State codes by name; an object on its way back to the pool is culled.
	/// </summary>
	public class State
	{
		public const int REMOVE = STATE_CULLED;
	}

	int _state = STATE_DEFAULT;
	public virtual int state
	{
		get { return _state; }
		set { _state = value; }
	}
}
