// The start: does Unity's part for the game's scripts. It registers the root objects of scenes 0, 1
// and 2 (the blank scene fills the rest), points the client at the server from a setting, loads
// scene 0 and runs frames, and delivers typed input: clicks, text, waits and a print of the screen.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
	/// <summary>Settings: GAME_SERVER (host:port of the server stand-in), CLIENT_PREFS (PlayerPrefs
	/// file), CLIENT_RESOURCES (the src/Resources folder).</summary>
	public static void boot(string server, string prefsPath, string resourcesPath = null)
	{
		EngineHost.Reset();
		EngineHost.ResourcesPath = resourcesPath ?? findResources();
		EngineHost.PrefsPath = prefsPath;
		DomConfig.setServers("https://" + server + "/", server);
		DomConfig.setBundlesUrl("https://" + server + "/bundles");

		EngineHost.RegisterScene(0, Scenes.scene0);
		EngineHost.RegisterScene(1, Scenes.scene1);
		EngineHost.RegisterScene(2, Scenes.scene2);
		EngineHost.LoadFirstScene();
	}

	static string findResources()
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !Directory.Exists(Path.Combine(dir, "src", "Resources")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return dir == null ? "src/Resources" : Path.Combine(dir, "src", "Resources");
	}

	/// <summary>Runs frames for the given seconds of real time.</summary>
	public static void wait(double seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		do
		{
			EngineHost.Frame();
			Thread.Sleep(15);
		} while (DateTime.UtcNow < end);
	}

	/// <summary>Runs frames until the condition holds or the time is up; returns the condition.</summary>
	public static bool waitFor(Func<bool> condition, double seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.UtcNow > end) return false;
			EngineHost.Frame();
			Thread.Sleep(15);
		}
		return true;
	}

	static IEnumerable<Component> live(string typeAndName)
	{
		string[] parts = typeAndName.Split('@');
		foreach (GameObject go in EngineHost.AllObjects())
		{
			if (!go.activeInHierarchy || (parts.Length > 1 && go.name != parts[1].Replace('\u00a0', ' '))) continue;
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c != null && c.GetType().Name == parts[0]) yield return c;
			}
		}
	}

	// The stand-ins' own test hooks: the only static methods a click reaches.
	static readonly string[] standInHooks = { "FB.SetTestLogin" };
	// The engine's messages to a component, which may be private.
	static readonly string[] engineMessages = { "OnMouseDown", "OnMouseUp", "OnMouseUpAsButton", "OnApplicationFocus", "OnApplicationPause" };

	/// <summary>click Type[@objectName] method [args]: calls a public method of a live component, as
	/// a Unity button does.</summary>
	public static object click(string typeAndName, string method, params string[] args)
	{
		Component target = live(typeAndName).FirstOrDefault();
		// With no live component: a stand-in's test hook.
		Type type = target != null ? target.GetType() : standInHooks.Contains(typeAndName + "." + method) ? typeof(DomClient).Assembly.GetType(typeAndName) : null;
		if (type == null) throw new ArgumentException("no live " + typeAndName);
		// A UI event (e.g. Button onClick) is invoked as the event system does; a Unity message the
		// engine sends (e.g. OnMouseUpAsButton) may be private.
		object on = target;
		PropertyInfo ev = type.GetProperty(method);
		if (ev != null && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(ev.PropertyType)) { on = ev.GetValue(target); type = on.GetType(); method = "Invoke"; }
		// A control with no onClick event (e.g. a Toggle, which flips) takes the event system's click.
		else if (ev == null && method == "onClick" && target is UnityEngine.EventSystems.IPointerClickHandler) { ((UnityEngine.EventSystems.IPointerClickHandler)target).OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current)); return null; }
		Func<BindingFlags, MethodInfo> find = flags => type.GetMethods(flags | (on == null ? BindingFlags.Static : BindingFlags.Instance))
			.Where(x => x.Name == method && x.GetParameters().Count(p => !p.IsOptional) <= args.Length && (x.GetParameters().Length > 0 || args.Length == 0))
			.OrderBy(x => x.GetParameters().Length < args.Length).FirstOrDefault();
		MethodInfo m = find(BindingFlags.Public) ?? (engineMessages.Contains(method) ? find(BindingFlags.NonPublic) : null);
		if (m == null) throw new ArgumentException("no method " + method);
		ParameterInfo[] ps = m.GetParameters();
		// The last parameter takes the rest of the line, spaces included (the web page's JSON fragments).
		if (args.Length > ps.Length) args = args.Take(ps.Length - 1).Append(string.Join(" ", args.Skip(ps.Length - 1))).ToArray();
		object[] values = new object[ps.Length];
		for (int n = 0; n < ps.Length; n++)
		{
			values[n] = n < args.Length ? Convert.ChangeType(args[n], ps[n].ParameterType) : ps[n].DefaultValue;
		}
		return m.Invoke(on, values);
	}

	/// <summary>drag Type@object targetObject: the pointer drags that component's object onto where the target
	/// object is on the screen, as the event system sends it (begin, drag, end).</summary>
	public static void drag(string typeAndName, string target)
	{
		Component c = live(typeAndName).FirstOrDefault();
		GameObject to = EngineHost.AllObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == target);
		if (c == null || to == null) throw new ArgumentException("no live " + (c == null ? typeAndName : target));
		UnityEngine.EventSystems.PointerEventData e = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current) { position = Camera.main.WorldToScreenPoint(c.transform.position) };
		((UnityEngine.EventSystems.IBeginDragHandler)c).OnBeginDrag(e);
		e.position = Camera.main.WorldToScreenPoint(to.transform.position);
		((UnityEngine.EventSystems.IDragHandler)c).OnDrag(e);
		((UnityEngine.EventSystems.IEndDragHandler)c).OnEndDrag(e);
	}

	/// <summary>type objectName text: types text into the live InputField on that object.</summary>
	public static void type(string objectName, string text)
	{
		InputField field = live("InputField@" + objectName).FirstOrDefault() as InputField;
		if (field == null) throw new ArgumentException("no live InputField " + objectName);
		field.text = text;
		field.onEndEdit.Invoke(text);
	}

	static string path(Transform t)
	{
		return t.parent == null ? t.name : path(t.parent) + "/" + t.name;
	}

	/// <summary>What the screen shows: the text of each active Text component, with its object's path.</summary>
	public static string screen()
	{
		StringBuilder sb = new StringBuilder();
		foreach (GameObject go in EngineHost.AllObjects())
		{
			Text text = go.GetComponent<Text>();
			if (go.activeInHierarchy && text != null && text.enabled && !string.IsNullOrEmpty(text.text))
			{
				sb.Append(path(go.transform)).Append(": ").Append(text.text.Replace("\n", " / ")).Append('\n');
			}
		}
		return sb.ToString();
	}

	/// <summary>Carries out one typed command; returns false on quit.</summary>
	public static bool command(string line)
	{
		// An object name with spaces is written in quotes: click Card@"Card: copper.5." clickButton
		System.Text.RegularExpressions.Match quoted = System.Text.RegularExpressions.Regex.Match(line, "@\"([^\"]*)\"");
		if (quoted.Success) line = line.Replace(quoted.Value, "@" + quoted.Groups[1].Value.Replace(' ', '\u00a0'));
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		try
		{
			switch (words[0])
			{
				case "click":
					string[] rest = words.Length > 2 ? words[2].Split(' ', StringSplitOptions.RemoveEmptyEntries) : new string[] { };
					object value = click(words[1], rest.Length > 0 ? rest[0] : "onClick", rest.Skip(1).ToArray());
					if (value != null) Console.WriteLine("= " + value);
					break;
				case "type": type(words[1], words.Length > 2 ? words[2] : ""); break;
				case "drag": drag(words[1], words[2]); break;
				case "wait": wait(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)); break;
				case "screen": Console.Write("--- screen\n" + screen() + "---\n"); break;
				case "quit": return false;
				default: Console.WriteLine("commands: click Type[@object] method [args] | type object text | drag Type@object target | wait seconds | screen | quit"); break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("! " + (e.InnerException ?? e).Message);
		}
		return true;
	}

	public static int Main(string[] args)
	{
		boot(Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:8443",
			Environment.GetEnvironmentVariable("CLIENT_PREFS") ?? "playerprefs.json",
			Environment.GetEnvironmentVariable("CLIENT_RESOURCES"));
		BlockingCollection<string> input = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) input.Add(line);
			input.Add("quit");
		}) { IsBackground = true }.Start();
		while (true)
		{
			string line;
			while (input.TryTake(out line))
			{
				if (!command(line)) return 0;
			}
			EngineHost.Frame();
			Thread.Sleep(15);
		}
	}
}
