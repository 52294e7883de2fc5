// The start: builds the boot scene, registers the levels and turns typed commands into input and frames.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static partial class Host
{
	/// <summary>
	/// The engine's default paths are captured when the type is first used, before Start overwrites
	/// them. A later Start with no directory can then put them back.
	/// </summary>
	static readonly string defData = Application.dataPath, defPersistent = Application.persistentDataPath;
	/// <summary>
	/// Invariant culture makes "1.5" parse and print the same on every system locale.
	/// </summary>
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	/// <summary>
	/// Includes non-public and static members, so Start can reset private statics and Send can
	/// reach private methods.
	/// </summary>
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	/// <summary>
	/// One buffer collects both engine log lines and command replies; Flush hands it out and
	/// empties it.
	/// </summary>
	static StringBuilder _out = new StringBuilder();

	public static string Start(string dataDir = null)
	{
		// The engine is reset and the buffer cleared before anything is built, and the log is
		// routed into the buffer, so Start returns only what this boot produced.
		Engine.Reset();
		_out.Clear();
		Engine.log = s => _out.AppendLine(s);
		// The data directory comes first from the argument, then from GAME_DATA_DIR, and otherwise
		// from the captured defaults; both paths use the same directory.
		dataDir ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		Application.dataPath = dataDir ?? defData;
		Application.persistentDataPath = dataDir ?? defPersistent;
		// What a new process starts with.
		typeof(Game).GetField("_game", All).SetValue(null, null);
		typeof(Stats).GetField("_persistentStats", All).SetValue(null, null);
		typeof(ServerStats).GetField("_userId", All).SetValue(null, -1);
		Facebook.Unity.FB.IsInitialized = false;
		Facebook.Unity.FB.activateAppCount = 0;
		// Levels are registered before the boot scene is built, so any level load requested during
		// the frames below can find its builder.
		RegisterLevels();
		BuildBoot();
		// Runs frames until the state machine reaches GameState_FE, but at most 600. If the front
		// end is never reached, the loop still ends and the log is returned.
		for (int i = 0; i < 600 && !(Game.state.currentState is GameState_FE); i++) Engine.Frame();
		NameMissions();
		return Flush();
	}

	static string Flush() { string s = _out.ToString(); _out.Clear(); return s; }

	public static GameObject Find(string path) => Engine.FindPath(path);

	/// <summary>
	/// Builds the path from the root down, so an Ammo object under InGame under HUD prints as
	/// HUD/InGame/Ammo.
	/// </summary>
	public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	/// <summary>
	/// This relies on Camera.main; Show only calls it after checking that a main camera exists.
	/// </summary>
	public static Vector3 ScreenPos(Vector3 world) => Camera.main.WorldToScreenPoint(world);

	public static string Command(string line)
	{
		// A null separator splits on any whitespace, and empty entries are dropped, so repeated
		// spaces do not matter.
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		// A blank line returns "" without flushing, so anything already in the buffer waits for
		// the next reply.
		if (a.Length == 0) return "";
		try
		{
			// Any exception thrown inside a command becomes an "error:" line, and the buffer is
			// still flushed.
			if (!Run(a)) _out.AppendLine("cannot read: " + line);
		}
		catch (Exception e) { _out.AppendLine("error: " + e.Message); }
		return Flush();
	}

	static bool Run(string[] a)
	{
		string c = a[0];
		float x = 0, y = 0;
		// Two coordinates count only when there are exactly three tokens and both parse as
		// numbers, so "tap 100 200" is a screen point while "tap HUD/InGame/Fire" is an object
		// path.
		bool xy = a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, Inv, out x) && float.TryParse(a[2], NumberStyles.Float, Inv, out y);
		GameObject go = a.Length >= 2 && !xy ? Find(a[1]) : null;
		// A second token that is neither coordinates nor a known path stops the command with "no
		// object", except for wait and key, whose second token is a number or a key name. It
		// returns true, so "cannot read" is not added as well.
		if (a.Length >= 2 && !xy && go == null && c != "wait" && c != "key") { _out.AppendLine("no object " + a[1]); return true; }
		switch (c)
		{
			case "wait" when a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, Inv, out x):
				Engine.Run(x); return true;
			// press holds the touch down; tap also releases it, running a frame after each step.
			case "tap" or "press" when xy || a.Length == 2:
				if (xy) Input.mousePosition = new Vector3(x, y, 0);
				UICamera.Press(go, true);
				Engine.Frame();
				// With coordinates and no path, the press goes to a null object, with the mouse
				// moved to that point first.
				if (c == "tap") { UICamera.Press(go, false); Engine.Frame(); }
				return true;
			case "release" when a.Length <= 2:
				UICamera.Press(go, false); Engine.Frame(); return true;
			case "drag" when xy:
				// The drag delta is measured from the previous mouse position. With the mouse at
				// (100, 100), "drag 150 80" drags by (50, -20) and leaves the mouse at (150, 80).
				Vector3 p = new Vector3(x, y, 0), d = p - Input.mousePosition;
				Input.mousePosition = p;
				UICamera.Drag(null, new Vector2(d.x, d.y));
				Engine.Frame(); return true;
			case "send" when a.Length >= 3:
				// Everything after the method name is passed on as that method's arguments.
				Send(go, a[2], a.Skip(3).ToArray()); Engine.Frame(); return true;
			// Key names are matched without regard to case against KeyCode.
			case "key" when a.Length == 2 && Enum.TryParse(a[1], true, out KeyCode k):
				Input.PressKey(k); Engine.Frame(); return true;
			case "show":
				// With an object path, show describes that object; otherwise it prints the scene
				// summary.
				if (go != null) ShowObject(go); else Show();
				return true;
		}
		// A known command with the wrong argument shape falls through to here and is reported as
		// unreadable.
		return false;
	}

	// Calls METHOD on the object's scripts as a button's wiring would; text arguments are converted to the parameters.
	static void Send(GameObject go, string name, string[] args)
	{
		// Searches the GameObject itself first and then its components in order. The first method
		// whose name matches and whose parameters beyond the given arguments are all optional is
		// called, and only that one.
		foreach (object comp in go.GetComponents<Component>().Prepend<object>(go))
			foreach (MethodInfo m in comp.GetType().GetMethods(All))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != name || ps.Length < args.Length || ps.Skip(args.Length).Any(q => !q.IsOptional)) continue;
				// Missing trailing arguments take their declared defaults. For example, "send X
				// SetValue 3" on SetValue(float v, bool b = true) calls it with 3.0 and true.
				object r = m.Invoke(m.IsStatic ? null : comp, ps.Select((q, i) => i < args.Length ? Arg(args[i], q.ParameterType) : q.DefaultValue).ToArray());
				// Only methods with a return value print a line, formatted by Fmt.
				if (m.ReturnType != typeof(void)) _out.AppendLine(name + " = " + Fmt(r));
				return;
			}
		// No such method: a field or property of that name takes the one argument.
		foreach (Component comp in go.GetComponents<Component>())
		{
			FieldInfo f = comp.GetType().GetField(name, All);
			PropertyInfo p = comp.GetType().GetProperty(name, All);
			// The fallback needs exactly one argument. A field wins over a property of the same
			// name, and a property is used only if it can be written. Only components are searched
			// here, not the GameObject.
			if (args.Length != 1 || f == null && (p == null || !p.CanWrite)) continue;
			if (f != null) f.SetValue(comp, Arg(args[0], f.FieldType)); else p.SetValue(comp, Arg(args[0], p.PropertyType));
			return;
		}
		_out.AppendLine("no method " + name + " on " + PathOf(go.transform));
	}

	static object Arg(string s, Type t)
	{
		// Vectors are written as comma-separated numbers with no spaces, such as 1,2,3, because a
		// space would split the token. Extra numbers are ignored, while too few throw, and Command
		// reports that as an error line.
		float[] f = t == typeof(Vector2) || t == typeof(Vector3) ? s.Split(',').Select(v => float.Parse(v, Inv)).ToArray() : null;
		if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
		if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
		// Enum names are matched without regard to case; everything else is converted with
		// invariant culture.
		return t.IsEnum ? Enum.Parse(t, s, true) : Convert.ChangeType(s, t, Inv);
	}

	/// <summary>
	/// Vectors print with one decimal, so (1.26, 0) prints as (1.3, 0.0).
	/// </summary>
	static string V(Vector2 v) => string.Format(Inv, "({0:0.0}, {1:0.0})", v.x, v.y);
	static string V(Vector3 v) => string.Format(Inv, "({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z);

	static void Show()
	{
		// The first line always gives the current state, the game time and the time scale.
		_out.AppendLine("state " + Game.state.currentState.GetType().Name + string.Format(Inv, " time {0:0.00} timeScale {1}", Time.time, Time.timeScale));
		foreach (GameObject r in Engine.roots)
			foreach (UILabel l in r.GetComponentsInChildren<UILabel>().Where(l => l.text != ""))
				_out.AppendLine("label " + PathOf(l.transform) + " \"" + l.text.Replace("\n", "\\n") + "\"");
		Transform fe = Game.hud.fe.transform;
		// Lists the direct children of HUD and of FE, with FE's children prefixed "FE/".
		_out.AppendLine("hud " + string.Join(" ", Game.hud.GetComponentsInChildren<Transform>().Where(t => t.parent == Game.hud.transform || t.parent == fe).Select(t => t.parent == fe ? "FE/" + t.name : t.name)));
		AudioSource music = Game.sounds.GetComponent<AudioSource>();
		_out.AppendLine("music " + (music.isPlaying ? music.clip.name : "-") + (Facebook.Unity.FB.isAppActivated ? ", facebook app activated" : ""));
		// Map lines appear only while the map panel is active in the hierarchy. Stars are counted
		// as the star sprites that are switched on.
		if (Game.hud.fe._mapPanel.gameObject.activeInHierarchy)
			foreach (MapMission m in Game.hud.fe._mapPanel.mapMissions)
				_out.AppendLine("map " + m.name + (m._lockIcon.gameObject.activeSelf ? " lock icon" : "") + (m._completion.activeSelf ? " complete, stars " + m._stars.Count(x => x.gameObject.activeSelf) : ""));
		LevelComplete lc = Game.hud.levelComplete.GetComponent<LevelComplete>();
		if (lc.gameObject.activeInHierarchy) _out.AppendLine("level complete, stars " + lc._stars.Count(x => x.gameObject.activeSelf));
		Stats s = Game.stats;
		_out.AppendLine(string.Format("pending AMMO {0} KILLS {1} KEY {2}; saved LEVEL {3} AMMO {4} COIN {5} HIGH_SCORE {6}; run level {7} best {8}{9}",
			s.GetPendingInventory(InventoryType.AMMO), s.GetPendingInventory(InventoryType.KILLS), s.GetPendingInventory(InventoryType.KEY), s.GetInventory(InventoryType.LEVEL),
			s.GetInventory(InventoryType.AMMO), s.GetInventory(InventoryType.COIN), s.GetInventory(InventoryType.HIGH_SCORE), s.level, s.bestScore, s._useServer ? "; server user " + ServerStats.userId : ""));
		Gameplay gp = Game.gameplay;
		// The remaining lines need a running level, so the summary stops here while no Gameplay
		// exists.
		if (gp == null) return;
		Entity main = gp._mainEntity;
		// Fuel is shown for a chopper, health only if there is no chopper, and nothing if the
		// entity has neither.
		if (main != null)
			_out.AppendLine("main " + main.name + " " + V(main.position) + (main.chopper != null ? string.Format(Inv, " fuel {0:0.00}", main.chopper.currentFuelPct)
				: main.health != null ? string.Format(Inv, " health {0:0.##}/{1:0.##}", main.health._currentHealth, main.health._initialHealth) : ""));
		UIProgressBar meter = Game.hud.inGameHUD._damageHud;
		if (meter.gameObject.activeInHierarchy) _out.AppendLine(string.Format(Inv, "meter {0:0.00}", meter.value));
		if (Game.cam != null) _out.AppendLine("camera pivot " + V(Game.cam.target.position) + " camera " + V(Game.cam.transform.position));
		LineRenderer shot = gp._bulletPath._lineRenderer;
		// A shot is reported once its end point (position 1) is non-zero. It is printed from that
		// point to position 0, noting whether the line is currently drawn.
		if (shot.GetPosition(1) != Vector3.zero) _out.AppendLine("last shot " + V(shot.GetPosition(1)) + " to " + V(shot.GetPosition(0)) + (shot.enabled ? " (showing)" : ""));
		foreach (Entity e in Game.entities.entities)
		{
			Vector3 q = Camera.main != null ? ScreenPos(e.position) : Vector3.zero;
			InteractionIcon icon = e.GetComponentInChildren<InteractionIcon>();
			Vector3 iq = icon != null && Camera.main != null ? ScreenPos(icon.transform.position) : Vector3.zero;
			HostageAI h = e.hostage != null ? e.hostage.hostageAI : null;
			// A hostage's target comes from its HostageAI. Otherwise the target is taken only when
			// the entity's current AI is a VillainAI.
			Entity target = h != null ? h.targetEnt : e.ai != null && e.ai.currentAI is VillainAI va ? va.targetEnt : null;
			_out.AppendLine("entity " + e.name + " " + (e.ai != null ? e.ai._aiType + " " + (e.ai.currentAI != null ? e.ai.currentAI.GetType().Name : "-") : "- -") + " " + V(e.position)
				+ (Camera.main != null ? string.Format(Inv, " screen {0:0} {1:0}", q.x, q.y) : "") + (icon != null ? string.Format(Inv, " icon {0:0} {1:0}", iq.x, iq.y) : "") + (target != null ? " after " + target.name : "")
				+ (h != null && h.deliveredToTrigger != null ? " delivered" : "") + (e.locomotion != null && e.locomotion.isDead ? " dead" : ""));
		}
	}

	/// <summary>
	/// These are the types ShowObject prints: primitives, enums, strings, Vector2, Vector3, Color
	/// and any engine object, the last printed by name or path.
	/// </summary>
	static bool Simple(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(Vector2) || t == typeof(Vector3) || t == typeof(Color) || typeof(UnityEngine.Object).IsAssignableFrom(t);

	/// <summary>
	/// Component is tested before Object, so components print as paths. A destroyed or missing
	/// engine object tests false and prints "null", and floats keep at most three decimals, so 2f
	/// prints as "2".
	/// </summary>
	static string Fmt(object v) => v is float f ? f.ToString("0.###", Inv) : v is Vector3 w ? V(w) : v is Vector2 u ? V(u)
		: v is Component c ? (c ? PathOf(c.transform) : "null") : v is UnityEngine.Object o ? (o ? o.name : "null") : v + "";

	// One object: where it is and the simple public fields and properties of its scripts.
	static void ShowObject(GameObject g)
	{
		Transform t = g.transform;
		// Children that are switched off themselves are marked "(off)"; the object's own line says
		// whether it is active in the hierarchy.
		_out.AppendLine(PathOf(t) + (g.activeInHierarchy ? " active" : " inactive") + " pos " + V(t.position) + " local " + V(t.localPosition) + " euler " + V(t.eulerAngles) + " scale " + V(t.localScale)
			+ (t.childCount > 0 ? " children " + string.Join(" ", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name + (t.GetChild(i).gameObject.activeSelf ? "" : "(off)"))) : ""));
		foreach (Component c in g.GetComponents<Component>().Where(c => !(c is Transform)))
		{
			Type ct = c.GetType();
			// Only public instance members are shown. Properties declared by the base engine
			// classes are skipped, so a script lists its own values rather than inherited ones
			// such as its name or tag.
			var vals = ct.GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => Simple(f.FieldType)).Select(f => f.Name + "=" + Fmt(f.GetValue(c)))
				.Concat(ct.GetProperties(BindingFlags.Instance | BindingFlags.Public).Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && Simple(p.PropertyType) && !new[] { typeof(UnityEngine.Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) }.Contains(p.DeclaringType))
				.Select(p => p.Name + "=" + Fmt(p.GetValue(c))));
			_out.AppendLine("  " + ct.Name + (c is Behaviour b && !b.enabled ? " (disabled)" : "") + " " + string.Join(", ", vals));
		}
	}
}
