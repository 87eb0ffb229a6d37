/*
 * Sends JSON game-data requests over Http and routes each response, parsed into a dictionary, to
 * the callback registered for it. Each request gets a fresh GUID, stored in a shared static table
 * with its callback and passed as request state. The completion handler uses that GUID to find the
 * callbacks, invokes them and removes the entry.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NetworkCache : Singleton<NetworkCache> {
	protected NetworkCache() {}

	#region Game callback cache
	/// Store callbacks
	private static Hashtable _gameCallbackCache = new Hashtable();
	#endregion

	void Start() {
		try	{
			ClearCallbackCache();
		}
		catch {
			Logging.LogWarning("[NetworkCache] Start dropped");
		}
	}

	#region callback cache
	public void ClearCallbackCache()	{
		_gameCallbackCache.Clear();
	}
	#endregion

	#region game data
	/// <summary>
	/// A new GUID per call means requests are never merged. post selects POST with the serialized
	/// body as UTF-8 bytes; otherwise GET is used and the body is only logged.
	/// </summary>
	public static void getGameData(string url, Action<Dictionary<string,object>> callback, bool post, object _body) {
		string id = Guid.NewGuid().ToString();

		string body = MiniJSON.Json.Serialize(_body);
		// A body equal to this fixed string only logs a warning; the request is still sent.
		if (body == "{\"S\":null,\"y\":null,\"s\":null,\"t\":null,\"e\":null,\"m\":null,\".\":null,\"C\":null,\"o\":null,\"l\":null,\"l\":null,\"e\":null,\"c\":null,\"t\":null,\"i\":null,\"o\":null,\"n\":null,\"s\":null,\".\":null,\"G\":null,\"e\":null,\"n\":null,\"e\":null,\"r\":null,\"i\":null,\"c\":null,\".\":null,\"D\":null,\"i\":null,\"c\":null,\"t\":null,\"i\":null,\"o\":null,\"n\":null,\"a\":null,\"r\":null,\"y\":null,\"`\":null,\"2\":null,\"[\":null,\"S\":null,\"y\":null,\"s\":null,\"t\":null,\"e\":null,\"m\":null,\".\":null,\"S\":null,\"t\":null,\"r\":null,\"i\":null,\"n\":null,\"g\":null,\",\":null,\"S\":null,\"y\":null,\"s\":null,\"t\":null,\"e\":null,\"m\":null,\".\":null,\"O\":null,\"b\":null,\"j\":null,\"e\":null,\"c\":null,\"t\":null,\"]\":null}")
		{
			Logging.LogWarning("[NetworkCache] bad request body:\n" + body);
		}
		
		Logging.Log(string.Format("[NetworkCache] send {3} request\nurl: {0}\nid: {1}\nbody: {2}", url, id, body, post ? "post" : "get"));

		if (!addGameCallbackToCache(id, callback)) {
			if (post) {
				Http.Instance.POST(url, onGameDataLoadComplete, id, System.Text.Encoding.UTF8.GetBytes(body));
			}
			else {
				Http.Instance.GET(url, onGameDataLoadComplete, id);
			}
		}
	}

	/// <summary>
	/// Returns false for a null callback as well as for a new id, so the request is sent either
	/// way. With a null callback nothing is registered and the response is dropped.
	/// </summary>
	private static bool addGameCallbackToCache(string id, Action<Dictionary<string,object>> callback) {
		if (callback == null) {
			return false;
		}
		if (_gameCallbackCache.Contains(id)) {
			var list = (List<Action<Dictionary<string,object>>>)_gameCallbackCache[id];
			list.Add(callback);
			return true;
		}

		var newlist = new List<Action<Dictionary<string, object>>>();
		newlist.Add(callback);
		_gameCallbackCache.Add(id, newlist);
		return false;
	}

	/// <summary>
	/// Returns without dispatching when the result or its headers are null or the request is
	/// unfinished, which leaves the callback registered. A response with an error is dispatched as
	/// an empty string.
	/// </summary>
	private static void onGameDataLoadComplete(string id, WWW result) {
		if (result == null || result.responseHeaders == null) {
			return;
		}
		if (!result.isDone) {
			return;
		}
		string str = string.Empty;
		try	{
			if ((result.error == null) || (result.error == string.Empty)) {
				str = result.text;
			}
		}
		catch {
		}

		Logging.Log("[NetworkCache] response data: " + str);
		dispatchGameData(id, str);
	}

	/// <summary>
	/// All callbacks for the id get the same dictionary, which is null unless the text parses as a
	/// JSON object. A throwing callback is logged and the others still run.
	/// </summary>
	private static void dispatchGameData(string id, string data) {
		try	{
			if (!_gameCallbackCache.Contains(id)) {
				return;
			}
			
			var list = (List<Action<Dictionary<string,object>>>)_gameCallbackCache[id];
			if (list != null) {
				Dictionary<string, object> dict = null;
				try {
					dict = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
				} catch { }
				foreach (var callback in list) {
					if (callback != null) {
						try {
							callback(dict);
						}
						catch {
							Logging.LogWarning("[NetworkCache] dispatchGameData dropped callback");
						}
					}
				}
			}

			_gameCallbackCache.Remove(id);
		}
		catch {
			Logging.LogWarning("[NetworkCache] dispatchGameData dropped id: " + id);
		}
	}
	#endregion
}
