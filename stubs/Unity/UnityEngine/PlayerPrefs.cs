// Stand-in for Unity's engine (UnityEngine): PlayerPrefs, kept as JSON in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		internal sealed class Store {
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		static string loadedFrom;
		static Store store;
		static string FilePath => Path.Combine(EngineHost.DataPath, "PlayerPrefs.json");
		static Store S {
			get {
				if (loadedFrom == FilePath) return store;
				loadedFrom = FilePath;
				store = new Store();
				try { if (File.Exists(FilePath)) store = JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) ?? new Store(); }
				catch (JsonException e) { Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message); }
				return store;
			}
		}
		static void Put<T>(Dictionary<string, T> into, string key, T value) {
			S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key);
			into[key] = value;
			Save();
		}
		public static int GetInt(string key, int defaultValue = 0) => S.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => S.floats.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) => Put(S.ints, key, value);
		public static void SetFloat(string key, float value) => Put(S.floats, key, value);
		public static void SetString(string key, string value) => Put(S.strings, key, value);
		public static bool HasKey(string key) => S.ints.ContainsKey(key) || S.floats.ContainsKey(key) || S.strings.ContainsKey(key);
		public static void DeleteKey(string key) { S.ints.Remove(key); S.floats.Remove(key); S.strings.Remove(key); Save(); }
		public static void DeleteAll() { store = new Store(); loadedFrom = FilePath; Save(); }
		public static void Save() {
			var s = S;
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s, options));
		}
	}
}
