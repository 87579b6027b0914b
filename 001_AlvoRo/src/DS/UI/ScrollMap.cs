/*
 * A scroll view that reports taps on map room icons. A press counts as a tap candidate if the
 * vertical scroll speed is under 300, and dragging cancels it. On release, the first raycast hit
 * named mapRoomIcon is passed to Tapped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DS.UI
{
    public class ScrollMap : ScrollRect, IPointerDownHandler, IPointerUpHandler
    {
        public event Action<GameObject> Tapped = (a) => { };

        private bool willFireTappedOnPointerUp;


        public void OnPointerDown(PointerEventData eventData)
        {
            // Because of the |= operator, the flag stays set until OnDrag clears it, even if a
            // later press comes during fast scrolling.
            willFireTappedOnPointerUp |= Math.Abs(velocity.y) < 300;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!willFireTappedOnPointerUp)
                return;

            var hitObjects = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, hitObjects);
            foreach (var hitObject in hitObjects)
            {
                if (hitObject.gameObject.name == "mapRoomIcon")
                {
                    Tapped(hitObject.gameObject);
                    return;
                }
            }
        }

        public override void OnDrag(PointerEventData eventData)
        {
            willFireTappedOnPointerUp = false;
            base.OnDrag(eventData);
        }
    }
}
