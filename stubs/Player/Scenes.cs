// Stand-in for the game's Unity scenes, prefabs and animation clips: the preloader scene, scene "WIC", the prefabs that
// Resources.Load asks for, and the clip events the game's code waits for. Nothing is read from files: all is made here.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

static class Scenes {
	// the pseudo-scenes of scene "WIC" (SceneObjects.scenes) and the window on each
	static readonly (string name, Type type)[] Pseudo = {
		("WIC_Loading", typeof(WindowLoading)),
		("WIC_LoadingHint", typeof(WindowLoadingHint)), // its HintBoard comes with its `hint` field
		("WIC_MainMenu", typeof(WindowInitialLogin)), // + the AutoPanel menu, below
		("WIC_Puzzle", typeof(WindowStage)), // + an AutoPanel, StageListScroller and the stage pages, below
		("WIC_MainGame", typeof(WindowGame)),
	};
	// window classes that are parts of other objects, not popups of SceneObjects.windows
	static readonly Type[] Parts = {
		typeof(Stage), typeof(StageListScroller), // the pages of WIC_Puzzle and what scrolls them
		typeof(WindowHint), // WindowGame's hint panel (its windowHint field)
		typeof(MainCamera), // on the camera
		typeof(WindowQuestMagicTouch), typeof(WindowQuestExtraTiles), typeof(WindowQuestXRay), // the quest window's boosts panel
	};
	const int StagePages = 3; // as many pages as the server stand-in has stages (data/stages.json: two to play, one coming)
	// parts the author placed that no field points at: (holder, name, component, set-up), one line each
	static readonly (Type holder, string name, Type type, Action<Component> setup)[] Placed = {
		(typeof(WindowInitialLogin), "Coins", typeof(CoinsCount), null), // the menu's top bar: coins (its Add opens the shop)
		(typeof(WindowInitialLogin), "Lives", typeof(LivesCount), null), // and lives
		(typeof(WindowInitialLogin), "LuckyWheel", typeof(LuckyWheel), c => Wire(c, "ShowLuckyWheel")), // the wheel's button
		(typeof(WindowInitialLogin), "Develop", typeof(ActiveOnDevelop), c => c.gameObject.AddComponent<RefreshAllImages>()), // developer mode only: the tile pictures' refresher
		(typeof(WindowInitialLogin), "Logo", typeof(LocalizedPicture), c => c.gameObject.AddComponent<SpriteRenderer>()), // the title picture of the current language
		(typeof(WindowStage), "Coins", typeof(CoinsCount), null), // the map's top bar
		(typeof(WindowStage), "Lives", typeof(LivesCount), null),
		(typeof(WindowQuest), "MagicTouch", typeof(WindowQuestMagicTouch), null), // the boosts panel: each sells its boost before the level
		(typeof(WindowQuest), "ExtraTiles", typeof(WindowQuestExtraTiles), null),
		(typeof(WindowQuest), "XRay", typeof(WindowQuestXRay), null),
		(typeof(WindowSettings), "Sound", typeof(OptionsController), c => { ((OptionsController)c).isSoundController = true; Wire(c, "checkSound"); }), // the toggles
		(typeof(WindowSettings), "Music", typeof(OptionsController), c => { ((OptionsController)c).isMusicController = true; Wire(c, "checkMusic"); }),
		(typeof(WindowSettings), "Notifications", typeof(OptionsController), c => { ((OptionsController)c).isNotificationController = true; Wire(c, "checkNotification"); }),
		(typeof(WindowSettings), "SocialLogin", typeof(SocialLoginButton), null), // sign in and out
		(typeof(WindowSettings), "PlayGames", typeof(PlayGamesPanel), null), // the Google Play panel
	};
	// a button whose Signal calls a method of its own object
	static void Wire(Component c, string method) => ((ButtonBehaviour)c).signal = new Signal { target = c.gameObject, method = method };

