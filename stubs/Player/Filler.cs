// Stand-in for Unity's scene and prefab files: builds objects and fills their serialized fields by reflection, as an author would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Object = UnityEngine.Object;

static class Filler {
	const int MaxDepth = 4;
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

	// lists that hold more than one element ("Type.field" -> count), one line each
	static readonly Dictionary<string, int> Counts = new Dictionary<string, int> {
		["Stage.puzzles"] = 20, // a stage page holds 20 puzzle pieces, as PlayGamesHelper's maxLevel counts them
		["PuzzleBehaviour.stars"] = 3, // three stars per puzzle piece
		["WindowQuest.stars"] = 3, // the quest's three stars
		["WindowWin.stars"] = 3, // the won level's three stars
		["ProgressStars.stars"] = 3, // one star per score goal of a quest (three)
		["LivesCount.lifeIcons"] = 5, // five lives at most
		["WindowLuckyWheel.sectors"] = 8, // one sector per reel reward (eight, WindowShop's reel lists)
		["WindowShop.items"] = 6, // rows for the server's shop items
		["WindowRequestKey.askPlanks"] = 3, // one plank per key a stage asks (the server's stage 2 needs 3)
		["LeaderboardPanel.places"] = 3, // the player and the friends the server ranks (two)
		["WindowAdReward.sprites"] = Enum.GetValues(typeof(WindowAdReward.ITEM)).Length, // one icon per reward kind
		["WindowLuckyWheel.sprites"] = Enum.GetValues(typeof(WindowAdReward.ITEM)).Length, // one icon per reward kind
		["WindowQuest.typePanels"] = Enum.GetValues(typeof(QuestType)).Length, // one panel per quest type
		["WindowQuestInstructions.typePanels"] = Enum.GetValues(typeof(QuestType)).Length, // one panel per quest type
	};
	// fields that hold prefabs the code clones (ParticleSystem fields are effect prefabs too), not scene objects
	static readonly HashSet<string> Prefabs = new HashSet<string> {
		"WindowGame.gameButton", "WindowGame.catPrefab", "WindowGame.textEffect", "WindowGame.textEffectProps", "PageBar.indicator",
		"WindowHelpYourFriends.mailItem", "WindowSelectFriends.mailItem", "WindowLuckyWheel.winEffect",
	};
	// plain objects the code only switches on and off that stand for art (a piece's won stars, a stage's lock, a quest type's panel, a page's mark): drawn by a placeholder sprite
	static readonly HashSet<string> Drawn = new HashSet<string> { "PuzzleBehaviour.stars", "Stage.lockedLevel", "WindowQuest.typePanels", "WindowQuestInstructions.typePanels", "PageIndicator.indicate" };
	// fields whose component sits on the object itself
	static readonly HashSet<string> Own = new HashSet<string> {
		"GameItem.animHelper", // it moves the tile itself (the zoom)
		"WindowAdReward.gift", // the gift's clip event AfterOpen reaches the window
	};

	// the scene's single objects (windows, scenes) that fields of their type point at
	internal static readonly Dictionary<Type, Component> Windows = new Dictionary<Type, Component>();
	static readonly Dictionary<string, object> prefabs = new Dictionary<string, object>();

