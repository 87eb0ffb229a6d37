// Stand-in for Unity's engine (UnityEngine): Resources.Load (text files beside the program, prefabs the host registered) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine {
	public class TextAsset : Object {
		public string text { get; private set; }
		internal TextAsset(string name, byte[] data) {
			this.name = name;
			int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			text = Encoding.UTF8.GetString(data, bom, data.Length - bom);
		}
		public override string ToString() => text;
	}

	public static class Resources {
		static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();
		public static Object Load(string path, Type systemTypeInstance) {
			if (Engine.prefabs.TryGetValue(path, out var prefab)) {
				if (systemTypeInstance.IsAssignableFrom(typeof(GameObject))) return prefab;
				if (typeof(Component).IsAssignableFrom(systemTypeInstance)) return prefab.GetComponent(systemTypeInstance);
			}
			// Any other asset type, such as a sprite or texture, gives null here, whereas Unity
			// would load it from a Resources folder.
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			if (texts.TryGetValue(path, out var cached)) return cached;
			var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			var stem = Path.GetFileName(path);
			var file = Directory.Exists(dir) ? Directory.GetFiles(dir, stem + ".*").OrderBy(f => f.EndsWith(".txt") ? 0 : 1).FirstOrDefault() : null;
			return file == null ? null : texts[path] = new TextAsset(stem, File.ReadAllBytes(file));
		}
	}
}
