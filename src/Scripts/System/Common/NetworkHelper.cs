/*
 * Routes game-data requests and sprite loads through a singleton, counting each request in
 * StatInformer before handing it to NetworkCache, and prefixing sprite names with the asset image
 * path before handing them to ImageCache; either method logs a warning on any exception.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class NetworkHelper : Singleton<NetworkHelper> {
	protected NetworkHelper() {
		bool useCoroutine = false; // start Init as Coroutine or synchronously
		if (useCoroutine) {
			StartCoroutine("Init");
		}
	}
	
	IEnumerator Init() {
		yield return new WaitForSeconds(0.1f);
	}

	public void SendRequest(string urlPostfix, Action<Dictionary<string,object>> callback, bool post = false, object body = null) {
		try {
			// The counter is bumped before the fetch, so a request that then throws is still
			// counted.
			Singleton<StatInformer>.Instance.RequestsSended++;

			NetworkCache.getGameData(SharedConfig.GameRequestsUrl() + urlPostfix, callback, post, body);
		}
		catch {
			Logging.LogWarning("[NetworkHelper] SendRequest dropped");
		}
	}

	public void LoadSprite(string icon, Action<Sprite> callback, string MD5 = "", bool fullPath = false, string fileName = "") {
		try {
			// Example: icon "a.png" with fullPath false becomes AssetImagePath() + "/a.png"; with
			// fullPath true, icon is used unchanged as the URL.
			string spriteUrl = fullPath ? icon : SharedConfig.AssetImagePath() + "/" + icon;
			ImageCache.LoadSprite(spriteUrl, callback, MD5, fileName);
		}
		catch {
			Logging.LogWarning("[NetworkHelper] LoadSprite dropped");
		}
	}
}
