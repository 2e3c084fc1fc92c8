// Replacement for the iTween tweening library (value tweens only): ValueTo adds an iTween component
// to the target object; its Update runs the tween on Time.time, calls the "onupdate" method by name
// with the eased value between "from" and "to" (float, Vector2, Vector3 or Color) each frame and, at
// the end, the "oncomplete" method (with "oncompleteparams" if given), on the objects named by
// "onupdatetarget"/"oncompletetarget" or on the target. Methods are found like SendMessage: by name on
// every MonoBehaviour of that object (a missing method is skipped). Also: "delay", "time" (default 1),
// "easetype" (EaseType or its name; default easeOutExpo) and "name" (for StopByName).
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc,
		linear,
		easeInBounce, easeOutBounce, easeInOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic
	}

	private string pName;
	private object pFrom;
	private object pTo;
	private float pStart;
	private float pDuration;
	private string pShape;      // Quad, Cubic, ... ; null = linear
	private int pMode;          // 0 in, 1 out, 2 in-out
	private string pOnUpdate;
	private GameObject pOnUpdateTarget;
	private string pOnComplete;
	private GameObject pOnCompleteTarget;
	private object pOnCompleteParams;
	private bool pHasCompleteParams;
	private bool pStopped;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("iTween.Hash: an odd number of arguments (name/value pairs expected)");
			return table;
		}
		for (int i = 0; i < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	// Nothing to prepare in advance here.
	public static void Init(GameObject target)
	{
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		if (target == null || args == null) return;
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args) a[e.Key.ToString().ToLowerInvariant()] = e.Value;
		if (!a.ContainsKey("from") || !a.ContainsKey("to") || !a.ContainsKey("onupdate"))
		{
			Debug.LogError("iTween.ValueTo needs \"from\", \"to\" and \"onupdate\"");
			return;
		}
		target.AddComponent<iTween>().setUp(a);
	}

	public static void Stop(GameObject target)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>()) t.stop();
	}

	public static void StopByName(GameObject target, string name)
	{
		if (target == null) return;
		foreach (iTween t in target.GetComponents<iTween>())
			if (t.pName == name) t.stop();
	}

	private void setUp(Hashtable a)
	{
		pName = a["name"] as string;
		pFrom = a["from"];
		pTo = a["to"];
		pDuration = a.ContainsKey("time") ? Convert.ToSingle(a["time"]) : 1f;
		pStart = Time.time + (a.ContainsKey("delay") ? Convert.ToSingle(a["delay"]) : 0f);
		pOnUpdate = a["onupdate"] as string;
		pOnUpdateTarget = (a["onupdatetarget"] as GameObject) ?? gameObject;
		pOnComplete = a["oncomplete"] as string;
		pOnCompleteTarget = (a["oncompletetarget"] as GameObject) ?? gameObject;
		pHasCompleteParams = a.ContainsKey("oncompleteparams");
		pOnCompleteParams = a["oncompleteparams"];

		EaseType ease = EaseType.easeOutExpo;
		object e = a["easetype"];
		if (e is EaseType) ease = (EaseType)e;
		else if (e is string && !Enum.TryParse((string)e, true, out ease)) ease = EaseType.linear;
		string n = ease.ToString();
		if (n.StartsWith("easeInOut")) { pMode = 2; pShape = n.Substring(9); }
		else if (n.StartsWith("easeIn")) { pMode = 0; pShape = n.Substring(6); }
		else if (n.StartsWith("easeOut")) { pMode = 1; pShape = n.Substring(7); }
		else pShape = null;
	}

	private void stop()
	{
		pStopped = true;
		Destroy(this);
	}

	void Update()
	{
		if (pStopped || Time.time < pStart) return;
		float t = pDuration <= 0f ? 1f : Mathf.Clamp01((Time.time - pStart) / pDuration);
		send(pOnUpdateTarget, pOnUpdate, interpolate(ease(t)), true);
		if (t < 1f || pStopped) return;
		pStopped = true;
		Destroy(this);
		if (!string.IsNullOrEmpty(pOnComplete))
			send(pOnCompleteTarget, pOnComplete, pOnCompleteParams, pHasCompleteParams);
	}

	private object interpolate(float k)
	{
		if (pFrom is Vector3 && pTo is Vector3)
		{
			Vector3 f = (Vector3)pFrom, to = (Vector3)pTo;
			return new Vector3(f.x + (to.x - f.x) * k, f.y + (to.y - f.y) * k, f.z + (to.z - f.z) * k);
		}
		if (pFrom is Vector2 && pTo is Vector2)
		{
			Vector2 f = (Vector2)pFrom, to = (Vector2)pTo;
			return new Vector2(f.x + (to.x - f.x) * k, f.y + (to.y - f.y) * k);
		}
		if (pFrom is Color && pTo is Color)
		{
			Color f = (Color)pFrom, to = (Color)pTo;
			return new Color(f.r + (to.r - f.r) * k, f.g + (to.g - f.g) * k, f.b + (to.b - f.b) * k, f.a + (to.a - f.a) * k);
		}
		float from = Convert.ToSingle(pFrom), end = Convert.ToSingle(pTo);
		return from + (end - from) * k;
	}

	// Progress t (0..1) through the ease curve; out and in-out are made from the "in" curve.
	private float ease(float t)
	{
		if (pShape == null) return t;
		if (pMode == 0) return easeIn(t);
		if (pMode == 1) return 1f - easeIn(1f - t);
		return t < 0.5f ? easeIn(2f * t) / 2f : 1f - easeIn(2f - 2f * t) / 2f;
	}

	private float easeIn(float t)
	{
		switch (pShape)
		{
			case "Quad": return t * t;
			case "Cubic": return t * t * t;
			case "Quart": return t * t * t * t;
			case "Quint": return t * t * t * t * t;
			case "Sine": return 1f - (float)Math.Cos(t * Math.PI / 2.0);
			case "Expo": return t <= 0f ? 0f : (float)Math.Pow(2.0, 10.0 * (t - 1.0));
			case "Circ": return 1f - (float)Math.Sqrt(Math.Max(0.0, 1.0 - t * t));
			case "Back": return t * t * (2.70158f * t - 1.70158f);
			case "Bounce": return 1f - bounceOut(1f - t);
			case "Elastic":
				if (t <= 0f || t >= 1f) return t;
				return -(float)(Math.Pow(2.0, 10.0 * (t - 1.0)) * Math.Sin((t - 1.075) * 2.0 * Math.PI / 0.3));
			default: return t;
		}
	}

	private static float bounceOut(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}

	// SendMessage-like: every MonoBehaviour on the object (tweens aside) with a method of that name gets the call.
	private static void send(GameObject target, string method, object value, bool hasValue)
	{
		if (target == null || string.IsNullOrEmpty(method)) return;
		foreach (MonoBehaviour mb in target.GetComponents<MonoBehaviour>())
		{
			if (mb == null || mb is iTween) continue;
			MethodInfo m = findMethod(mb.GetType(), method, hasValue);
			if (m == null) continue;
			ParameterInfo[] ps = m.GetParameters();
			object[] callArgs = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				object v = value;
				if (!hasValue || v == null) v = pt.IsValueType && Nullable.GetUnderlyingType(pt) == null ? Activator.CreateInstance(pt) : null;
				else if (!pt.IsInstanceOfType(v) && v is IConvertible && typeof(IConvertible).IsAssignableFrom(Nullable.GetUnderlyingType(pt) ?? pt))
					v = Convert.ChangeType(v, Nullable.GetUnderlyingType(pt) ?? pt);
				callArgs = new object[] { v };
			}
			try
			{
				m.Invoke(mb, callArgs);
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw();
			}
		}
	}

	// Prefers the one-parameter method when a value is sent, else the parameterless one.
	private static MethodInfo findMethod(Type type, string name, bool hasValue)
	{
		MethodInfo none = null, one = null;
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != name) continue;
				int n = m.GetParameters().Length;
				if (n == 0 && none == null) none = m;
				else if (n == 1 && one == null) one = m;
			}
		}
		return hasValue ? (one ?? none) : (none ?? one);
	}
}
