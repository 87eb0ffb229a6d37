using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// a level's tiles from the /levels answer: the queue, pool 1 (changing cells), pool 2 (under stones),
// and the cells (indices into WindowGame.itemPositions) that are changing, blocked or stone
public class LevelData {
	private List<GameItemData> tiles;
	private List<GameItemData> pool1;
	private List<GameItemData> pool2;
	private ArrayList changes;
	private ArrayList blocked;
	private ArrayList stone;

	public LevelData(List<object> tiles, List<object> pool1, List<object> changes, List<object> blocked, List<object> pool2, List<object> stone, Action onLoadDone) {
		this.tiles = LoadTilesData(tiles, null);
		this.pool1 = LoadTilesData(pool1, null);
		this.pool2 = LoadTilesData(pool2, null);
		this.changes = Ints(changes);
		this.blocked = Ints(blocked);
		this.stone = Ints(stone);
		// the images are requested; tiles that get theirs later are told through SetImageCallback
		if (onLoadDone != null) onLoadDone();
	}

	static ArrayList Ints(List<object> list) {
		ArrayList res = new ArrayList();
		if (list != null) {
			foreach (object o in list) res.Add(Convert.ToInt32(o));
		}
		return res;
	}

	public List<GameItemData> LoadTilesData(List<object> tilesData, Action onLoadDone) {
		List<GameItemData> res = new List<GameItemData>();
		if (tilesData != null) {
			foreach (object o in tilesData) {
				try {
					res.Add(new GameItemData((Dictionary<string, object>)o));
				} catch {
					Logging.LogWarning("[LevelData] LoadTilesData dropped a tile");
				}
			}
		}
		if (onLoadDone != null) onLoadDone();
		return res;
	}

	public List<GameItemData> GetTiles() {
		return tiles;
	}

	public IList GetChanges() {
		return changes;
	}

	public IList GetBlocked() {
		return blocked;
	}

	public IList GetStone() {
		return stone;
	}

	List<GameItemData> Pool(int pool) {
		return pool == 1 ? pool1 : pool == 2 ? pool2 : null;
	}

	// draws (and removes) a random tile of pool 1 or 2; null when it is empty
	public GameItemData GetRandFromPool(int pool) {
		List<GameItemData> list = Pool(pool);
		if (list == null || list.Count == 0) return null;
		int i = UnityEngine.Random.Range(0, list.Count);
		GameItemData res = list[i];
		list.RemoveAt(i);
		return res;
	}

	public void ReturnToPool(GameItemData data, int pool) {
		List<GameItemData> list = Pool(pool);
		if (data != null && list != null) list.Add(data);
	}
}
