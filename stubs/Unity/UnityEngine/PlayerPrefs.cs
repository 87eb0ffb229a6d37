// Stand-in for Unity's engine (UnityEngine): PlayerPrefs, kept as JSON in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {
	public static class PlayerPrefs {
		internal sealed class Store {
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
		public static string GetString(string key, string defaultValue = "") => S.strings.TryGetValue(key, out var v) ? v : defaultValue;
		/// <summary>
		/// Writes the whole file on every call, whereas Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		public static void SetString(string key, string value) { S.strings[key] = value; Save(); }
		public static void Save() {
			var s = S;
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(s, options));
		}
	}
}