	public static void Register() {
		Prefab("Prefabs/UILocker", go => { }); // SceneLoader only switches it on and off
		Prefab("Prefabs/ShadowMask", go => { // ShadowMask reads its Animator ("visible"); a Shadow button under it takes taps, shown and hidden by that clip, none of its own
			go.AddComponent<Animator>();
			var shadow = Filler.Child(go, "Shadow");
			shadow.AddComponent<BoxCollider2D>();
			shadow.AddComponent<Shadow>();
		});
		Prefab("Prefabs/HintText", go => Filler.Part(go, typeof(TextSetter), 1));
		Prefab("Prefabs/TutorialMask", go => { go.AddComponent<Animator>(); Filler.Part(go, typeof(TutorialMask), 1); });
		Prefab("Animations/ArrowTutorial/TutorialArrow", go => go.AddComponent<Animator>());
		Prefab("Animations/Cat/CatTutorial/TutorialCat", go => { go.AddComponent<Animator>(); Filler.Part(go, typeof(TutorialCat), 1); });
		EngineHost.RegisterScene("WIC", BuildWic);

		// the clip events jobs wait for (windows here slide: animatorInOut stays false, so WindowBase's coroutines end their shows)
		EngineHost.AddAnimationEvent("flip", typeof(GameItem), "SetNextOnPool", 0.25f); // a changing tile takes its next picture halfway through "flip"
		EngineHost.AddAnimationEvent("visible", typeof(GameItem), "ShowNextItem", 0.1f); // X-ray reveal: a tile's appearing shows the next tile of the chain
		EngineHost.AddAnimationEvent("selected", typeof(GameItem), "SelectItem", 0.25f, "selected", "rotated"); // a face-down tile turns up, then is selected
		EngineHost.AddAnimationEvent("destroyed", typeof(GameItem), null, 0); // a paired (or X-rayed) tile is gone (its clip takes its collider at once)
		EngineHost.AddAnimationEvent("collect", typeof(WindowAdReward), "AfterOpen", 1f); // the gift opens, then its reward can be collected
		EngineHost.AddAnimationEvent("visible", typeof(TutorialCat), "OnDissapearCat", 0.5f); // the cat's clip sends OnDissapearCat as it goes,
		EngineHost.AddAnimationEvent("visible", typeof(TutorialCat), "OnDissapearCat", 1f); // and again when gone (step 18 waits for the second)
		// not registered: AlphaDestroy (only sets "alpha"); Stage.AfterMove (it sets the same parameters again, and only resets them);
		// PuzzleBehaviour.onHided (every refresh sets "hided", and TryShowNextPuzzle already runs after SetStages and each page move)
	}

	static void Prefab(string path, Action<GameObject> build) {
		var go = new GameObject(Path.GetFileName(path));
		go.SetActive(false);
		build(go);
		EngineHost.RegisterPrefab(path, go);
	}

	// the first scene: WindowPreLoading, its ProgressSprite drawn by a CropSprite, loads scene "WIC"
	public static void BuildPreloader() {
		var root = new GameObject("PreLoading");
		root.SetActive(false);
		var pre = root.AddComponent<WindowPreLoading>();
		var bar = Filler.Child(root, "loadingProgress").AddComponent<ProgressSprite>();
		var crop = Filler.Child(bar.gameObject, "cropSprite").AddComponent<CropSprite>();
		crop.spriteToCrop = Filler.Child(crop.gameObject, "spriteToCrop");
		var art = Sprite.Create(new Texture2D(100, 10), new Rect(0, 0, 100, 10), new Vector2(0.5f, 0.5f));
		art.name = "progress";
		crop.spriteToCrop.AddComponent<SpriteRenderer>().sprite = art;
		bar.cropSprite = crop;
		pre.loadingProgress = bar;
		root.SetActive(true);
	}

