// Stand-in for Stan's Assets Android Native core: SA_Singleton and its string-keyed EventDispatcher.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Events here carry no data: handlers take no arguments and dispatch sends only the name, where
/// the plugin also passes data with an event.
/// </summary>
public delegate void EventHandlerFunction();

public class EventDispatcher : MonoBehaviour {
	readonly Dictionary<string, List<EventHandlerFunction>> listeners = new Dictionary<string, List<EventHandlerFunction>>();

	public void addEventListener(string eventName, EventHandlerFunction handler) {
		if (!listeners.ContainsKey(eventName)) listeners[eventName] = new List<EventHandlerFunction>();
		listeners[eventName].Add(handler);
	}

	public void removeEventListener(string eventName, EventHandlerFunction handler) {
		if (listeners.ContainsKey(eventName)) listeners[eventName].Remove(handler);
	}

	public void dispatch(string eventName) {
		if (listeners.ContainsKey(eventName)) foreach (EventHandlerFunction h in listeners[eventName].ToArray()) h();
	}
}

public abstract class SA_Singleton<T> : EventDispatcher where T : MonoBehaviour {
	static T _instance;

	public static T instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject(typeof(T).Name);
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<T>();
			}
			return _instance;
		}
	}

	public static bool IsDestroyed { get { return _instance == null; } }
}
