// Stand-in for Unity's player on the phone: starts the game (and its server stand-in if none runs), runs frames at 30 per
// game second, and takes commands on standard input, one a line: wait S, tap PATH, signal PATH METHOD, swipe PATH DX DY,
// show, pause, resume, quit. Each is answered with its output, then "ok" or "error: ...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using GameServerStub;
using UnityEngine;

static class Program {
	const float Dt = 1f / 30;

	static void Main() {
		string url = Environment.GetEnvironmentVariable("WIC_SERVER");
		if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:8765";
		if (!Listening(new Uri(url))) new GameServer(url, Path.Combine(AppContext.BaseDirectory, "data")).Start();
		string data = Environment.GetEnvironmentVariable("WIC_DATA");
		EngineHost.DataPath = string.IsNullOrEmpty(data) ? Path.Combine(Directory.GetCurrentDirectory(), "wic-data") : data;
		Directory.CreateDirectory(EngineHost.DataPath);
		EngineHost.Verbose = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("WIC_VERBOSE"));
		Scenes.Register();
		Scenes.BuildPreloader();
		for (string line; (line = Console.In.ReadLine()) != null;) {
			line = line.Trim();
			if (line == "") continue;
			string error = null;
			try { error = Run(line); } catch (Exception e) { error = e.GetType().Name + ": " + e.Message; }
			Console.WriteLine(error == null ? "ok" : "error: " + error);
			if (line == "quit") return;
		}
		EngineHost.SendToAll("OnApplicationQuit", null); // end of input = quit
	}

	static bool Listening(Uri u) {
		try {
			using var c = new TcpClient();
			return c.ConnectAsync(u.Host, u.Port).Wait(1000) && c.Connected;
		} catch { return false; }
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineHost.Frame(Dt); }

	// runs one command; null = ok, else the error
	static string Run(string line) {
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string Rest(int from, int drop) => string.Join(" ", w.Skip(from).Take(w.Length - from - drop));
		float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);
		switch (w[0]) {
			case "wait" when w.Length == 2:
				Frames((int)Math.Round(Num(w[1]) * 30));
				return null;
			case "tap" when w.Length >= 2: {
				var go = Find(Rest(1, 0));
				if (go == null) return "no active object " + Rest(1, 0);
				if (Cover(go) is GameObject mask) { EngineHost.Tap(mask); Frames(1); return Rest(1, 0) + " is behind " + PathOf(mask) + ", which takes the tap"; }
				if (!EngineHost.Tap(go)) return Rest(1, 0) + " takes no taps (inactive, or no enabled BoxCollider2D)";
				Frames(1);
				return null;
			}
			case "swipe" when w.Length >= 4: {
				var go = Find(Rest(1, 2));
				if (go == null) return "no active object " + Rest(1, 2);
				if (Cover(go) is GameObject mask) { EngineHost.Swipe(mask, new Vector2(Num(w[^2]), Num(w[^1]))); Frames(1); return Rest(1, 2) + " is behind " + PathOf(mask) + ", which takes the drag"; }
				if (!EngineHost.Swipe(go, new Vector2(Num(w[^2]), Num(w[^1])))) return Rest(1, 2) + " takes no drags (inactive, or no enabled BoxCollider2D)";
				Frames(1);
				return null;
			}
			case "signal" when w.Length >= 3: {
				var go = Find(Rest(1, 1));
				if (go == null) return "no active object " + Rest(1, 1);
				if (!go.GetComponents<MonoBehaviour>().Any(c => Has(c.GetType(), w[^1]))) return "no method " + w[^1] + " on " + Rest(1, 1);
				go.SendMessage(w[^1]);
				Frames(1);
				return null;
			}
			case "show" when w.Length == 1:
				Show();
				return null;
			case "pause" when w.Length == 1:
				EngineHost.SendToAll("OnApplicationPause", true);
				return null;
			case "resume" when w.Length == 1:
				EngineHost.SendToAll("OnApplicationPause", false);
				return null;
			case "quit" when w.Length == 1:
				EngineHost.SendToAll("OnApplicationQuit", null);
				return null;
		}
		return "unknown command (wait S, tap PATH, signal PATH METHOD, swipe PATH DX DY, show, pause, resume, quit)";
	}

	// a shown mask covers the screen: a tap-taking object out of the scene (shown by its clip's "visible", as in show) in front of go (smaller z) gets go's taps;
	// a chained tile (GameItem.Blocked) is covered by its first closed chain, which takes the tap and does nothing with it
	static GameObject Cover(GameObject go) {
		if (go.GetComponent<GameItem>() is GameItem t && t.Blocked) return new[] { t.chainLeft, t.chainRight, t.chainTop, t.chainBottom }.First(c => !c.GetBool("opened")).gameObject;
		var so = SceneObjects.Last();
		IEnumerable<GameObject> Shown(GameObject g) => !g.activeInHierarchy || g.GetComponent<Animator>() is Animator a && !a.GetBool("visible") ? Enumerable.Empty<GameObject>() : Kids(g).SelectMany(Shown).Prepend(g);
		return EngineHost.Roots().Where(r => !so || r != so.transform.root.gameObject).SelectMany(Shown)
			.Where(m => m.GetComponent<BoxCollider2D>() is BoxCollider2D b && b.enabled && m.transform.position.z < go.transform.position.z).OrderBy(m => m.transform.position.z).FirstOrDefault();
	}

	static bool Has(Type t, string method) {
		for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			if (t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Any(m => m.Name == method)) return true;
		return false;
	}

	// ---- paths: "name" = the first active object of that name, breadth-first; "a/b/c" = down the hierarchy from a; "name[k]" = the k-th of that name
	static IEnumerable<GameObject> Kids(GameObject go) {
		for (int i = 0; i < go.transform.childCount; i++) yield return go.transform.GetChild(i).gameObject;
	}
	static bool Named(GameObject go, string name) => go.name == name || go.name == name + "(Clone)";

	static GameObject Find(string path) {
		string[] parts = path.Split('/');
		GameObject cur = null;
		for (int i = 0; i < parts.Length; i++) {
			var m = Regex.Match(parts[i], @"^(.*)\[(\d+)\]$");
			string name = m.Success ? m.Groups[1].Value : parts[i];
			var all = (i > 0 ? Kids(cur) : Live()).Where(g => Named(g, name)).ToList();
			cur = m.Success ? all.ElementAtOrDefault(int.Parse(m.Groups[2].Value)) : all.FirstOrDefault(g => g.activeInHierarchy);
			if (cur == null) return null;
		}
		return cur.activeInHierarchy ? cur : null;
	}
	static IEnumerable<GameObject> Live() {
		var queue = new Queue<GameObject>(EngineHost.Roots().Where(g => g.activeInHierarchy));
		while (queue.Count > 0) {
			var g = queue.Dequeue();
			yield return g;
			foreach (var k in Kids(g).Where(k => k.activeInHierarchy)) queue.Enqueue(k);
		}
	}

	static string PathOf(GameObject go) {
		var p = go.transform.parent;
		var same = (p == null ? EngineHost.Roots() : Kids(p.gameObject)).Where(g => g.name == go.name).ToList();
		string seg = same.Count > 1 ? go.name + "[" + same.IndexOf(go) + "]" : go.name;
		return p == null ? seg : PathOf(p.gameObject) + "/" + seg;
	}

	// ---- show: the current pseudo-scene, the open windows (top last), and what is on them; then other live objects
	static void Show() {
		var so = SceneObjects.Last();
		var scenes = so ? so.scenes.Where(s => s && s.contents && s.contents.activeSelf).ToList() : new List<WindowBase>();
		var stack = (List<WindowBase>)typeof(WindowBase).GetField("stackWindows", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Console.WriteLine("scene: " + (scenes.Count > 0 ? string.Join(", ", scenes.Select(s => s.name)) : "(none)"));
		Console.WriteLine("windows: " + (stack.Count > 0 ? string.Join(", ", stack.Select(s => s.name)) : "(none)"));
		foreach (var w in scenes.Concat(stack)) {
			Console.WriteLine(w.name + ":");
			foreach (var l in Lines(w.gameObject, false)) Console.WriteLine("  " + l);
		}
		// objects out of the scene (tutorial cat, arrow and mask, the shadow mask) are shown and hidden by their clip's "visible"
		var others = EngineHost.Roots().Where(r => !so || r != so.transform.root.gameObject).SelectMany(r => Lines(r, true)).Concat(EngineHost.Labels().Select(l => "gui \"" + l + "\"")).ToList();
		if (others.Count > 0) Console.WriteLine("other:");
		foreach (var l in others) Console.WriteLine("  " + l);
	}

	static IEnumerable<string> Lines(GameObject go, bool byClip) {
		if (!go.activeInHierarchy || byClip && go.GetComponent<Animator>() is Animator a && !a.GetBool("visible")) yield break;
		var tm = go.GetComponent<TextMesh>();
		string text = tm == null ? "" : (tm.text ?? "").Trim().Replace("\r", "").Replace("\n", "\\n");
		if (text != "") yield return "text " + PathOf(go) + " \"" + text + "\"";
		var sr = go.GetComponent<SpriteRenderer>();
		if (sr != null && sr.sprite && !string.IsNullOrEmpty(sr.sprite.name)) yield return "sprite " + PathOf(go) + " " + sr.sprite.name;
		// a plain clip (no script of its own) that its owner shows by "visible", e.g. a won star
		if (go.GetComponent<Animator>() is Animator clip && clip.GetBool("visible") && go.GetComponent<MonoBehaviour>() == null) yield return "shown " + PathOf(go);
		var box = go.GetComponent<BoxCollider2D>();
		if (box != null && box.enabled) yield return "button " + PathOf(go) + (go.GetComponent<Animator>() is Animator b && b.GetBool("clicked") ? " clicked" : ""); // a toggle shows its state
		foreach (var k in Kids(go).ToList())
			foreach (var l in Lines(k, byClip)) yield return l;
	}
}
