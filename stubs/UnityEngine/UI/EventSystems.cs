// Engine stand-in: UnityEngine.EventSystems (event system, pointer click); EventSystem.Click is the player's click.
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }

	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public bool eligibleForClick { get; set; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		void OnEnable() { current = this; }

		// The player's click on an object. As in Unity, nothing takes it without an enabled EventSystem, or under a
		// CanvasGroup that does not block raycasts; a Button runs onClick and a Toggle flips when interactable.
		public static bool Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy || current == null || !current.isActiveAndEnabled) return false;
			for (Transform t = go.transform; t != null; t = t.parent)
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>()) if (!g.blocksRaycasts) return false;
			var data = new PointerEventData(current) { eligibleForClick = true };
			bool taken = false;
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) if (Live(h)) { h.OnPointerDown(data); taken = true; }
			foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) if (Live(h)) { h.OnPointerUp(data); taken = true; }
			foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) if (Live(h)) { h.OnPointerClick(data); taken = true; }
			foreach (Selectable s in go.GetComponents<Selectable>())
			{
				if (!s.isActiveAndEnabled || !s.IsInteractable()) continue;
				if (s is Button b) { b.onClick.Invoke(); taken = true; }
				else if (s is Toggle t) { t.isOn = !t.isOn; taken = true; }
			}
			return taken;
		}
		static bool Live(object h) { return !(h is Behaviour b) || b.isActiveAndEnabled; }
	}
}
