/*
 * Resolves image URLs to Unity sprites by looking in a static texture dictionary, then in image
 * files under the streaming assets Textures folder, then under the persistent data path, and
 * downloads over Http only when all three miss. Callers waiting on one URL share a queue, so only
 * the first starts a download. The download handler saves the bytes, reloads them through the same
 * lookup and hands a sprite to each queued callback.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System;
using System.Collections;
using System.Collections.Generic;

public class ImageCache : Singleton<ImageCache> {
	protected ImageCache() {}

	/// <summary>
	/// Once LockLocalCache sets this, lookups skip the streaming assets folder; nothing shown
	/// resets it.
	/// </summary>
	private static bool localCacheLocked = false;

	void Start() {
		try	{
			ClearCallbackCache();
		}
		catch {
			Logging.LogWarning("[ImageCache] Start dropped");
		}
	}

	#region callback cache
	/// Store callbacks
	private static Dictionary<string, Texture2D> _textureMemCache = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Maps each pending request URL to its list of waiting callbacks; the entry lives from the
	/// first request until dispatchResult removes it.
	/// </summary>
	private static Hashtable _callbackCache = new Hashtable();

	public void ClearCallbackCache()	{
		_callbackCache.Clear();
	}

	public void ClearCache() {
	}

	public static void LockLocalCache() {
		localCacheLocked = true;
	}
	#endregion

	/// <summary>
	/// With an empty fileName, the key is the URL's last path segment (a URL ending in /icon.png
	/// gives icon.png) and MD5 is the expected digest. Otherwise fileName is the key and travels
	/// with the request, and the downloaded file is stored without a digest check.
	/// </summary>
	public static void LoadSprite(string url, Action<Sprite> callback, string MD5, string fileName) {
		if (url == string.Empty)
			return;
		try {
			Logging.Log("[ImageCache] LoadSprite " + url);

			bool isMD5 = fileName == string.Empty;
			string key = isMD5 ? Path.GetFileName(url) : fileName;
			string _MD5 = isMD5 ? MD5 : fileName;
			if (_textureMemCache.ContainsKey(key))	{
				Texture2D spr = _textureMemCache[key];
				try {
					callback(CreateSprite(spr, key));
					return;
				}
				catch {
					Logging.LogWarning("[ImageCache] LoadSprite dropped callback\nkey: " + key);
				}
			}

			Sprite sprite = GetSpriteOnCash(key, MD5, isMD5 ? key : fileName);
			if (sprite != null)	{
				try {
					callback(sprite);
				}
				catch {
					Logging.LogWarning("[ImageCache] LoadSprite dropped callback\nkey: " + key);
				}
			}
			else if (!addCallbackToCache(url, callback))	{
				LoadSpriteFromNET(url, _MD5, isMD5);
			}
			
			Logging.Log("[ImageCache] LoadSprite done " + url);
		}
		catch {
			Logging.LogWarning("[ImageCache] LoadSprite dropped\nurl: " + url);
			LoadSprite(url, callback, MD5, fileName); // retry
		}
	}

	private static void LoadSpriteFromNET(string url, string MD5, bool isMD5) {
		Logging.Log(string.Format("[ImageCache] LoadSpriteFromNET\nurl: {0}", url));
		if (isMD5)	{
			Http.Instance.GET(url, onImageLoadComplete, MD5);
		}
		else {
			Http.Instance.GET(url, onImageLoadCompleteFileName, MD5);
		}
	}

	/// <summary>
	/// LoadImage resizes the texture to the decoded image, which is why callers pass 0, 0.
	/// </summary>
	public static Texture2D getTextureFromBytes(byte[] data, int textureWidth, int textureHeight)	{
		Texture2D nPics = new Texture2D(textureWidth, textureHeight, TextureFormat.ARGB32, false);
		nPics.LoadImage(data);
		return nPics;
	}
	
	private static Sprite GetSpriteOnCash(string _key, string MD5, string fileName) {
		string key = fileName == string.Empty ? _key : fileName;
		if (_textureMemCache.ContainsKey(key)) {
			Texture2D spr = _textureMemCache[key];
			try {
				return CreateSprite(spr, key);
			}
			catch {
				Logging.LogWarning("[ImageCache] GetSprite dropped\nkey: " + key);
			}
		}
		
		if (!localCacheLocked) {
			string filenam1 = Application.streamingAssetsPath + "/Textures/" + key;
			Sprite sprit1 = GetSpriteOnFileSystem(filenam1, key, MD5);
			if (sprit1 != null) {
				return sprit1;
			}
		}

		string filename = Application.persistentDataPath + "/" + key;
		return GetSpriteOnFileSystem(filename, key, MD5);
	}
	
	/// <summary>
	/// An empty MD5 accepts any file, while a mismatch, a missing file or any exception gives null.
	/// Loaded textures are added to the memory cache under key.
	/// </summary>
	private static Sprite GetSpriteOnFileSystem(string filename, string key, string MD5) {
		try {
			Logging.Log("[ImageCache] GetSprite check exist: " + filename);
			
			bool exist = false;
			try {
				exist = File.Exists(filename);
			}
			catch {
				exist = false;
			}

			Logging.Log("[ImageCache] GetSprite exist: " + filename + " = " + exist);
			if (exist) {
				string fileMD5 = GetMd5HashFromFile(filename);
				if (MD5 == string.Empty || MD5 == fileMD5) {
					byte[] bytes = File.ReadAllBytes(filename);
					if (bytes == null)	{
						return null;
					}
					Texture2D spr = getTextureFromBytes(bytes, 0, 0);
					_textureMemCache.Add(key, spr);
					return CreateSprite(spr, key);
				}
				Logging.LogWarning("[ImageCache] GetSprite bad MD5\nfilename: " + filename + "\nfileMD5: " + fileMD5 + "\nkey: " + key + "\nMD5: " + MD5); 
			}
		}
		catch {
			Logging.LogWarning("[ImageCache] GetSprite dropped\nfilename: " + filename + "\nkey: " + key);
		}

		return null;
	}

	/// <summary>
	/// Returns the digest as 32 lowercase hex characters, two per byte (0x0A becomes 0a); callers
	/// compare exactly, so expected digests must use this form.
	/// </summary>
	public static string GetMd5HashFromFile(string fileName) {
		FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read);
		MD5 md5 = new MD5CryptoServiceProvider();
		byte[] retVal = md5.ComputeHash(file);
		file.Close();
		
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < retVal.Length; i++) {
			sb.Append(retVal[i].ToString("x2"));
		}
		return sb.ToString();
	}

	public static Sprite CreateSprite(Texture2D texture, string name) {
		try {
			Rect rec = new Rect(0,0,texture.width, texture.height);
			Sprite sprite = Sprite.Create(texture, rec, new Vector2(0.5f,0.5f), 100);
			sprite.name = name;
			
			return sprite;
		}
		catch {
			return null;
		}
	}

	#region callbacks
	/// <summary>
	/// Returns false only for the first callback on a URL, which tells the caller to download.
	/// Returns true when the URL is already pending (callback appended) or when the callback is
	/// null.
	/// </summary>
	private static bool addCallbackToCache(string url, Action<Sprite> callback) {
		if (callback == null)	{
			return true;
		}

		if (_callbackCache.Contains(url)) {
			var list = (List<Action<Sprite>>)_callbackCache[url];
			list.Add(callback);
			return true;
		}

		List<Action<Sprite>> newList = new List<Action<Sprite>>();
		newList.Add(callback);
		_callbackCache.Add(url, newList);
		return false;
	}

	/// <summary>
	/// Each queued callback gets its own sprite built from the texture that the preceding lookup
	/// cached; the entry is then removed.
	/// </summary>
	private static void dispatchResult(string key, WWW result)	{
		if (!_callbackCache.Contains(result.url))	{
			return;
		}

		foreach (Action<Sprite> callback in (List<Action<Sprite>>)_callbackCache[result.url]) {
			if (callback != null) {
				try {
					callback(CreateSprite(_textureMemCache[key], key));
				}
				catch {
					Logging.LogWarning("[ImageCache] dispatchResult dropped callback\nkey: " + key);
				}
			}
			else {
				Logging.LogWarning("[ImageCache] dispatchResult callback is null\nkey: " + key);
			}
		}

		_callbackCache.Remove(result.url);
	}

	private static void onImageLoadCompleteFileName(string fileName, WWW result) {
		onImageLoadCompleteBase(fileName, result, false);
	}

	private static void onImageLoadComplete(string MD5, WWW result) {
		onImageLoadCompleteBase(MD5, result, true);
	}

	/// <summary>
	/// Overwrites the file at the persistent data path, then reloads through GetSpriteOnCash so the
	/// memory cache is filled before dispatch. If no sprite results, the same URL is requested
	/// again.
	/// </summary>
	private static void onImageLoadCompleteBase(string str, WWW result, bool isMD5) {
		string key = isMD5 ? Path.GetFileName(result.url) : str;
		string MD5 = isMD5 ? str : string.Empty;
		
		
		File.WriteAllBytes(Application.persistentDataPath + "/" + key, result.bytes);

		Sprite sprite = GetSpriteOnCash(key, MD5, isMD5 ? key : str);
		if (sprite != null)	{
			dispatchResult(key, result);
			return;
		}
		else {
			Logging.LogWarning("[ImageCache] onImageLoadComplete error load\nsprite: " + key + "\nMD5: " + MD5);
			LoadSpriteFromNET(result.url, MD5, isMD5);
		}
	}
	#endregion
}
