// Stand-in for Unity's Object: names, destroyed-equals-null, Destroy, Instantiate, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		/// <summary>
		/// Equals is plain reference equality here, so a destroyed object does not equal null,
		/// unlike Unity, whose Equals treats a destroyed object as null just as == does.
		/// </summary>
		public override bool Equals(object o) => base.Equals(o);
		public override int GetHashCode() => base.GetHashCode();

		public static void Destroy(Object obj, float t = 0f) { if (obj is not null) Engine.doomed.Add((obj, Time.now + t)); }
		public static void DestroyImmediate(Object obj) => Engine.Kill(obj);
		public static void DontDestroyOnLoad(Object obj) => Go(obj).transform.root.gameObject.keep = true;
		static GameObject Go(Object o) => o as GameObject ?? ((Component)o).gameObject;

		public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, default);
		public static Object Instantiate(Object original) => Clone(original, null, default);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Clone(original, position, rotation);

		static Object Clone(Object original, Vector3? pos, Quaternion rot)
		{
			GameObject src = Go(original);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = Shell(src, null, map);
			foreach (var p in map.ToArray())
				if (p.Key is Component) CopyFields(p.Key, p.Value, map);
			copy.transform.localPosition = pos ?? src.transform.position;
			copy.transform.localRotation = pos.HasValue ? rot : src.transform.rotation;
			copy.active = src.active || src.transform.root.gameObject.asset;
			Engine.SyncTree(copy);
			return (Object)map[original];
		}

		static GameObject Shell(GameObject s, Transform parent, Dictionary<object, object> map)
		{
			var g = new GameObject(parent is null ? s.name + "(Clone)" : s.name) { active = false, tag = s.tag, layer = s.layer };
			map[s] = g;
			map[s.transform] = g.transform;
			if (parent is not null) { g.active = s.active; g.transform._parent = parent; parent.children.Add(g.transform); }
			foreach (var c in s.comps.ToArray())
				if (c is not Transform) map[c] = g.AddComponent(c.GetType());
			foreach (var ch in s.transform.children.ToArray()) Shell(ch.gameObject, g.transform, map);
			return g;
		}

		// The game's scripts keep only what Unity serializes (public or [SerializeField] fields of serializable types);
		// their other fields keep the values the new instance was built with. Engine and plug-in objects copy every field.
		static void CopyFields(object s, object d, Dictionary<object, object> map)
		{
			bool script = s.GetType().Assembly.GetName().Name == "Assembly-CSharp";
			for (var t = s.GetType(); t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && (!script || (f.IsPublic || f.IsDefined(typeof(SerializeField))) && Serializable(f.FieldType)))
						f.SetValue(d, Copy(f.GetValue(s), map));
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Assembly == typeof(Object).Assembly
				|| t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out var r)) return r;
			if (v is Object || v is Delegate) return v;
			if (v is Coroutine) return null;
			Type t = v.GetType();
			if (v is Array a)
			{
				var n = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var l = (IList)Activator.CreateInstance(t);
				map[v] = l;
				foreach (var x in (IList)v) l.Add(Copy(x, map));
				return l;
			}
			if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return v;
			var o = RuntimeHelpers.GetUninitializedObject(t);
			map[v] = o;
			CopyFields(v, o, map);
			return o;
		}
	}
}
