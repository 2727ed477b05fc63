// Stand-in for Unity's engine, not Unity itself: the UI components and events that the game's
// scripts use. Nothing is drawn; the host prints them.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		readonly List<Action> calls = new List<Action>();

		public void AddListener(Action call) { calls.Add(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (Action call in calls.ToArray()) call(); }
	}

	public class UnityEvent<T0>
	{
		readonly List<Action<T0>> calls = new List<Action<T0>>();

		public void AddListener(Action<T0> call) { calls.Add(call); }
		public void Invoke(T0 arg0) { foreach (Action<T0> call in calls.ToArray()) call(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public bool preserveAspect;
		public float fillAmount = 1f;
	}

	public class Selectable : Behaviour
	{
		public Image image { get { return GetComponent<Image>(); } }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		ToggleGroup m_Group;
		bool m_IsOn;

		public ToggleGroup group
		{
			get { return m_Group; }
			set { m_Group = value; value.toggles.Add(this); }
		}

		/// <summary>
		/// Fires onValueChanged only on a change. In a group the one that is on stays on until
		/// another is turned on, which turns it off first.
		/// </summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				if (m_IsOn == value || (!value && m_Group != null)) return;
				m_IsOn = value;
				if (value && m_Group != null)
					foreach (Toggle t in m_Group.toggles)
						if (t != this && t.m_IsOn) {
							t.m_IsOn = false;
							t.onValueChanged.Invoke(false);
						}
				onValueChanged.Invoke(value);
			}
		}

		// A copy gets its own listeners.
		internal override Component Copy()
		{
			Toggle copy = (Toggle)base.Copy();
			copy.onValueChanged = new ToggleEvent();
			return copy;
		}
	}

	public class ToggleGroup : Behaviour
	{
		internal readonly List<Toggle> toggles = new List<Toggle>();
	}

	public class InputField : Selectable
	{
		public string text = string.Empty;
	}
}
