using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static event hub mapping event names to multicast handlers; it is shared by the whole app.
/// </summary>
public class NotificationManager {
	
	private static Dictionary<string, Action<Notification>> _handlers = new Dictionary<string, Action<Notification>>();
	
	/// <summary>
	/// Drops every listener, including ones registered by objects still alive.
	/// </summary>
	public static void reset() {
		_handlers = new Dictionary<string, Action<Notification>>();
	}

	//Listen to event
	public static void addListener(string eventName, Action<Notification> aHandler) {
		// Adding the same handler twice makes it run twice per dispatch.
		if (_handlers.ContainsKey(eventName)) {
			_handlers[eventName] += aHandler;
		} else {
			_handlers.Add(eventName, aHandler);
		}
	}

	public static void dispatch(Notification eventArgs) {
		
		Action<Notification> handler;
		
		// Events with no registered name, or whose listeners were all removed, are silently
		// ignored; a null eventArgs throws here.
		if (_handlers.TryGetValue(eventArgs.id, out handler) && handler != null) {
			handler.Invoke(eventArgs);
		}
	}

	//Remove event
	public static void removeListener(string eventName, Action<Notification> aHandler) {
		if (_handlers.ContainsKey(eventName)) {
			// Removing the last handler leaves the key mapped to null, which dispatch skips.
			_handlers[eventName] -= aHandler;
		}
	}

	public static void removeListeners(string eventName) {
		if (_handlers.ContainsKey(eventName)) {
			_handlers.Remove(eventName);
		}
	}
}
