// Stand-in for the Unity engine (part 5: UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.UI -
// events, EventSystem, Canvas, Image, Text, Button, Toggle, Slider), used because no engine runs here.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] List<Delegate> m_Calls = new List<Delegate>();

		protected void Add(Delegate d) { if (d != null) m_Calls.Add(d); }
		protected void InvokeAll(Action<Delegate> call)
		{
			foreach (Delegate d in m_Calls.ToArray())
			{
				try { call(d); }
				catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void Invoke() { InvokeAll(d => ((UnityAction)d)()); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { InvokeAll(d => ((UnityAction<T0>)d)(arg0)); }
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current
		{
			get { return Engine.eventSystems.Count > 0 ? Engine.eventSystems[0] : null; }
		}
		internal override void EngineEnable() { if (!Engine.eventSystems.Contains(this)) Engine.eventSystems.Add(this); }
		internal override void EngineDisable() { Engine.eventSystems.Remove(this); }
	}
}

namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}

	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public bool raycastTarget { get { return m_RaycastTarget; } }
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class Text : Graphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font;
	}

	[Serializable]
	public struct SpriteState
	{
		public Sprite pressedSprite, disabledSprite;
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public SpriteState spriteState;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		[SerializeField] float m_Value;
		public float value
		{
			get { return m_Value; }
			set
			{
				// Always clamps to 0..1. Unity's Slider clamps to its minValue and maxValue, which
				// are 0 and 1 only by default, and rounds the value when wholeNumbers is set; this
				// stub has neither setting.
				float v = Mathf.Clamp01(value);
				if (m_Value == v) return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}
	}
}