	// scene "WIC": one SceneObjects, its pseudo-scenes under scenesParrent, one object per window class, a camera
	static void BuildWic() {
		Filler.Windows.Clear();
		var root = new GameObject("WIC");
		root.SetActive(false); // Unity sets every serialized field before any Awake: activate once all is built
		var so = root.AddComponent<SceneObjects>();
		so.scenesParrent = Filler.Child(root, "scenes").transform;
		so.scenes = new List<WindowBase>();
		so.windows = new List<WindowBase>();
		var top = new List<Component>();
		for (int i = 0; i < Pseudo.Length; i++) {
			var go = Filler.Child(so.scenesParrent.gameObject, Pseudo[i].name);
			go.transform.localPosition = new Vector3(0, -20 * i, 0);
			var w = (WindowBase)Filler.Add(go, Pseudo[i].type);
			so.scenes.Add(w);
			top.Add(Filler.Windows[Pseudo[i].type] = w);
		}
		var holder = Filler.Child(root, "windows");
		holder.transform.localPosition = new Vector3(0, 0, -5); // the popups lie in front of the scenes, as the phone's window prefabs do
		foreach (var t in typeof(WindowBase).Assembly.GetTypes()
			.Where(t => typeof(WindowBase).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters && !Parts.Contains(t) && !Pseudo.Any(p => p.type == t))
			.OrderBy(t => t.Name)) {
			var w = (WindowBase)Filler.Add(Filler.Child(holder, t.Name), t);
			so.windows.Add(w);
			top.Add(Filler.Windows[t] = w);
		}
		var cam = Filler.Child(root, "MainCamera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		top.Add(Filler.Add(cam, typeof(MainCamera)));

		// WIC_MainMenu: the menu is an AutoPanel beside the login panel (its [Signal]s open the map, rules, settings...), the window's panel
		var login = (WindowBase)Filler.Windows[typeof(WindowInitialLogin)];
		login.panels = new[] { (AutoPanel)Filler.Part(login.gameObject, typeof(AutoPanel), 1) };
		// WIC_Puzzle: a StageListScroller moves the stage pages, 9 units apart (its page step), WindowStage.stages lists them
		var map = (WindowStage)Filler.Windows[typeof(WindowStage)];
		map.AvailableShowReel = true; // back on the map with a free spin waiting, the wheel opens by itself
		map.panels = new[] { (AutoPanel)Filler.Part(map.gameObject, typeof(AutoPanel), 1) }; // as the menu's: its back button's openMainMenu
		var scroller = (StageListScroller)Filler.Add(Filler.Child(Filler.Body(map), "StageListScroller"), typeof(StageListScroller));
		for (int i = 0; i < StagePages; i++) {
			var page = Filler.Child(scroller.gameObject, "Stage" + (i + 1));
			page.transform.localPosition = new Vector3(9 * i, 0, 0);
			map.stages.Add((Stage)Filler.Add(page, typeof(Stage)));
		}
		Filler.Fill(scroller, 1);
		foreach (var s in map.stages) Filler.Fill(s, 1);
		// WIC_MainGame: the board's positions, (column, row) at index (row-1)*columns+(column-1), as WindowGame.addItemTo reads them
		var game = (WindowGame)Filler.Windows[typeof(WindowGame)];
		for (int r = 1; r <= game.btnRows; r++)
			for (int c = 1; c <= game.btnColumns; c++) game.itemPositions.Add(new Vector2(c, r));

		foreach (var p in Placed) {
			var c = (Component)Filler.Add(Filler.Child(Filler.Body(Filler.Windows[p.holder]), p.name), p.type);
			p.setup?.Invoke(c);
			Filler.Fill(c, 1);
		}
		foreach (var c in top) Filler.Fill(c, 0);
		var note = (WindowNotification)Filler.Windows[typeof(WindowNotification)]; // each answer's text is part of its button: a hidden button hides it
		foreach (var (text, button) in new[] { (note.yes, note.YesButton), (note.no, note.NoButton), (note.ok, note.OkButton) }) text.transform.SetParent(button.transform, false);
		root.SetActive(true);
	}
}
