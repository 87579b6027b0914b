using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DS.UI
{
    /// <summary>
    /// Turns a drag over the menu into flicks: OnFlick passes the pointer position and the delta of
    /// each drag step, OnFlickEnded fires when the drag is released.
    /// </summary>
    public class SwitchMenuScroll : MonoBehaviour, ISwipeHandler, IDragHandler, IEndDragHandler
    {
        public bool IsEnabled { get; set; }

        public event Action<Vector2, Vector2> OnFlick = (a, b) => { };

        public event Action OnFlickEnded = () => { };

        public void OnDrag(PointerEventData eventData)
        {
            if (IsEnabled)
                OnFlick(eventData.position, eventData.delta);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (IsEnabled)
                OnFlickEnded();
        }
    }
}
