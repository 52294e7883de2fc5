// The boot scene, as the game's first scene holds it: Game, its states, stats, sounds and the HUD with every widget.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Host
{
	/// <summary>
	/// Adds a component of type T and, when a setter is given, runs it on the new component before
	/// returning it. This lets a component be created and filled in within one expression, as every
	/// builder below does; with a null setter the component is returned untouched.
	/// </summary>
	public static T Add<T>(this GameObject g, Action<T> set = null) where T : Component
	{
		T c = g.AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	// Roots are built inactive; children take the given local position.
	static GameObject Go(string name, GameObject parent = null, Vector3 pos = default, int layer = 0)
	{
		// A root with no parent is switched off at once. Children follow the active state of their
		// root, so nothing in a tree runs until the root is turned on. That happens only at the
		// end of BuildBoot or of a level builder.
		GameObject g = new GameObject(name);
		if (parent == null) g.SetActive(false);
		else g.transform.parent = parent.transform;
		// For a root the local position is also its world position, because it has no parent; the
		// layer defaults to 0.
		g.transform.localPosition = pos;
		g.layer = layer;
		return g;
	}

	/// <summary>
	/// Returns the same object, so it can be switched off and used in the same expression.
	/// </summary>
	static GameObject Off(GameObject g) { g.SetActive(false); return g; }
	/// <summary>
	/// Labels start with empty text unless one is given. Show later lists only labels whose text is
	/// not empty, so untouched labels stay out of its output.
	/// </summary>
	static UILabel Label(GameObject p, string n, string text = "") => Go(n, p).Add<UILabel>(l => l.text = text);
	static UISprite Sprite(GameObject p, string n) => Go(n, p).Add<UISprite>();
	/// <summary>
	/// Clips default to half a second; music passes 60 seconds instead.
	/// </summary>
	static AudioClip Clip(string n, float len = 0.5f) => AudioClip.Create(n, len);
	static List<AudioClip> Clips(string n) => new List<AudioClip> { Clip(n) };
	/// <summary>
	/// With no parent the effect becomes an inactive root holding a ParticleSystem, which is the
	/// form handed to Engine.Prefab for the tap effect.
	/// </summary>
	static GameObject Fx(string n, GameObject p = null) { GameObject g = Go(n, p); g.Add<ParticleSystem>(); return g; }

	/// <summary>
	/// The setter runs first and the duration is assigned after it, so a duration set inside the
	/// setter would be overwritten. Each tween is left disabled and does not play until something
	/// enables it.
	/// </summary>
	static T Tw<T>(GameObject g, float duration, Action<T> set = null) where T : UITweener
	{
		T t = g.Add(set);
		t.duration = duration;
		t.enabled = false;
		return t;
	}

	static TweenAlpha Fade(GameObject g, float from, float to, float duration = 0.3f) => Tw<TweenAlpha>(g, duration, t => { t.from = from; t.to = to; });

	/// <summary>
	/// The label sits on the same object as the UIInventory and is handed to it; _invType picks
	/// which inventory count it shows.
	/// </summary>
	static UIInventory InvHud(GameObject p, string n, InventoryType type)
	{
		GameObject g = Go(n, p);
		UILabel l = g.Add<UILabel>();
		return g.Add<UIInventory>(u => { u._invType = type; u._label = l; });
	}

	static InfoBox Box(GameObject hud, string n, float y)
	{
		// The box waits 200 units above its resting height and starts switched off. For example, y
		// = 250 parks it at 450.
		GameObject g = Off(Go(n, hud, new Vector3(0, y + 200, 0)));
		InfoBox b = g.Add<InfoBox>();
		b._label = Label(g, "Label");
		// The show tween slides from the parked height down to y, and the hide tween slides back
		// up to y + 200. The hide tween sets no start point.
		b._showTween = Tw<TweenPosition>(g, 0.3f, t => { t.from = new Vector3(0, y + 200, 0); t.to = new Vector3(0, y, 0); });
		b._hideTween = Tw<TweenPosition>(g, 0.3f, t => t.to = new Vector3(0, y + 200, 0));
		// The box's completion handlers are hooked to both tweens, so it learns when a slide has
		// finished.
		EventDelegate.Add(b._showTween.onFinished, b.ShowTweenComplete);
		EventDelegate.Add(b._hideTween.onFinished, b.HideTweenComplete);
		b._sfxNewMessage = Clips("Message");
		return b;
	}

	static UITurnButton Turn(GameObject p, string n, UITurnButton.eDir dir)
	{
		// The arrow sprite hangs under a separate Icon child, and that child is handed to the
		// button as _iconObj.
		GameObject g = Go(n, p), icon = Go("Icon", g);
		Sprite(icon, "Arrow");
		// Touches reach UI objects by path, so the button's collider stays out of the levels' physics.
		return g.Add<UITurnButton>(b => { b._dir = dir; b._iconObj = icon; b._boxCollider = g.Add<BoxCollider>(c => c.enabled = false); });
	}

	static void BuildBoot()
	{
		GameObject g = Go("Game"), gsm = Go("GameStateManager", g);
		Game game = g.Add<Game>();
		game._gameStateManager = gsm.Add<GameStateManager>();
		// Adds one GameState component for each GameStateID, finding the class by the enum
		// member's name in Game's assembly. Each member name must therefore match a GameState
		// subclass. Every state starts disabled, leaving the manager to choose which one runs.
		foreach (GameStateID id in Enum.GetValues(typeof(GameStateID)))
		{
			GameState st = (GameState)gsm.AddComponent(typeof(Game).Assembly.GetType(id.ToString()));
			st.id = id;
			st.enabled = false;
		}
		gsm.GetComponent<GameState_Running>()._tapEffectPrefab = Engine.Prefab(Fx("TapEffect"));
		// Server stats are on only when GAME_USE_SERVER is exactly "1"; any other value or an
		// unset variable leaves them off.
		game._stats = Go("Stats", g).Add<Stats>(s => s._useServer = Environment.GetEnvironmentVariable("GAME_USE_SERVER") == "1");
		game._sounds = Go("Sounds", g).Add<SoundManager>(s =>
		{
			s._feMusic = Clip("FeMusic", 60); s._gameMusic = Clip("GameMusic", 60);
			s._gameOverMusic = Clip("GameOverMusic", 60); s._missionCompleteMusic = Clip("MissionCompleteMusic", 60);
			// Adds one short clip per SFX name, each named after that enum member.
			s._sfx = Enum.GetNames(typeof(SFX)).Select(n => Clip(n)).ToList();
		});

		// The HUD is a second root, separate from Game, and stays inactive until the last line of
		// BuildBoot.
		GameObject h = Go("HUD");
		HUD hud = game._hud = h.Add<HUD>();
		hud.uiRoot = h.Add<UIRoot>();
		// With an orthographic size of 360 the camera sees 720 units vertically, centred on zero.
		hud.hudCamera = Go("Camera", h).Add<Camera>(c => { c.orthographic = true; c.orthographicSize = 360; });

		// The path runs FE > MapPanel > Missions > Mission0. Mission0 is the only map entry built
		// here; it is handed to the panel as _firstMapMission.
		GameObject fe = Go("FE", h), mp = Go("MapPanel", fe), ms = Go("Missions", mp), m0 = Go("Mission0", ms);
		hud.fe = fe.Add<FE>();
		MapMissionPanel panel = hud.fe._mapPanel = mp.Add<MapMissionPanel>();
		ms.Add<UIScrollView>();
		panel._uiPanel = ms.Add<UIPanel>(p => p.height = 550);
		MapMission mm = panel._firstMapMission = m0.Add<MapMission>();
		mm._titleLabel = Label(m0, "Title");
		mm._infoLabel = Label(m0, "Info");
		mm._screenTexture = Go("Screen", m0).Add<UITexture>();
		mm._lockIcon = Sprite(m0, "Lock");
		mm._titleBG = Sprite(m0, "TitleBG");
		mm._completion = Go("Completion", m0);
		for (int i = 0; i < 5; i++) mm._stars.Add(Sprite(mm._completion, "Star" + i));
		// Copies the Missions table from Levels.cs in order, so the map's missions follow that
		// table's order and its bullet, kill and health aims.
		panel._missions = Missions.Select(m => new MissionInfo { name = m.name, desiredBullets = m.bullets, desiredKills = m.kills, desiredHealth = m.health }).ToList();
		// The Settings screen starts switched off. Its button is created under FE instead of
		// inside it, so the button stays active while the screen is off.
		hud.fe._settingScreen = Off(Go("Settings", fe)).Add<SettingScreen>(s => s._settingButton = Go("SettingsButton", fe));
		hud.fe._creditsScreen = Off(Go("Credits", fe)).Add<CreditsScreen>();
		Go("Globe", fe).Add<Worldmap>();
		GameObject status = Go("Status", fe);
		status.Add<FeStatusPanel>();
		InvHud(status, "Level", InventoryType.LEVEL);
		InvHud(status, "Coins", InventoryType.COIN);

		GameObject go = Off(Go("GameOver", h));
		hud.gameOver = go.Add<UIGameOver>(u => u._text = Label(go, "Text"));

		GameObject li = Off(Go("LevelIntro", h));
		li.Add<UIPanel>();
		hud.levelIntro = li.Add<UILevelIntro>(u => { u._title = Label(li, "Title"); u._text = Label(li, "Text"); u._tweenIn = Fade(li, 0, 1); u._tweenOut = Fade(li, 1, 0); });

		hud.redFlash = Off(Go("RedFlash", h));
		hud.redFlash.Add<UISprite>();

		GameObject fd = Off(Go("Fader", h));
		fd.Add<UISprite>();
		hud.fader = fd.Add<Fader>(f =>
		{
			// The in and out fades take 0.3 s each, while the combined in-out fade runs from 0 to
			// 1 over a full second.
			f._fadeInTween = Fade(fd, 0, 1); f._fadeOutTween = Fade(fd, 1, 0); f._fadeInOutTween = Fade(fd, 0, 1, 1);
			f._label = Label(fd, "Label");
			f._labelTweenIn = Fade(f._label.gameObject, 0, 1); f._labelTweenOut = Fade(f._label.gameObject, 1, 0);
		});

		GameObject lc = hud.levelComplete = Off(Go("LevelComplete", h));
		lc.Add<UIPanel>();
		// This fade is added to the LevelComplete object but is not stored on any field.
		Fade(lc, 0, 1);
		lc.Add<LevelComplete>(l =>
		{
			for (int i = 0; i < 5; i++) l._stars.Add(Sprite(lc, "Star" + i));
			l._missionText = Label(lc, "MissionText");
			l._killsTitle = Label(lc, "KillsTitle", "Kills");
			l._killsStat = Label(lc, "KillsStat");
			l._bulletsTitle = Label(lc, "BulletsTitle");
			l._bulletsStat = Label(lc, "BulletsStat");
			l._bestScoreStamp = Label(lc, "BestStamp");
			l._nextLevelBtn = Go("Next", lc); l._feBtn = Go("ToMap", lc); l._rateBtn = Go("Rate", lc);
			l._slideInObj = Go("SlideIn", lc);
			// The slide-in object starts 400 units below; the tween lasts 0.4 s and sets no end
			// point.
			Tw<TweenPosition>(l._slideInObj, 0.4f, t => t.from = new Vector3(0, -400, 0));
			l._sfx = Clip("Complete"); l._sfxShowText = Clip("ShowText"); l._sfxShowStar = Clip("ShowStar"); l._sfxShowBestStamp = Clip("Stamp");
		});

		GameObject ld = Off(Go("Loading", h));
		hud.loadingScreen = ld.Add<LoadingScreen>(l => { for (int i = 0; i < 3; i++) l._toggleObjs.Add(Sprite(ld, "Dot" + i).gameObject); });

		// The info box rests at y 250 and the alert box at y 0; each is parked 200 units above its
		// resting height until shown.
		hud.infoBox = Box(h, "InfoBox", 250);
		hud.alertBox = Box(h, "AlertBox", 0);

		GameObject db = Go("DialogBox", h);
		hud.dialogBox = db.Add<DialogBox>(d => { d._background = Sprite(db, "Background"); d._label = Label(db, "Label"); d._tweenIn = Fade(d._background.gameObject, 0, 1, 0.2f); });

		GameObject ig = Go("InGame", h);
		hud.inGameHUD = ig.Add<UIInGameHUD>(u =>
		{
			u._ammoHUD = InvHud(ig, "Ammo", InventoryType.AMMO);
			// The anchors pin ammo to the top left, the clock to the top and pause to the top
			// right.
			u._ammoHUD.gameObject.Add<UIAnchor>(a => a.side = UIAnchor.Side.TopLeft);
			u._keyHUD = InvHud(ig, "Key", InventoryType.KEY);
			u._damageHud = Go("Damage", ig).Add<UIProgressBar>();
			Label(u._damageHud.gameObject, "Label");
			u._clockLabel = Label(ig, "Clock");
			u._clockLabel.gameObject.Add<UIAnchor>(a => a.side = UIAnchor.Side.Top);
			u._missionFillMeter = Go("MissionMeter", ig).Add<UIProgressBar>();
			u._leftTurnBtn = Turn(ig, "LeftTurn", UITurnButton.eDir.LEFT);
			u._rightTurnBtn = Turn(ig, "RightTurn", UITurnButton.eDir.RIGHT);
			u._fireButton = Go("Fire", ig).Add<UIFireButton>();
			u._pauseButton = Go("Pause", ig);
			u._pauseButton.Add<UIAnchor>(a => a.side = UIAnchor.Side.TopRight);
			u._interactionPanel = Go("Interaction", ig).Add<UIPanel>();
			u._inGameStats = Go("Stats", ig);
		});
		// This must come after the in-game HUD is built, since it reads that HUD's Stats object,
		// which is only assigned inside the setter above.
		game._stats._ingameObj = hud.inGameHUD._inGameStats;

		GameObject cp = Off(Go("ConfirmPopup", h));
		// The yes and no buttons are plain labels.
		hud._confirmPopup = cp.Add<UIConfirmPopup>(c => { c._infoLabel = Label(cp, "Info"); c._yesButton = Label(cp, "Yes"); c._noButton = Label(cp, "No"); });

		GameObject pm = Off(Go("PauseMenu", h)), pmp = Go("Panel", pm);
		pm.Add<PauseMenu>();
		pmp.Add<UISprite>();
		// Each time the pause menu is enabled, its panel fades in over 0.2 s.
		pm.Add<PlayTweenOnEnable>(p => p._tweens.Add(Fade(pmp, 0, 1, 0.2f)));

		Go("DebugReset", h).Add<DebugManager>();
		GameObject ip = Go("InfoPanel", h, new Vector3(0, 300, 0));
		ip.Add<InfoPanel>(p => p._label = Label(ip, "Label"));
		hud.contextButton = Go("ContextButton", h).Add<ContextButtton>();
		GameObject bn = Go("Banner", h), slide = Go("Slide", bn);
		Tw<TweenPosition>(slide, 0.5f, t => t.from = new Vector3(0, -100, 0));
		bn.Add<PlayTweens>();
		// The second clip follows the first after a 0.5 s delay.
		Go("AudioSequence", h).Add<PlayAudioSequence>(p => p._nodes = new List<AudioClipSequenceNode> {
			new AudioClipSequenceNode { _clip = Clip("Seq0") }, new AudioClipSequenceNode { _clip = Clip("Seq1"), _delay = 0.5f } });
		Go("DebugOnly", h).Add<DisableInRelease>();
		GameObject da = Go("DebugAnim", h);
		da.Add<Animator>();
		da.Add<Debug_SetAnimState>(d => { d._actionState = ActionState.SHOOT_PISTOL; d._speed = 1; });

		// Game is activated only now, after the whole HUD has been built and assigned to it.
		g.SetActive(true);
		// Game.Awake seeds Random from the clock; a fixed seed keeps runs repeatable.
		UnityEngine.Random.seed = 0;
		// The HUD is turned on last, after the seed is fixed, so any random draws made while it
		// starts up come from seed 0.
		h.SetActive(true);
	}

	static void NameMissions()
	{
		// Renames each map mission by its index (Mission0, Mission1, …), so commands can address
		// each one by path. Start calls this after its frames have run and the front end is
		// reached.
		List<MapMission> list = Game.hud.fe._mapPanel.mapMissions;
		for (int i = 0; i < list.Count; i++) list[i].name = "Mission" + i;
	}
}
