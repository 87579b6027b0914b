// Stands in for the Unity engine's UnityEngine.UI: Graphic, Image, Text, Selectable, Button, ScrollRect and
// CanvasScaler. Nothing is drawn or laid out; each component keeps what is set in serialized fields (so that clones
// carry it), Button.OnPointerClick invokes onClick when the button is active and interactable, ScrollRect moves its
// content by the drag delta.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField]
		private Color m_Color = Color.white;
		[SerializeField]
		private bool m_RaycastTarget = true;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
		// Null stands for the default UI material.
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type
		{
			Simple,
			Sliced,
			Tiled,
			Filled,
		}

		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField]
		private Type m_Type;
		[SerializeField]
		private float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Type type { get { return m_Type; } set { m_Type = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField]
		private string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		public enum Transition
		{
			None,
			ColorTint,
			SpriteSwap,
			Animation,
		}

		[SerializeField]
		private bool m_Interactable = true;
		[SerializeField]
		private Transition m_Transition = Transition.ColorTint;
		[SerializeField]
		private Graphic m_TargetGraphic;

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public Transition transition { get { return m_Transition; } set { m_Transition = value; } }
		public Image image { get { return m_TargetGraphic as Image; } set { m_TargetGraphic = value; } }

		protected override void Awake()
		{
			if (m_TargetGraphic == null)
			{
				m_TargetGraphic = GetComponent<Graphic>();
			}
		}

		// Interactable, and no enabled CanvasGroup above it (up to one that ignores its parents) says otherwise.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
			{
				return false;
			}
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled)
				{
					if (!group.interactable)
					{
						return false;
					}
					if (group.ignoreParentGroups)
					{
						break;
					}
				}
			}
			return true;
		}

		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerEnter(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }

		protected enum SelectionState
		{
			Normal,
			Pressed,
		}

		// Nothing is drawn, so there is no colour or sprite to change.
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable())
			{
				return;
			}
			m_OnClick.Invoke();
		}
	}

	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[SerializeField]
		private RectTransform m_Content;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }
		// There is no inertia: the content moves only while it is dragged.
		public Vector2 velocity { get; set; }

		public virtual void OnBeginDrag(PointerEventData eventData) { }

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (m_Content == null || !IsActive())
			{
				return;
			}
			m_Content.anchoredPosition += eventData.delta;
		}

		public virtual void OnEndDrag(PointerEventData eventData) { }
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField]
		private float m_ScaleFactor = 1f;
		[SerializeField]
		private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
		[SerializeField]
		private float m_MatchWidthOrHeight;

		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }
		public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
		public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }
	}
}
