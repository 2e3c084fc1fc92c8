// Stand-in for the Unity engine: Time, Debug, Application, Screen, Input, SystemInfo, cameras, canvases, colliders and IMGUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_time, s_deltaTime;
		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine("[Unity] " + message); }
		public static void LogError(object message) { Console.WriteLine("[Unity error] " + message); }
		public static void LogException(Exception exception) { Console.WriteLine("[Unity exception] " + exception); }
	}

	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static int levelCount { get { return Engine.scenes.Count; } }
		/// <summary>
		/// Quit, OpenURL and ExternalCall only write a log line here. Unity quits the player, opens
		/// the URL in the browser and calls the web page's script.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }
		public static void ExternalCall(string functionName, params object[] args)
		{
			Debug.Log("Application.ExternalCall " + functionName + "(" + string.Join(", ", args) + ")");
		}
		/// <summary>
		/// Empty body: no file is written, where Unity saves a screenshot.
		/// </summary>
		public static void CaptureScreenshot(string filename) { }
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080 and 96 dpi, where Unity reports the real display.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static Resolution currentResolution
		{
			get { return new Resolution { width = 1920, height = 1080 }; }
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		RightShift = 303, LeftShift = 304,
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	// No keyboard or touch screen here: no key is down and there are no touches.
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetKeyDown(string name) { return false; }
		public static bool GetKey(KeyCode key) { return false; }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	public static class SystemInfo
	{
		// Stable per machine and user, like Unity's.
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] h = System.Security.Cryptography.SHA1.HashData(
					System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(h).ToLowerInvariant();
			}
		}
	}

	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public sealed class Camera : Behaviour
	{
		internal static Camera s_default;
		public float depth { get; set; }
		public RenderTexture targetTexture { get; set; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// The first enabled live camera tagged "MainCamera", else a hidden default camera.
		public static Camera main
		{
			get
			{
				// Unity gives null when no enabled camera is tagged MainCamera. This stub instead
				// creates one, orthographic at z -10, so main is never null.
				foreach (Object o in Engine.FindObjects(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.tag == "MainCamera") return c;
				}
				if (s_default == null)
				{
					GameObject go = new GameObject("Main Camera", true);
					go.tag = "MainCamera";
					s_default = (Camera)Engine.AddComponent(go, typeof(Camera), false);
					s_default.orthographic = true;
					go.transform.position = new Vector3(0f, 0f, -10f);
				}
				return s_default;
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// Always maps as an unrotated orthographic camera, even when orthographic is false,
			// unlike Unity. For example, size 5 gives h 10 and w about 17.78, so screen point
			// (1920, 1080) lands 8.89 right of and 5 above the camera.
			float h = orthographicSize * 2f, w = h * aspect;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x / Screen.width - 0.5f) * w, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float h = orthographicSize * 2f, w = h * aspect;
			Vector3 c = transform.position;
			return new Vector3(((p.x - c.x) / w + 0.5f) * Screen.width, ((p.y - c.y) / h + 0.5f) * Screen.height, p.z - c.z);
		}
		public void Render() { }
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
		public RenderMode renderMode { get; set; }
	}

	public sealed class CanvasGroup : Component
	{
		public float alpha { get; set; } = 1f;
		public bool blocksRaycasts { get; set; } = true;
		public bool interactable { get; set; } = true;
	}

	public sealed class CanvasRenderer : Component { }

	public class Renderer : Component
	{
		Material m_material;
		public Material material
		{
			get { return m_material ?? (m_material = new Material { name = "Default-Material" }); }
			set { m_material = value; }
		}
	}

	public class Collider2D : Behaviour
	{
		public Vector2 offset { get; set; }
		internal virtual Vector2 Size { get { return Vector2.zero; } }
		public Bounds bounds
		{
			get
			{
				// Rotation is ignored here, while Unity's bounds enclose the rotated shape.
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position + (Vector3)offset, new Vector3(Size.x * s.x, Size.y * s.y, 0f));
			}
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2 Size { get { return size; } }
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points { get; set; } = new Vector2[0];
		internal override Vector2 Size
		{
			get
			{
				// Only the width and height spanned by the points are used, and the bounds stay
				// centred on position plus offset rather than on the points, unlike Unity.
				if (points.Length == 0) return Vector2.zero;
				float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
				foreach (Vector2 p in points)
				{
					x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
				}
				return new Vector2(x1 - x0, y1 - y0);
			}
		}
	}

	public sealed class Animator : Behaviour
	{
		public void Play(int stateNameHash) { }
		public void Play(string stateName) { }
	}

	public sealed class ParticleSystem : Component
	{
		public bool loop { get; set; } = true;
		public void Play() { }
	}

	public static class RectTransformUtility
	{
		/// <summary>
		/// Returns the rect unchanged, where Unity snaps it to whole pixels.
		/// </summary>
		public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) { return rectTransform.rect; }
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	public enum TextAnchor
	{
		UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight
	}

	// IMGUI: only two debug components use it, and OnGUI is never sent here. Calls return their input.
	public sealed class GUIStyle
	{
		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public sealed class GUISkin : Object
	{
		public GUIStyle GetStyle(string styleName) { return new GUIStyle { name = styleName }; }
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUI
	{
		public static Color color { get; set; } = Color.white;
		public static GUISkin skin { get; set; } = new GUISkin { name = "DefaultSkin" };
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static void Box(Rect position, string text) { }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static string TextArea(Rect position, string text, int maxLength) { return text; }
	}

	public static class GUILayout
	{
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// The switch happens at the start of the next frame, as in Unity.
		public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex, null); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadScene(sceneBuildIndex, op);
			return op;
		}
	}
}
