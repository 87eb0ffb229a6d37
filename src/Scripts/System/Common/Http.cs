/*
 * Starts a WWW request as a coroutine on the singleton. When the request ends, it hands the
 * caller's id and the finished WWW to the callback; exceptions from starting or from the callback
 * are logged, not rethrown.
 */
using UnityEngine;
using System;
using System.Collections;

public class Http : Singleton<Http> {
	protected Http() {
	}
	
	public void GET(string url, Action<string, WWW> callback, string id) {
		try {
			StartCoroutine(Request(new WWW(url), callback, id));
		}
		catch {
			Logging.LogWarning("[Http] GET dropped\nurl: " + url);
		}
	}
	
	public void POST(string url, Action<string, WWW> callback, string id, byte[] body) {
		try {
			StartCoroutine(Request(new WWW(url, body), callback, id));
		}
		catch {
			Logging.LogWarning("[Http] POST dropped\nurl: " + url);
		}
	}
	
	private IEnumerator Request(WWW www, Action<string, WWW> callback, string id) {
		// The callback gets the WWW whether or not the request failed, so it has to inspect it
		// itself.
		yield return www;
		
		if (callback != null) {
			try {
				callback(id, www);
			}
			catch {
				Logging.LogWarning("[Http] callback dropped\nurl: " + www.url);
			}
		}
	}
}
