// Stand-in for the Unity engine: serialized fields — the blank scene's default values and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Serialization
	{
		// Nesting limit for project components made to fill fields. Filling ends anyway, as a type already
		// in the tree or the scene is reused; the limit only bounds long chains of new types.
		const int MaxDepth = 6;
		static readonly Assembly engineAssembly = typeof(Object).Assembly;
		[ThreadStatic] static int fillDepth;

		// Engine types whose fields are bookkeeping, not serialized state.
		static bool IsBookkeeping(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(Transform) || t == typeof(RectTransform);
		}

		// ---- field lists (cached per type) ----
		sealed class FieldSet
		{
			public FieldInfo[] project;   // serialized fields declared in the project's classes
			public FieldInfo[] engine;    // state fields declared in the stand-in's own classes
		}
		static readonly Dictionary<Type, FieldSet> fieldCache = new Dictionary<Type, FieldSet>();

		static FieldSet Fields(Type type)
		{
			FieldSet set;
			if (fieldCache.TryGetValue(type, out set)) return set;
			List<FieldInfo> project = new List<FieldInfo>(), engine = new List<FieldInfo>();
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (IsBookkeeping(t)) continue;
				foreach (FieldInfo f in t.GetFields(flags))
				{
					if (f.IsLiteral || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (t.Assembly == engineAssembly) engine.Add(f);
					else if (IsSerialized(f)) project.Add(f);
				}
			}
			set = new FieldSet { project = project.ToArray(), engine = engine.ToArray() };
			fieldCache[type] = set;
			return set;
		}

		static bool IsSerialized(FieldInfo f)
		{
			return !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		// ---- blank scene ----
		// Gives every null serialized field of a project component a blank value, as Unity fills them from a
		// scene: "" for a string, empty arrays and lists, a child object for a GameObject or a component
		// (a project component's live instance where there is one), a placeholder for art.
		internal static void Fill(Component c)
		{
			FieldInfo[] fields = Fields(c.GetType()).project;
			if (fields.Length == 0) return;
			fillDepth++;
			// Two fields of one component hold two objects, as a scene's would.
			HashSet<object> held = new HashSet<object>();
			try
			{
				foreach (FieldInfo f in fields)
				{
					object cur = f.GetValue(c);
					if (cur != null && !(cur is Object && ((Object)cur).destroyed)) { held.Add(cur); continue; }
					object v = Blank(f.FieldType, f.Name, c.m_go, held);
					if (v != null) { f.SetValue(c, v); held.Add(v); }
				}
			}
			finally { fillDepth--; }
		}

		static object Blank(Type type, string name, GameObject owner, HashSet<object> held)
		{
			if (type == typeof(string)) return "";
			if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
			if (type == typeof(GameObject)) return NewChild(owner, name);
			if (type == typeof(Transform) || type == typeof(RectTransform)) return NewChild(owner, name).transform;
			if (typeof(Component).IsAssignableFrom(type))
			{
				if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
				if (type.Assembly != engineAssembly)
				{
					Component live = FindInTree(owner.transform.root, type) ?? Engine.FindLiveExact(type);
					if (live != null && !held.Contains(live)) return live;
					if (fillDepth >= MaxDepth) return null;
				}
				return Engine.AddComponent(NewChild(owner, name), type, true);
			}
			if (IsArt(type)) return Placeholder(type, name);
			return null;
		}

		// An instance of exactly this type in the object's own hierarchy (a prefab's own parts come first).
		static Component FindInTree(Transform t, Type type)
		{
			foreach (Component c in t.m_go.comps) if (!c.destroyed && c.GetType() == type) return c;
			foreach (Transform child in t.children)
			{
				Component found = FindInTree(child, type);
				if (found != null) return found;
			}
			return null;
		}

		static bool IsArt(Type t)
		{
			return typeof(Sprite).IsAssignableFrom(t) || typeof(Texture).IsAssignableFrom(t) || typeof(Material).IsAssignableFrom(t)
				|| typeof(GUISkin).IsAssignableFrom(t);
		}

		// A blank art object (sprite, texture, material, skin), named as asked.
		internal static Object Placeholder(Type type, string name)
		{
			if (type.IsAbstract || type == typeof(Object)) return null;
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		static GameObject NewChild(GameObject owner, string name)
		{
			GameObject go = new GameObject(name, owner.template);
			go.transform.SetParent(owner.transform, false);
			return go;
		}

		// ---- Instantiate ----
		// Clones the hierarchy (objects and components), then copies the field values with references into
		// the cloned hierarchy remapped. No lifecycle runs here.
		internal static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneObjects(src, null, map, pairs);
			foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
			return root;
		}

		static GameObject CloneObjects(GameObject src, Transform parent, Dictionary<Object, Object> map,
			List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(src.name, false);
			go.m_active = src.m_active;
			go.tag = src.tag;
			go.layer = src.layer;
			map[src] = go;
			RectTransform st = src.m_transform, dt = go.m_transform;
			map[st] = dt;
			dt.m_localPosition = st.m_localPosition;
			dt.m_localRotation = st.m_localRotation;
			dt.m_localScale = st.m_localScale;
			dt.m_sizeDelta = st.m_sizeDelta;
			dt.anchorMin = st.anchorMin;
			dt.anchorMax = st.anchorMax;
			dt.pivot = st.pivot;
			if (parent != null) { dt.m_parent = parent; parent.children.Add(dt); }
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				Engine.Attach(go, copy);
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)copy).m_enabled = b.m_enabled;
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in src.m_transform.children)
				if (!child.m_go.destroyed) CloneObjects(child.m_go, dt, map, pairs);
			return go;
		}

		static readonly object Skip = new object();

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			FieldSet set = Fields(src.GetType());
			foreach (FieldInfo f in set.engine)
			{
				object v = Copy(f.GetValue(src), map, true, 0);
				if (v != Skip) f.SetValue(dst, v);
			}
			foreach (FieldInfo f in set.project)
			{
				object v = Copy(f.GetValue(src), map, false, 0);
				if (v != Skip) f.SetValue(dst, v);
			}
		}

		// Copy of one serialized value: objects remapped into the clone, collections and [Serializable]
		// classes copied, events fresh. Values Unity would not serialize are skipped (engine state is shared).
		static object Copy(object v, Dictionary<Object, Object> map, bool engineField, int depth)
		{
			if (v == null) return null;
			Type t = v.GetType();
			Object o = v as Object;
			if (o != null)
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Events.UnityEventBase) return Activator.CreateInstance(t, true);
			if (depth > 6) return engineField ? v : Skip;
			Array arr = v as Array;
			if (arr != null)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					object e = Copy(arr.GetValue(i), map, engineField, depth + 1);
					copy.SetValue(e == Skip ? null : e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v)
				{
					object c = Copy(e, map, engineField, depth + 1);
					list.Add(c == Skip ? null : c);
				}
				return list;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != engineAssembly && t.Namespace != "System"
				&& !typeof(Delegate).IsAssignableFrom(t))
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); }
				catch (MissingMethodException) { copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
				foreach (FieldInfo f in Fields(t).project)
				{
					object e = Copy(f.GetValue(v), map, false, depth + 1);
					if (e != Skip) f.SetValue(copy, e);
				}
				return copy;
			}
			return engineField ? v : Skip;
		}

		// Instantiate of an asset that is not a GameObject or component (sprite, texture, text asset...).
		internal static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = original.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(flags))
					if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(copy, f.GetValue(original));
			copy.destroyed = false;
			return copy;
		}
	}
}
