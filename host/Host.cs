// The start: builds the boot scene, registers the levels and turns typed commands into input and frames.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static partial class Host
{
	static readonly string defData = Application.dataPath, defPersistent = Application.persistentDataPath;
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
	static StringBuilder _out = new StringBuilder();

	public static string Start(string dataDir = null)
	{
		Engine.Reset();
		_out.Clear();
		Engine.log = s => _out.AppendLine(s);
		dataDir ??= Environment.GetEnvironmentVariable("GAME_DATA_DIR");
		Application.dataPath = dataDir ?? defData;
		Application.persistentDataPath = dataDir ?? defPersistent;
		// What a new process starts with.
		typeof(Stats).GetField("_persistentStats", All).SetValue(null, null);
		typeof(ServerStats).GetField("_userId", All).SetValue(null, -1);
		Facebook.Unity.FB.IsInitialized = false;
		Facebook.Unity.FB.activateAppCount = 0;
		RegisterLevels();
		BuildBoot();
		for (int i = 0; i < 600 && !(Game.state.currentState is GameState_FE); i++) Engine.Frame();
		NameMissions();
		return Flush();
	}

	static string Flush() { string s = _out.ToString(); _out.Clear(); return s; }

	public static GameObject Find(string path) => Engine.FindPath(path);

	public static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	public static Vector3 ScreenPos(Vector3 world) => Camera.main.WorldToScreenPoint(world);

	public static string Command(string line)
	{
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0) return "";
		try
		{
			if (!Run(a)) _out.AppendLine("cannot read: " + line);
		}
		catch (Exception e) { _out.AppendLine("error: " + e.Message); }
		return Flush();
	}

	static bool Run(string[] a)
	{
		string c = a[0];
		float x = 0, y = 0;
		bool xy = a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, Inv, out x) && float.TryParse(a[2], NumberStyles.Float, Inv, out y);
		GameObject go = a.Length >= 2 && !xy ? Find(a[1]) : null;
		if (a.Length >= 2 && !xy && go == null && c != "wait" && c != "key") { _out.AppendLine("no object " + a[1]); return true; }
		switch (c)
		{
			case "wait" when a.Length == 2 && float.TryParse(a[1], NumberStyles.Float, Inv, out x):
				Engine.Run(x); return true;
			case "tap" or "press" when xy || a.Length == 2:
				if (xy) Input.mousePosition = new Vector3(x, y, 0);
				UICamera.Press(go, true);
				Engine.Frame();
				if (c == "tap") { UICamera.Press(go, false); Engine.Frame(); }
				return true;
			case "release" when a.Length <= 2:
				UICamera.Press(go, false); Engine.Frame(); return true;
			case "drag" when xy:
				Vector3 p = new Vector3(x, y, 0), d = p - Input.mousePosition;
				Input.mousePosition = p;
				UICamera.Drag(null, new Vector2(d.x, d.y));
				Engine.Frame(); return true;
			case "send" when a.Length >= 3:
				Send(go, a[2], a.Skip(3).ToArray()); Engine.Frame(); return true;
			case "key" when a.Length == 2 && Enum.TryParse(a[1], true, out KeyCode k):
				Input.PressKey(k); Engine.Frame(); return true;
			case "show" when a.Length == 1:
				Show(); return true;
		}
		return false;
	}

	// Calls METHOD on the object's scripts as a button's wiring would; text arguments are converted to the parameters.
	static void Send(GameObject go, string name, string[] args)
	{
		foreach (Component comp in go.GetComponents<Component>())
			foreach (MethodInfo m in comp.GetType().GetMethods(All))
			{
				ParameterInfo[] ps = m.GetParameters();
				if (m.Name != name || ps.Length < args.Length || ps.Skip(args.Length).Any(q => !q.IsOptional)) continue;
				object r = m.Invoke(m.IsStatic ? null : comp, ps.Select((q, i) => i < args.Length ? Arg(args[i], q.ParameterType) : q.DefaultValue).ToArray());
				if (m.ReturnType != typeof(void)) _out.AppendLine(name + " = " + r);
				return;
			}
		_out.AppendLine("no method " + name + " on " + PathOf(go.transform));
	}

	static object Arg(string s, Type t)
	{
		float[] f = s.Split(',').Select(v => float.Parse(v, Inv)).ToArray();
		if (t == typeof(Vector2)) return new Vector2(f[0], f[1]);
		if (t == typeof(Vector3)) return new Vector3(f[0], f[1], f[2]);
		return t.IsEnum ? Enum.Parse(t, s, true) : Convert.ChangeType(s, t, Inv);
	}

	static string V(Vector3 v) => string.Format(Inv, "({0:0.0}, {1:0.0}, {2:0.0})", v.x, v.y, v.z);

	static void Show()
	{
		_out.AppendLine("state " + Game.state.currentState.GetType().Name + string.Format(Inv, " time {0:0.00} timeScale {1}", Time.time, Time.timeScale));
		foreach (GameObject r in Engine.roots)
			foreach (UILabel l in r.GetComponentsInChildren<UILabel>().Where(l => l.text != ""))
				_out.AppendLine("label " + PathOf(l.transform) + " \"" + l.text.Replace("\n", "\\n") + "\"");
		AudioSource music = Game.sounds.GetComponent<AudioSource>();
		_out.AppendLine("music " + (music.isPlaying ? music.clip.name : "-") + (Facebook.Unity.FB.isAppActivated ? ", facebook app activated" : ""));
		if (Game.hud.fe.gameObject.activeInHierarchy)
			foreach (MapMission m in Game.hud.fe._mapPanel.mapMissions)
				_out.AppendLine("map " + m.name + (m._lockIcon.gameObject.activeSelf ? " lock icon" : "") + (m._completion.activeSelf ? " complete, stars " + m._stars.Count(x => x.gameObject.activeSelf) : ""));
		LevelComplete lc = Game.hud.levelComplete.GetComponent<LevelComplete>();
		if (lc.gameObject.activeInHierarchy) _out.AppendLine("level complete, stars " + lc._stars.Count(x => x.gameObject.activeSelf));
		Stats s = Game.stats;
		_out.AppendLine(string.Format("pending AMMO {0} KILLS {1} KEY {2} LEVEL {3}", s.GetPendingInventory(InventoryType.AMMO),
			s.GetPendingInventory(InventoryType.KILLS), s.GetPendingInventory(InventoryType.KEY), s.GetInventory(InventoryType.LEVEL)));
		Entity main = Game.gameplay != null ? Game.gameplay._mainEntity : null;
		if (main != null)
			_out.AppendLine("main " + main.name + " " + V(main.position) + (main.chopper != null ? string.Format(Inv, " fuel {0:0.00}", main.chopper.currentFuelPct)
				: main.health != null ? string.Format(Inv, " health {0:0.##}/{1:0.##}", main.health._currentHealth, main.health._initialHealth) : ""));
		UIProgressBar meter = Game.hud.inGameHUD._damageHud;
		if (meter.gameObject.activeInHierarchy) _out.AppendLine(string.Format(Inv, "meter {0:0.00}", meter.value));
		foreach (Entity e in Game.entities.entities)
		{
			Vector3 q = Camera.main != null ? ScreenPos(e.position) : Vector3.zero;
			string sp = Camera.main != null ? string.Format(Inv, " screen {0:0} {1:0}", q.x, q.y) : "";
			_out.AppendLine("entity " + e.name + " " + (e.ai != null ? e.ai._aiType + " " + (e.ai.currentAI != null ? e.ai.currentAI.GetType().Name : "-") : "- -") + " " + V(e.position) + sp);
		}
	}
}
