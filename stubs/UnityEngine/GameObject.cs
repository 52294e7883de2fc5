// Stand-in for Unity's GameObject: components, activation, the GetComponent family, SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, asset, keep, dying;
		Transform t;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			comps.Add(t = new Transform { go = this });
		}

		public Transform transform => t;
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (t._parent is null || t._parent.gameObject.activeInHierarchy);
		internal bool running => activeInHierarchy && !t.root.gameObject.asset;

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			comps.Add(c);
			Engine.comps.Add(c);
			Engine.Sync(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);
		public T[] GetComponents<T>() => comps.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var r = new List<T>();
			Collect(r, includeInactive);
			return r.ToArray();
		}
		void Collect<T>(List<T> r, bool inactive)
		{
			if (!inactive && !activeInHierarchy && !t.root.gameObject.asset) return;
			r.AddRange(comps.OfType<T>());
			foreach (var ch in t.children) ch.gameObject.Collect(r, inactive);
		}
		public T GetComponentInParent<T>()
		{
			for (var p = t; p is not null; p = p._parent)
				if (p.gameObject.activeInHierarchy || p.root.gameObject.asset)
					foreach (var c in p.gameObject.comps) if (c is T x) return x;
			return default;
		}

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		/// <summary>
		/// Receivers are called whatever the object's active state, unlike Unity, which sends no
		/// message to an inactive object.
		/// </summary>
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool got = false;
			foreach (var c in comps.ToArray())
			{
				var m = Engine.Find(c.GetType(), methodName, value == null ? 0 : 1);
				if (m == null) continue;
				got = true;
				Engine.Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
