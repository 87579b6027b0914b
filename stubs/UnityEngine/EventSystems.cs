// Stands in for the Unity engine's UnityEngine.EventSystems: the pointer and drag handler interfaces, the event data,
// UIBehaviour (base of the UI components) and EventSystem. The host calls the handlers directly; RaycastAll finds
// the raycast targets whose rect holds the pointer position, topmost first.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left,
			Right,
			Middle,
		}

		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public InputButton button { get; set; }
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
	}

	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_Current;

		// The enabled EventSystem; one is made on a new root object when the scene has none.
		public static EventSystem current
		{
			get
			{
				if (s_Current == null)
				{
					// Unity's getter gives null when no EventSystem is enabled and creates
					// nothing, so code that reads current in a scene without one behaves
					// differently under this stub.
					s_Current = new GameObject("EventSystem").AddComponent<EventSystem>();
				}
				return s_Current;
			}
			set { s_Current = value; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			if (s_Current == null)
			{
				s_Current = this;
			}
		}

		protected override void OnDisable()
		{
			if (s_Current == this)
			{
				s_Current = null;
			}
			base.OnDisable();
		}

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			// Unity gathers hits through raycaster components and sorts them by depth and sorting
			// order; this stub scans the active Graphics itself and puts each one found later in
			// hierarchy order first.
			foreach (Object o in Engine.FindObjects(typeof(UI.Graphic)))
			{
				UI.Graphic g = (UI.Graphic)o;
				if (g.enabled && g.raycastTarget && !Blocked(g.transform) && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, null))
				{
					raycastResults.Insert(0, new RaycastResult { gameObject = g.gameObject });
				}
			}
		}

		private static bool Blocked(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.blocksRaycasts)
					{
						return true;
					}
					if (group.ignoreParentGroups)
					{
						return false;
					}
				}
			}
			return false;
		}
	}
}
