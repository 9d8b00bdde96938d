// Engine stand-in: UnityEngine.UI controls (Selectable, Button, Toggle, InputField) holding their values and events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Animator animator { get { return GetComponent<Animator>(); } }
		// As in Unity, a CanvasGroup above with interactable off makes it not interactable.
		public bool IsInteractable()
		{
			for (Transform t = transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) if (!g.interactable) return false;
			return interactable;
		}
	}

	// The listeners live in the control, so Instantiate gives the copy its own list (the event object is not copied).
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		List<UnityAction> calls = new List<UnityAction>();
		[NonSerialized] ButtonClickedEvent clicked;
		public ButtonClickedEvent onClick { get { return clicked ?? (clicked = new ButtonClickedEvent { calls = calls }); } }
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		List<UnityAction<bool>> calls = new List<UnityAction<bool>>();
		[NonSerialized] ToggleEvent changed;
		bool on = true;
		public ToggleEvent onValueChanged { get { return changed ?? (changed = new ToggleEvent { calls = calls }); } }
		public bool isOn
		{
			get { return on; }
			set { if (on == value) return; on = value; onValueChanged.Invoke(value); }
		}
	}

	public class InputField : Selectable
	{
		public string text { get; set; } = "";
	}
}