	public static GameObject Child(GameObject parent, string name) {
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent.transform, false);
		return go;
	}

	// the object a window's parts go under: its contents
	public static GameObject Body(Component c) {
		if (!(c is WindowBase w)) return c.gameObject;
		if (w.contents == null) w.contents = Child(w.gameObject, "contents");
		return w.contents;
	}

	// adds a component with what its code looks up on the same object
	public static Component Add(GameObject go, Type t) {
		var c = go.GetComponent(t) ?? go.AddComponent(t);
		if (Declares(t, "OnMouseDown") && go.GetComponent<BoxCollider2D>() == null) go.AddComponent<BoxCollider2D>(); // takes taps and drags
		if (c is TextSetter ts) {
			if (go.GetComponent<TextMesh>() == null) go.AddComponent<TextMesh>();
			if (go.GetComponent<EffectManager>() == null) go.AddComponent<EffectManager>();
			if (ts.text == string.Empty) ts.text = go.name; // its key: the field's name (Resources/Languages hold "bonusCoins,#0"...)
		}
		for (var x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType) // an own `animator` is looked up with GetComponent
			foreach (var f in x.GetFields(All))
				if (!f.IsStatic && !f.IsPublic && f.FieldType == typeof(Animator) && go.GetComponent<Animator>() == null) go.AddComponent<Animator>();
		return c;
	}

	// a component (or a blank GameObject/Transform) on go, its fields filled
	public static object Part(GameObject go, Type t, int depth) {
		if (t == typeof(GameObject)) return go;
		if (t == typeof(Transform)) return go.transform;
		var c = Add(go, t);
		Fill(c, depth);
		return c;
	}

	public static void Fill(Component c, int depth) {
		if (!(c is MonoBehaviour)) return;
		var body = Body(c);
		var chain = new List<Type>();
		for (var x = c.GetType(); x != null && x != typeof(MonoBehaviour); x = x.BaseType) chain.Insert(0, x);
		foreach (var x in chain)
			foreach (var f in x.GetFields(All)) {
				if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || Stored(f) && !Art(f.FieldType)) continue;
				string key = x.Name + "." + f.Name;
				object v = f.GetValue(c);
				Type ft = f.FieldType, et = ft.IsArray ? ft.GetElementType() : ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
				if (ft == typeof(string)) { if (v == null) f.SetValue(c, string.Empty); } // Unity never leaves a serialized string null
				else if (et != null) {
					if (v is IList l && l.Count > 0) continue;
					int n = Fillable(et) ? (Counts.TryGetValue(key, out int k) ? k : 1) : 0; // other lists come empty, as Unity gives them
					IList list = ft.IsArray ? Array.CreateInstance(et, n) : (IList)Activator.CreateInstance(ft);
					for (int i = 0; i < n; i++) {
						object e = Make(c, body, et, n == 1 ? f.Name : f.Name + (i + 1), key, depth, false);
						if (ft.IsArray) list[i] = e; else list.Add(e);
					}
					f.SetValue(c, list);
				} else if (v == null) {
					object e = Make(c, body, ft, f.Name, key, depth, true);
					if (e != null) f.SetValue(c, e);
				}
			}
	}

	static bool Art(Type t) => t == typeof(Sprite) || t == typeof(AudioClip) || typeof(Texture).IsAssignableFrom(t);
	static bool Fillable(Type t) => t == typeof(GameObject) || Art(t) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract;

	static object Make(Component owner, GameObject body, Type t, string name, string key, int depth, bool single) {
		if (t == typeof(Sprite)) { var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
		if (t == typeof(AudioClip)) return AudioClip.Create(name, 0, 1, 44100, false);
		if (typeof(Texture).IsAssignableFrom(t)) return new Texture2D(1, 1) { name = name };
		if (!typeof(Object).IsAssignableFrom(t)) // [Serializable] plain classes get a new instance
			return single && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !t.FullName.StartsWith("System.") ? Activator.CreateInstance(t, true) : null;
		if (!Fillable(t)) return null;
		if (Prefabs.Contains(key) || t == typeof(ParticleSystem)) return Prefab(key, t, name, depth);
		if (single && Windows.TryGetValue(t, out var w)) return w;
		if (single && typeof(MonoBehaviour).IsAssignableFrom(t)) // a part's field of its holder's type points at the holder
			for (var p = owner.transform.parent; p != null; p = p.parent)
				if (p.GetComponent(t) is Component a) return a;
		if (Drawn.Contains(key)) { var g = Child(body, name); g.AddComponent<SpriteRenderer>().sprite = (Sprite)Make(owner, body, typeof(Sprite), name, key, depth, true); return g; }
		if (Own.Contains(key)) { var c = Add(owner.gameObject, t); if (c != owner) Fill(c, depth + 1); return c; }
		return depth < MaxDepth ? Part(Child(body, name), t, depth + 1) : null;
	}

	static object Prefab(string key, Type t, string name, int depth) {
		if (prefabs.TryGetValue(key, out var done)) return done;
		var go = new GameObject(name);
		go.SetActive(false);
		var r = prefabs[key] = Part(go, t, depth + 1);
		EngineHost.RegisterPrefab("Player/" + key, go);
		return r;
	}

	static bool Declares(Type t, string method) {
		for (var x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType)
			foreach (var m in x.GetMethods(All)) if (m.Name == method) return true;
		return false;
	}

	// fields the game's code assigns itself (outside constructors) are left to it: e.g. `if (x == null) x = GetComponent<X>()`
	static HashSet<string> stores;
	static bool Stored(FieldInfo f) {
		if (stores == null) {
			stores = new HashSet<string>();
			var ops = new Dictionary<int, OpCode>();
			foreach (var fi in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static)) { var op = (OpCode)fi.GetValue(null); ops[(ushort)op.Value] = op; }
			foreach (var t in typeof(WindowBase).Assembly.GetTypes())
				foreach (var m in t.GetMethods(All)) {
					byte[] il = m.GetMethodBody()?.GetILAsByteArray();
					for (int i = 0; il != null && i < il.Length;) {
						int v = il[i++];
						if (v == 0xFE) v = 0xFE00 | il[i++];
						if (!ops.TryGetValue(v, out var op)) break;
						int n = op.OperandType switch {
							OperandType.InlineNone => 0,
							OperandType.ShortInlineBrTarget or OperandType.ShortInlineI or OperandType.ShortInlineVar => 1,
							OperandType.InlineVar => 2,
							OperandType.InlineI8 or OperandType.InlineR => 8,
							OperandType.InlineSwitch => 4 + 4 * BitConverter.ToInt32(il, i),
							_ => 4
						};
						if (op == OpCodes.Stfld)
							try { stores.Add(Key(m.Module.ResolveField(BitConverter.ToInt32(il, i), t.IsGenericType ? t.GetGenericArguments() : null, m.IsGenericMethod ? m.GetGenericArguments() : null))); } catch { }
						i += n;
					}
				}
		}
		return stores.Contains(Key(f));
	}
	static string Key(FieldInfo f) {
		var d = f.DeclaringType;
		return (d.IsGenericType ? d.GetGenericTypeDefinition() : d).FullName + "::" + f.Name;
	}
}
