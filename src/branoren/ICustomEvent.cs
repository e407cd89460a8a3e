namespace branoren
{
	/// <summary>
	/// What every dispatched event offers its listeners.
	/// </summary>
	public interface ICustomEvent
	{
		bool isDefaultPrevented { get; }
		IEventDispatcher target { get; set; }
		string type { get; }
		void stopPropagation();
	}
}
