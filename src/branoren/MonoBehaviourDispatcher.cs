/*
 * Gives a component the dispatcher interface by forwarding every call to an EventDispatcher
 * created on first use with the component as owner. Listeners therefore see the component as the
 * event's target.
 */
using UnityEngine;

namespace branoren
{	
	public class MonoBehaviourDispatcher : MonoBehaviour, IEventDispatcher
	{
		IEventDispatcher _eventDispatcher;
			
		IEventDispatcher eventDispatcher {
			get { 
				// Created lazily, so no constructor or Awake is needed.
				if (_eventDispatcher == null) _eventDispatcher = new EventDispatcher(this);	
				return _eventDispatcher;
			}
		}
		
		public void addEventListener(string type, Function listener)
		{
			eventDispatcher.addEventListener(type, listener);
		}
		
		public bool dispatchEvent(CustomEvent customEvent)
		{
			return eventDispatcher.dispatchEvent(customEvent);
		}
		
		public bool hasEventListener(string type)
		{
			return eventDispatcher.hasEventListener(type);
		}
		
		public void removeEventListener(string type, Function listener)
		{
			eventDispatcher.removeEventListener(type, listener);
		}
		
		public bool willTrigger(string type)
		{
			return eventDispatcher.willTrigger(type);
		}
	}
}
