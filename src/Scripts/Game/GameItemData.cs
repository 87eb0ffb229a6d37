/*
 * Holds one tile parsed from a JSON dictionary and asks NetworkHelper for its image as the object
 * is built. When the sprite arrives it is stored, and every callback queued through
 * SetImageCallback runs once and is then dropped.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// one tile of the /levels answer:
// {"id":64,"name":"Fox","attributes":["red","animal"],"weights":[2,1],"image":"fox.png","md5":"..."}
public class GameItemData {
	private Dictionary<string, object> initialData;
	private int id;
	private string name;
	private List<string> attributes = new List<string>();
	private List<int> weights = new List<int>();
	private Sprite itemSprite;
	private Action<Sprite> imageCallback;

	public GameItemData(Dictionary<string, object> data) {
		initialData = data;
		id = (int)data.GetValueL("id");
		name = data.GetValueS("name");
		object list;
		if (data.TryGetValue("attributes", out list)) {
			// A missing "attributes" or "weights" key leaves that list empty.
			foreach (object o in (List<object>)list) attributes.Add(Convert.ToString(o));
		}
		if (data.TryGetValue("weights", out list)) {
			foreach (object o in (List<object>)list) weights.Add(Convert.ToInt32(o));
		}
		Singleton<NetworkHelper>.Instance.LoadSprite(data.GetValueS("image"), OnSpriteLoaded, data.GetValueS("md5"));
	}

	public int ID { get { return id; } }
	public string Name { get { return name; } }
	public List<string> Attributes { get { return attributes; } }
	public List<int> Weights { get { return weights; } }
	public Sprite ItemSprite { get { return itemSprite; } }

	/// <summary>
	/// With weights [2,1] this returns 3, and with no weights it returns 0.
	/// </summary>
	public int AllWeights() {
		int sum = 0;
		foreach (int w in weights) sum += w;
		return sum;
	}

	// called once, when the sprite comes in (callers read ItemSprite first)
	public void SetImageCallback(Action<Sprite> callback) {
		// Once the sprite is set, the callback is ignored rather than queued.
		if (itemSprite == null) imageCallback += callback;
	}

	void OnSpriteLoaded(Sprite sprite) {
		itemSprite = sprite;
		// The queue is taken and cleared before the callbacks run. If one callback throws, the
		// remaining callbacks in the chain do not run, and the catch only logs the failure.
		Action<Sprite> callbacks = imageCallback;
		imageCallback = null;
		try {
			if (callbacks != null) callbacks(sprite);
		} catch {
			Logging.LogWarning("[GameItemData] image callback dropped");
		}
	}

	// a copy of the tile's JSON (callers add keys to it)
	public Dictionary<string, object> GetInitialData() {
		// The copy is shallow: callers can add keys without touching the stored data, but nested
		// lists are shared.
		return new Dictionary<string, object>(initialData);
	}
}
