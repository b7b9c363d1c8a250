// Stand-in for UnityEngine.EventSystems (the uGUI package): UIBehaviour, EventSystem (current,
// selection, drag threshold), PointerEventData and the pointer/drag handler interfaces.
// No input module: the host builds PointerEventData and calls the handlers itself.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		// Enabled event systems in order of enabling; current is the first, as in Unity.
		static readonly List<EventSystem> s_EventSystems = new List<EventSystem>();

		public static EventSystem current
		{
			get => s_EventSystems.Count > 0 ? s_EventSystems[0] : null;
			set
			{
				int i = s_EventSystems.IndexOf(value);
				if (i >= 0) { s_EventSystems.RemoveAt(i); s_EventSystems.Insert(0, value); }
			}
		}

		public int pixelDragThreshold = 10;

		GameObject m_CurrentSelected;
		public GameObject currentSelectedGameObject => m_CurrentSelected;
		public bool alreadySelecting { get; private set; }

		/// <summary>
		/// Only the stored field changes: no deselect event reaches the previous object and no
		/// select event reaches the new one, whereas Unity sends both when the selection changes.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected)
		{
			if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + "while already selecting an object."); return; }
			alreadySelecting = true;
			m_CurrentSelected = selected;
			alreadySelecting = false;
		}

		protected virtual void OnEnable() => s_EventSystems.Add(this);
		protected virtual void OnDisable() => s_EventSystems.Remove(this);
	}

	public abstract class BaseRaycaster : UIBehaviour { }

	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left = 0, Right = 1, Middle = 2 }

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }
		public InputButton button { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }
}
