// Stand-in for the Unity engine: the object registry, component lifecycle, frame loop and scenes, plus EngineHost.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
	// The driver: the only API here that Unity does not have. The start program and the tests use it.
	public static class EngineHost
	{
		public static string ResourcesPath;   // folder Resources.Load reads (src/Resources)
		public static string PrefsPath;       // file in which PlayerPrefs are kept (JSON); null = in memory

		// build() creates the scene's root objects; it runs each time that scene loads.
		public static void RegisterScene(int index, Action build) { Engine.scenes[index] = build; }
		// SceneManager.LoadScene(0), done at once (nothing else runs until the first Frame()).
		public static void LoadFirstScene() { Engine.LoadScene(0, null); Engine.ProcessSceneLoads(false); }
		public static void Frame() { Engine.Frame(); }
		public static void Reset() { Engine.Reset(); }
		public static IEnumerable<GameObject> AllObjects() { return Engine.LiveObjects(); }
	}

	internal static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();       // live scene objects
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly Queue<KeyValuePair<int, AsyncOperation>> pendingLoads = new Queue<KeyValuePair<int, AsyncOperation>>();
		internal static int loadedLevel;
		internal static int frameCount;
		static Stopwatch clock = Stopwatch.StartNew();
		static double lastFrameTime;

		internal static double Now { get { return clock.Elapsed.TotalSeconds; } }

		// ---- registry ----
		internal static void Register(GameObject go) { if (!go.template) objects.Add(go); }

		internal static bool IsLive(GameObject go) { return !ReferenceEquals(go, null) && !go.template && !go.destroyed; }

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
		}

		// Components (or GameObjects) of the type on active live objects, in creation order.
		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (Component c in go.comps.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// The live instance of exactly this type, active or not (for the blank scene).
		internal static Component FindLiveExact(Type type)
		{
			foreach (GameObject go in objects)
				if (!go.destroyed)
					foreach (Component c in go.comps)
						if (!c.destroyed && c.GetType() == type) return c;
			return null;
		}

		internal static GameObject FindByName(string name)
		{
			if (name == null) return null;
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in LiveObjects())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
				Transform t = go.transform;
				bool ok = true;
				for (int i = parts.Length - 2; i >= 0 && ok; i--)
				{
					t = t.m_parent;
					ok = t != null && t.m_go.name == parts[i];
				}
				if (ok && (!name.StartsWith("/") || t.m_parent == null)) return go;
			}
			return null;
		}

		// ---- components and lifecycle ----
		internal static Component AddComponent(GameObject go, Type type, bool fill)
		{
			if (ReferenceEquals(go, null) || go.destroyed) throw new MissingReferenceException("The GameObject has been destroyed.");
			if (type == typeof(Transform) || type == typeof(RectTransform)) return go.m_transform;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: " + type + " is not a concrete component type");
				return null;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (rc.m_Type0 != null && go.GetComponent(rc.m_Type0) == null) AddComponent(go, rc.m_Type0, fill);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(go, c);
			if (fill) Serialization.Fill(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.template && go.activeInHierarchy) Wake(mb);
			return c;
		}

		internal static void Attach(GameObject go, Component c)
		{
			c.m_go = go;
			go.comps.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !go.template) behaviours.Add(mb);
		}

		// Awake (once) and OnEnable, when the object is active in the hierarchy.
		internal static void Wake(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.m_go.activeInHierarchy) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake");
			}
			if (mb.m_enabled && !mb.enabledCalled && !mb.destroyed && mb.m_go.activeInHierarchy)
			{
				mb.enabledCalled = true;
				Send(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.enabledCalled) return;
			mb.enabledCalled = false;
			Send(mb, "OnDisable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.template || go.destroyed) return;
			Visit(go, nowActive);
		}

		static void Visit(GameObject go, bool nowActive)
		{
			foreach (Component c in go.comps.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed) continue;
				if (nowActive) Wake(mb);
				else { Disable(mb); Scheduler.StopAll(mb); }
			}
			foreach (Transform child in go.m_transform.children.ToArray())
				if (child.m_go.m_active && !child.m_go.destroyed) Visit(child.m_go, nowActive);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.destroyed || !IsLive(mb.m_go) || !mb.m_go.activeInHierarchy) return;
			if (b.m_enabled) Wake(mb);
			else Disable(mb);
		}

		// ---- destroy ----
		internal static void Destroy(Object obj, bool immediate)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (immediate) DestroyNow(obj);
			else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go != null) { DestroyTree(go, true); return; }
			if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				Kill(c);
				if (!ReferenceEquals(c.m_go, null)) c.m_go.comps.Remove(c);
				return;
			}
			obj.destroyed = true;
		}

		static void Kill(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && !mb.destroyed)
			{
				Disable(mb);
				if (mb.awoken) Send(mb, "OnDestroy");
				Scheduler.StopAll(mb);
			}
			c.destroyed = true;
		}

		static void DestroyTree(GameObject go, bool detach)
		{
			if (go.destroyed) return;
			Transform t = go.m_transform;
			if (detach && t.m_parent != null) { t.m_parent.children.Remove(t); t.m_parent = null; }
			foreach (Component c in go.comps.ToArray()) if (!(c is Transform)) Kill(c);
			foreach (Transform child in t.children.ToArray()) DestroyTree(child.m_go, false);
			t.destroyed = true;
			go.destroyed = true;
		}

		static void FlushDestroys()
		{
			for (int guard = 0; pendingDestroy.Count > 0 && guard < 100; guard++)
			{
				Object[] list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in list) DestroyNow(o);
			}
			objects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (go == null && c != null) go = c.gameObject;
			// Any object, root or child, is marked here, and a scene load then detaches a marked
			// child to the root so that it survives. Unity keeps only root objects (or components
			// on roots) and just logs a warning for a child.
			if (go != null) go.persistent = true;
		}

		// ---- messages ----
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		static readonly object[] noArgs = new object[0];

		static MethodInfo FindMessage(Type type, string name, int argCount)
		{
			Dictionary<string, MethodInfo> byName;
			if (!messageCache.TryGetValue(type, out byName)) messageCache[type] = byName = new Dictionary<string, MethodInfo>();
			string key = name + "/" + argCount;
			MethodInfo found;
			if (byName.TryGetValue(key, out found)) return found;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argCount) { found = m; break; }
			byName[key] = found;
			return found;
		}

		internal static void Send(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = FindMessage(mb.GetType(), name, args.Length);
			if (m == null && args.Length > 0) { m = FindMessage(mb.GetType(), name, 0); args = noArgs; }
			if (m == null) return;
			try
			{
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null) Scheduler.Start(mb, routine, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		}

		static void Each(string message, bool startedOnly)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && (mb.started || !startedOnly) && mb.isActiveAndEnabled) Send(mb, message);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 20; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (mb.started || mb.destroyed || !mb.awoken || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					any = true;
					Send(mb, "Start");
				}
				if (!any) break;
			}
		}

		// ---- frame ----
		internal static void Frame()
		{
			frameCount++;
			double now = Now;
			Time.s_deltaTime = (float)(now - lastFrameTime);
			Time.s_time = (float)now;
			lastFrameTime = now;

			ProcessSceneLoads(true);
			RunStarts();
			// FixedUpdate and WaitForFixedUpdate run exactly once per Frame call here, however
			// much time has passed. Unity steps them on a fixed timestep, so one frame may run
			// them zero times or several times.
			Each("FixedUpdate", true);
			Scheduler.Resume(Scheduler.Phase.Fixed);
			Each("Update", true);
			Scheduler.Resume(Scheduler.Phase.Normal);
			Each("LateUpdate", true);
			Scheduler.Resume(Scheduler.Phase.EndOfFrame);
			FlushDestroys();
		}

		// ---- scenes ----
		internal static void LoadScene(int index, AsyncOperation op)
		{
			pendingLoads.Enqueue(new KeyValuePair<int, AsyncOperation>(index, op));
		}

		internal static void ProcessSceneLoads(bool sendLoaded)
		{
			for (int guard = 0; pendingLoads.Count > 0 && guard < 10; guard++)
			{
				KeyValuePair<int, AsyncOperation> load = pendingLoads.Dequeue();
				Action build;
				if (!scenes.TryGetValue(load.Key, out build))
				{
					Debug.LogError("Scene with build index " + load.Key + " couldn't be loaded (not registered)");
				}
				else
				{
					foreach (GameObject go in LiveObjects())
					{
						if (go.destroyed || go.transform.m_parent != null || go.persistent) continue;
						foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
							if (t.m_go.persistent && t.m_go != go) t.SetParent(null, true);
						DestroyTree(go, true);
					}
					FlushDestroys();
					loadedLevel = load.Key;
					try { build(); }
					catch (Exception e) { Debug.LogException(e); }
					if (sendLoaded)
						foreach (MonoBehaviour mb in behaviours.ToArray())
							if (!mb.destroyed) Send(mb, "OnLevelWasLoaded", load.Key);
				}
				if (load.Value != null) { load.Value.m_progress = 1f; load.Value.m_isDone = true; }
			}
		}

		internal static void Reset()
		{
			pendingLoads.Clear();
			foreach (GameObject go in LiveObjects())
				if (!go.destroyed && go.transform.m_parent == null) DestroyTree(go, true);
			pendingDestroy.Clear();
			objects.Clear();
			behaviours.Clear();
			scenes.Clear();
			Scheduler.Clear();
			Resources.ClearCache();
			PlayerPrefs.Unload();
			Camera.s_default = null;
			loadedLevel = 0;
			frameCount = 0;
			clock = Stopwatch.StartNew();
			lastFrameTime = 0;
			Time.s_time = 0f;
			Time.s_deltaTime = 0f;
		}

		// ---- Instantiate ----
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (ReferenceEquals(original, null) || original.destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if (srcGo == null && srcComp != null) srcGo = srcComp.m_go;
			if (srcGo == null)
			{
				Object copy = Serialization.CloneAsset(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = Serialization.CloneTree(srcGo, map);
			// The blank-scene rule again for what is still null or points at a destroyed object.
			foreach (Component c in clone.GetComponentsInChildren<Component>(true)) Serialization.Fill(c);
			clone.name = srcGo.name + "(Clone)";
			if (position.HasValue) clone.transform.m_localPosition = position.Value;
			if (rotation.HasValue) clone.transform.m_localRotation = rotation.Value;
			if (clone.activeInHierarchy) Visit(clone, true);
			return srcComp != null ? map[srcComp] : clone;
		}
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}
}
