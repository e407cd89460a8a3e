/*
 * Keeps, per event type, an ordered list of callbacks and calls them in the order added when an
 * event of that type is dispatched. It sets the event's target to the owner given to the
 * constructor, or to the dispatcher itself.
 */
using System.Collections.Generic;

namespace branoren
{
	class ListenerListDecorator
	{		
		List<Function> listenerList = new List<Function>();		

		public ListenerListDecorator() { }
		
		public void add(Function listener)
		{
			listenerList.Add(listener);
		}

		public bool contains(Function listener)
		{
			return listenerList.Contains(listener);
		}

		public void dispatchEvent(CustomEvent customEvent)
		{
			// Walks a copy, so a listener that removes itself doesn't cause the next one to be skipped.
			Function[] listeners = listenerList.ToArray();
			for (int i = 0; i < listeners.Length; i++)
			{
				// Checked before each call, so an event already stopped reaches no listener.
				if (customEvent.isDefaultPrevented) return;			
				listeners[i](customEvent);
			}
		}	
		
		public bool hasEventListener()
		{
			return listenerList.Count > 0;
		}
		
		public void remove(Function listener)
		{
			listenerList.Remove(listener);
		}
	}

	public class EventDispatcher : IEventDispatcher
	{					
		Dictionary<string, ListenerListDecorator> eventDispatcherTable = new Dictionary<string, ListenerListDecorator>();		
		
		IEventDispatcher _target;

		// constructor
		public EventDispatcher(IEventDispatcher target = null)
		{
			if (target != null) _target = target;
			else _target = this;
		}
		
		// eventlistener
		public void addEventListener(string type, Function listener)
		{
			// The same listener can be added twice and is then called twice.
			if (!eventDispatcherTable.ContainsKey(type))
				eventDispatcherTable[type] = new ListenerListDecorator();
			
			ListenerListDecorator listenerList = eventDispatcherTable[type];
			
			listenerList.add(listener);
		}

		public bool dispatchEvent(CustomEvent  customEvent)	
		{			
			// Returns true only if the type has listeners; since empty lists are removed, an entry
			// always has at least one.
			if (eventDispatcherTable.ContainsKey(customEvent.type))
			{
				customEvent.target = _target;
				ListenerListDecorator eventListenerList = eventDispatcherTable[customEvent.type];
				eventListenerList.dispatchEvent(customEvent);
				return true;
			}
			
			return false;
		}
		
		public bool hasEventListener(string type) 
		{
			return eventDispatcherTable.ContainsKey(type);
		}

		public void removeEventListener(string type, Function listener)
		{
			if (eventDispatcherTable.ContainsKey(type))
			{
				ListenerListDecorator listenerList = eventDispatcherTable[type];
				// Removes one occurrence; when none are left the type's entry goes, so
				// hasEventListener and willTrigger turn false.
				if (listenerList.contains(listener)) listenerList.remove(listener);
				if (listenerList.hasEventListener() == false)
				{
					eventDispatcherTable.Remove(type);
				}
			}
		}
		
		/// <summary>
		/// Same check as hasEventListener.
		/// </summary>
		public bool willTrigger(string type)
		{
    		return eventDispatcherTable.ContainsKey(type);		
		}
	}
}
