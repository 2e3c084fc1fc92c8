// Stand-in for the Unity engine: UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.UI (controls as plain state holders) and BlurOptimized.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	/// <summary>
	/// Models events, the event system and UI controls as plain state: events keep listener lists,
	/// each control stores its value and fires its event when the value changes, toggles in one
	/// group turn each other off, and a scroll rect moves its content by its scrollbar's value;
	/// nothing is drawn or hit.
	/// </summary>
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		internal readonly List<Delegate> listeners = new List<Delegate>();
		public void RemoveAllListeners() { listeners.Clear(); }
	}

	// Listeners run in the order they were added; a listener added or removed during Invoke takes effect next time.
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		public void Invoke() { foreach (Delegate d in listeners.ToArray()) ((UnityAction)d)(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void Invoke(T0 arg0) { foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		public GameObject selectedObject
		{
			get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
			set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		static EventSystem s_current, s_default;
		GameObject m_selected;

		// The first active live EventSystem, else a hidden default one.
		public static EventSystem current
		{
			get
			{
				if (s_current != null && s_current.isActiveAndEnabled) return s_current;
				s_current = FindObjectOfType<EventSystem>();
				if (s_current != null) return s_current;
				// Unity's EventSystem.current is null when no EventSystem is active; this stub
				// makes a hidden one instead.
				if (s_default == null)
					s_default = (EventSystem)Engine.AddComponent(new GameObject("EventSystem", true), typeof(EventSystem), false);
				return s_default;
			}
			set { s_current = value; }
		}

		public GameObject currentSelectedGameObject { get { return m_selected; } }
		/// <summary>
		/// Both overloads only store the object here; Unity's also send deselect and select events
		/// to the handlers of the old and new selection.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected) { m_selected = selected; }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_selected = selected; }
		// Nothing is drawn, so a ray hits nothing.
		public void RaycastAll(PointerEventData eventDataCurrentPosition, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		Material m_Material;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material
		{
			// With no material set, Unity returns the shared default UI material; this stub makes
			// and keeps a new material for each graphic.
			get { return m_Material ?? (m_Material = new Material { name = "Default UI Material" }); }
			set { m_Material = value; }
		}
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		Sprite m_Sprite;
		float m_FillAmount = 1f;
		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override void SetNativeSize()
		{
			if (m_Sprite != null) rectTransform.sizeDelta = m_Sprite.rect.size;
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public override void SetNativeSize()
		{
			if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
		}
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }

		// No font here: an estimate of half the font size per character and 1.15 font sizes per line.
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in Lines()) longest = Math.Max(longest, line.Length);
				return longest * fontSize * 0.5f;
			}
		}
		public float preferredHeight { get { return Lines().Length * fontSize * 1.15f; } }
		string[] Lines() { return m_Text.Length == 0 ? new string[0] : m_Text.Split('\n'); }
	}

	public class Shadow : UIBehaviour
	{
		public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
	}

	public class Outline : Shadow { }

	public struct SpriteState
	{
		public Sprite highlightedSprite { get; set; }
		public Sprite pressedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }

		bool m_Interactable = true;
		Graphic m_TargetGraphic;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Transition transition { get; set; } = Transition.ColorTint;
		public SpriteState spriteState { get; set; }
		// The target graphic as an Image; a control always has one (made here when the object has none).
		public Image image
		{
			get
			{
				// Unity's image getter only casts the target graphic and gives null when there is
				// none; this stub finds or adds an Image.
				Image img = m_TargetGraphic as Image;
				if (img == null && gameObject != null)
				{
					img = GetComponent<Image>() ?? gameObject.AddComponent<Image>();
					m_TargetGraphic = img;
				}
				return img;
			}
			set { m_TargetGraphic = value; }
		}
		public virtual bool IsInteractable() { return m_Interactable; }
		public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
		// Navigation is not modelled: there is no neighbour.
		public Selectable FindSelectableOnUp() { return null; }
		public Selectable FindSelectableOnDown() { return null; }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }

		// The live toggles whose group is this one (so clones made by Instantiate count too).
		List<Toggle> Toggles()
		{
			List<Toggle> list = new List<Toggle>();
			foreach (GameObject go in Engine.objects)
				if (!go.destroyed)
					foreach (Component c in go.comps)
					{
						Toggle t = c as Toggle;
						if (t != null && !t.destroyed && t.group == this) list.Add(t);
					}
			return list;
		}
		internal void NotifyToggleOn(Toggle on, bool sendCallback)
		{
			foreach (Toggle t in Toggles())
				if (t != on && t.isOn) t.Set(false, sendCallback);
		}
		public bool AnyTogglesOn()
		{
			foreach (Toggle t in Toggles()) if (t.isOn) return true;
			return false;
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				if (m_Group != null && m_IsOn) m_Group.NotifyToggleOn(this, true);
			}
		}

		// Setting a new value runs the onValueChanged listeners; in a group, turning one on turns the others off.
		public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

		// A click flips it (an active, interactable one), as Unity's does.
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }

		internal void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this, sendCallback);
				}
			}
			if (sendCallback) onValueChanged.Invoke(m_IsOn);
		}
	}

	public class InputField : Selectable, IPointerClickHandler
	{
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		string m_Text = "";
		bool m_Focused;
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public int characterLimit { get; set; }
		public bool isFocused { get { return m_Focused; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == m_Text) return;
				m_Text = v;
				onValueChanged.Invoke(m_Text);
			}
		}

		// Focus makes the caret child "<name> Input Caret", as Unity's InputField does.
		public void ActivateInputField()
		{
			if (m_Focused || gameObject == null) return;
			// Focus is set at once here; Unity's field takes it on its next LateUpdate, so
			// isFocused turns true a frame later there.
			m_Focused = true;
			string caret = gameObject.name + " Input Caret";
			if (transform.Find(caret) == null) new GameObject(caret, gameObject.template).transform.SetParent(transform, false);
		}
		public override void Select() { base.Select(); ActivateInputField(); }
		public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
	}

	public class Scrollbar : Selectable
	{
		public class ScrollEvent : UnityEvent<float> { }
		float m_Value;
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		public float size { get; set; } = 0.2f;
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		float m_Value;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get; set; } = 0f;
		public float maxValue { get; set; } = 1f;
		public float value
		{
			get { return m_Value; }
			set
			{
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v == m_Value) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	// Vertically the content (its top at the view's top at 1) moves up by the part of its height the view hides, as
	// its scrollbar's value or verticalNormalizedPosition says (0: the bottom); each LateUpdate the scrollbar takes
	// the position the content is at.
	public class ScrollRect : UIBehaviour
	{
		Scrollbar m_VerticalScrollbar;
		float m_Vertical = 1f;
		public RectTransform content { get; set; }
		public float horizontalNormalizedPosition { get; set; }
		public float verticalNormalizedPosition
		{
			get { float hidden = hiddenHeight(); return hidden > 0f ? 1f - content.localPosition.y / hidden : m_Vertical; }
			set
			{
				m_Vertical = Mathf.Clamp01(value);
				if (content == null) return;
				Vector3 p = content.localPosition;
				content.localPosition = new Vector3(p.x, (1f - m_Vertical) * hiddenHeight(), p.z);
			}
		}
		public Scrollbar verticalScrollbar
		{
			get { return m_VerticalScrollbar; }
			set
			{
				if (m_VerticalScrollbar != null) m_VerticalScrollbar.onValueChanged.RemoveListener(setVertical);
				m_VerticalScrollbar = value;
				if (value != null) value.onValueChanged.AddListener(setVertical);
			}
		}

		void setVertical(float value) { verticalNormalizedPosition = value; }

		float hiddenHeight()
		{
			RectTransform view = GetComponent<RectTransform>();
			return content == null || view == null ? 0f : Mathf.Max(0f, content.sizeDelta.y - view.sizeDelta.y);
		}

		void LateUpdate()
		{
			if (m_VerticalScrollbar == null || content == null) return;
			RectTransform view = GetComponent<RectTransform>();
			if (view != null && content.sizeDelta.y > 0f) m_VerticalScrollbar.size = Mathf.Clamp01(view.sizeDelta.y / content.sizeDelta.y);
			m_VerticalScrollbar.value = verticalNormalizedPosition;
		}
	}

	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
		public Vector2 spacing { get; set; }
		public int constraintCount { get; set; } = 2;
	}
}

namespace UnityStandardAssets.ImageEffects
{
	// The camera blur of Unity's standard assets; nothing is drawn here.
	public class BlurOptimized : UnityEngine.MonoBehaviour
	{
	}
}
