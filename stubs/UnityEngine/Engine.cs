// Stand-in for the Unity engine's player loop, plus the API the host and tests drive it with.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Inv { internal MonoBehaviour who; internal string name; internal double due; }
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> comps = new List<Component>();
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<Inv> invokes = new List<Inv>();
		internal static List<(Object o, double t)> doomed = new List<(Object, double)>();
		internal static string pending;
		static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static double fixedLag;

		public static Action<string> log = Console.WriteLine;
		public static List<GameObject> roots => objects.FindAll(g => !g.destroyed && g.transform._parent is null && !g.asset);
		public static void RegisterLevel(string name, Action build) => levels[name] = build;
		public static GameObject Prefab(GameObject go)
		{
			go.asset = true;
			foreach (var c in go.GetComponentsInChildren<Component>(true)) c.on = false;
			return go;
		}
		public static GameObject FindPath(string path)
		{
			int i = path.IndexOf('/');
			foreach (var r in roots)
				if (r.name == (i < 0 ? path : path.Substring(0, i)))
				{
					var t = i < 0 ? r.transform : r.transform.Find(path.Substring(i + 1));
					if (t is not null) return t.gameObject;
				}
			return null;
		}

		public static void Reset()
		{
			foreach (var g in objects) { g.destroyed = true; g.comps.ForEach(c => c.destroyed = true); }
			objects.Clear(); comps.Clear(); routines.Clear(); invokes.Clear(); doomed.Clear(); levels.Clear();
			pending = null;
			fixedLag = Time.now = Time.unscaled = 0;
			Time.dt = Time.udt = 0;
			Time.timeScale = 1;
			Time.frames = 0;
			Input.Reset();
			Random.seed = 0;
			PlayerPrefs.cache = null;
		}

		public static void Run(float seconds) { for (int n = (int)Math.Round(seconds * 60); n > 0; n--) Frame(); }
		/// <summary>
		/// Every frame advances exactly 1/60 s of unscaled time, unlike Unity, whose deltaTime
		/// follows the real time between frames.
		/// </summary>
		public static void Frame()
		{
			Time.frames++;
			Time.udt = 1f / 60;
			Time.unscaled += Time.udt;
			Time.dt = Time.udt * Time.timeScale;
			Time.now += Time.dt;
			Input.NextFrame();
			Tick(null);
			for (fixedLag += Time.dt; fixedLag >= Time.fixedDeltaTime - 1e-6; fixedLag -= Time.fixedDeltaTime)
			{
				Time.inFixed = true;
				Tick("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			Tick("Update", true);
			Routines(false);
			foreach (var i in invokes.ToArray())
				if (Time.now >= i.due - 1e-5 && invokes.Remove(i)) Call(i.who, i.name);
			Tick("LateUpdate");
			Routines(true);
			var due = doomed.FindAll(d => d.t <= Time.now + 1e-5);
			doomed.RemoveAll(d => d.t <= Time.now + 1e-5);
			foreach (var d in due) Kill(d.o);
			if (pending != null)
			{
				string n = pending;
				pending = null;
				foreach (var r in roots) if (!r.keep) Kill(r);
				if (levels.TryGetValue(n, out var build)) build(); else Debug.LogError("Level '" + n + "' is not registered");
			}
			Input.down.Clear();
			objects.RemoveAll(g => g.destroyed);
			comps.RemoveAll(c => c.destroyed);
		}

		static void Tick(string method, bool start = false)
		{
			foreach (var c in comps.ToArray())
			{
				if (!c.on || c.destroyed) continue;
				if (!c.started)
				{
					if (method != null && !start) continue;
					c.started = true;
					Call(c, "Start");
					if (!c.on || c.destroyed) continue;
				}
				if (method != null) Call(c, method);
			}
		}

		static void Routines(bool endOfFrame)
		{
			foreach (var co in routines.ToArray())
				if (!co.done && co.Ready(endOfFrame)) co.Step();
			routines.RemoveAll(co => co.done);
		}

		internal static void Sync(Component c)
		{
			if (c.destroyed) return;
			bool run = c.go.running;
			if (run && !c.awoken)
			{
				c.awoken = true;
				Call(c, "Awake");
				run = !c.destroyed && c.go.running;
			}
			bool on = run && (c is not Behaviour b || b.enabled);
			if (on != c.on) { c.on = on; Call(c, on ? "OnEnable" : "OnDisable"); }
			if (!run && c is MonoBehaviour m) m.StopAllCoroutines();
		}
		internal static void SyncTree(GameObject g)
		{
			foreach (var c in g.comps.ToArray()) Sync(c);
			foreach (var ch in g.transform.children.ToArray()) SyncTree(ch.gameObject);
		}

		internal static void Kill(Object o)
		{
			if (o is GameObject g)
			{
				if (g.dying || g.destroyed) return;
				g.dying = true;
				var cs = g.comps.ToArray();
				foreach (var c in cs) Off(c);
				foreach (var c in cs) End(c);
				// A parent counts as gone (== null) while its children are destroyed.
				g.destroyed = true;
				foreach (var c in cs) c.destroyed = true;
				foreach (var ch in g.transform.children.ToArray()) if (ch._parent == g.transform) Kill(ch.gameObject);
				g.transform._parent?.children.Remove(g.transform);
			}
			else if (o is Component c)
			{
				if (c.destroyed || c is Transform) return;
				Off(c);
				End(c);
				c.destroyed = true;
				c.go.comps.Remove(c);
			}
			else if (o is not null) o.destroyed = true;
		}
		static void Off(Component c) { if (c.on) { c.on = false; Call(c, "OnDisable"); } }
		static void End(Component c)
		{
			if (c.awoken) Call(c, "OnDestroy");
			if (c is MonoBehaviour m) { m.StopAllCoroutines(); m.CancelInvoke(); }
		}

		internal static MethodInfo Find(Type t, string n, int args)
		{
			if (methods.TryGetValue((t, n, args), out var m)) return m;
			for (var x = t; x != null && m == null; x = x.BaseType)
				foreach (var mi in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == n && mi.GetParameters().Length == args) m = mi;
			if (m == null && args > 0) m = Find(t, n, 0);
			return methods[(t, n, args)] = m;
		}
		internal static object Call(Component c, string n)
		{
			var m = Find(c.GetType(), n, 0);
			return m == null ? null : Invoke(c, m, null);
		}
		internal static object Invoke(object o, MethodInfo m, object[] a)
		{
			try { return m.Invoke(o, BindingFlags.DoNotWrapExceptions, null, a, null); }
			catch (Exception e) { Fail(e); return null; }
		}
		internal static void Fail(Exception e) => log("Exception: " + e);
	}
}
