/*
 * Declares the event-listener delegate, an event-dispatcher interface keyed by string event types,
 * and a tween callback taking any object.
 */
using UnityEngine;
using UnityEngine.Events;

namespace branoren {
	public delegate void TweenCallback(object customObject);

	public interface IEventDispatcher{
		void addEventListener(string type, Function listener);
		bool dispatchEvent(CustomEvent customEvent);
		bool hasEventListener(string type);
		void removeEventListener(string type, Function listener);
		bool willTrigger(string type);
	}

	public delegate void Function(CustomEvent customEvent);
}
