/*
 * Carries an event's type and sender. stopPropagation sets a flag that makes listener lists stop
 * before the next listener, and the dispatcher fills in target when it dispatches.
 */
namespace branoren
{
	public class CustomEvent : ICustomEvent
	{
		public const string ACTIVATE		= "activate";
		public const string ADDED			= "added";
		public const string CHANGE			= "change";		
		public const string COMPLETE		= "complete";
		public const string INIT			= "init";
		public const string PAUSED			= "paused";
		public const string REMOVED			= "removed";
		public CustomEvent(string type) {
			_type = type;
		}
		
		IEventDispatcher _target;
		string _type;
		bool _isDefaultPrevented;
		
		public bool isDefaultPrevented {
			get { return _isDefaultPrevented; }
		}
		
		public IEventDispatcher target {
			get { return _target; }
			set { _target = value; }
		}

		public string type {
			get { return _type; }
		}		
				
		/// <summary>
		/// Also marks the event as default-prevented, since both share one flag.
		/// </summary>
		public void stopPropagation()
		{
			_isDefaultPrevented = true;	
		}
	}
}
