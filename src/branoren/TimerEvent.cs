/*
 * An event with type names for a timer tick and its completion.
 */
namespace branoren
{
	public class TimerEvent : CustomEvent
	{
		public const string TIMER			= "timer";
		public const string TIMER_COMPLETE	= "timerComplete";	
		public TimerEvent(string type) : base(type) {}		
	}
}
