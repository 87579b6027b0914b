/*
 * Tracks a drag that begins inside this UI element and reports it as world-space positions with
 * per-frame deltas. A coroutine started on enable polls the mouse every frame. A press that starts
 * outside the rect is ignored until release. A press inside raises OnDrag each frame and
 * OnDragEnded on release. IsSwiping stays true while any press is being handled, and IsEnabled
 * gates both starting and continuing a drag.
 */
namespace AlvoRo.Client
{
    using System;
    using System.Collections;
    using UnityEngine;

    public class DragGoldbox : MonoBehaviour
    {
        private const float distanceToRecoginzeFlick = 5f;

        private Camera mainCamera;
        private RectTransform rectTransform;

        /// <summary>
        /// Both events start with an empty handler, so they can be raised without a null check.
        /// </summary>
        public event Action<Vector3, Vector3> OnDrag = (a, b) => { };
        public event Action OnDragEnded = () => { };

        public bool IsEnabled { get; set; }
        public bool IsSwiping { get; set; }

        private void Awake()
        {
            this.rectTransform = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            StartCoroutine(this.ProcessCheckTouch());
        }

        private IEnumerator ProcessCheckTouch()
        {
            Vector3 fingerLastPos = Vector3.zero;

            this.mainCamera = Camera.main;

            while (true)
            {
                if (Input.GetMouseButton(0) && this.IsEnabled)
                {
                    this.IsSwiping = true;
                    fingerLastPos = this.mainCamera.ScreenToWorldPoint(Input.mousePosition);

                    // The start position is recorded before this check, so the first OnDrag delta
                    // is measured from the press point.
                    if (!RectTransformUtility.RectangleContainsScreenPoint(this.rectTransform, Input.mousePosition, this.mainCamera))
                    {
                        while (Input.GetMouseButton(0) && this.IsEnabled)
                        {
                            yield return null;
                        }
                        this.IsSwiping = false;
                        continue;
                    }

                    while (Input.GetMouseButton(0) && this.IsEnabled)
                    {
                        yield return null;

                        var touchPosition = this.mainCamera.ScreenToWorldPoint(Input.mousePosition);

                        this.OnDrag(touchPosition, touchPosition - fingerLastPos);

                        fingerLastPos = touchPosition;
                    }
                    
                    // If the drag ends because IsEnabled went false, OnDragEnded is skipped; only
                    // a real release reports it.
                    if (this.IsEnabled)
                    {
                        this.OnDragEnded();
                    }

                    this.IsSwiping = false;
                }
                
                yield return null;
            }
        }
    }
}
