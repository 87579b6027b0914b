/*
 * Polls the mouse or primary touch every frame in a coroutine started on enable and, while
 * IsEnabled is true, reports drags that began inside this RectTransform. Each frame of a drag
 * raises OnDrag with the world-space position and its change since the previous frame. Release
 * raises OnDragEnded if the component is still enabled. IsSwiping is true during any held press,
 * including one that started outside the box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DS.Combat;

namespace DS.UI
{
	// для перетаскиваня содержимого сундука голдбокса
	public class DragGoldbox : MonoBehaviour
	{
		private const float	distanceToRecoginzeFlick = 5f;

		[SerializeField] private Camera mainCamera;

		private RectTransform rectTransform;

		public event Action<Vector3, Vector3> OnDrag = (a, b) => { };
		public event Action OnDragEnded = () => { };

	    public bool IsEnabled { get; set; }
        public bool IsSwiping { get; set; }

	    private void Awake()
	    {
	        rectTransform = GetComponent<RectTransform>();
	    }

	    private void OnEnable()
		{
			StartCoroutine(ProcessCheckTouch());
		}



		private IEnumerator ProcessCheckTouch()
		{
			Vector3	fingerLastPos = Vector3.zero;

			while (true)
			{
				if (Input.GetMouseButton(0) && IsEnabled)
				{
				    IsSwiping = true;
					fingerLastPos = mainCamera.ScreenToWorldPoint(Input.mousePosition);

					// если тачнуто не по боксу - касание не считается
					if (!RectTransformUtility.RectangleContainsScreenPoint(rectTransform, Input.mousePosition, mainCamera))
					{
						while (Input.GetMouseButton(0) && IsEnabled)
						{
							yield return null;
						}
						IsSwiping = false;
						// The press started outside the box, so the code waits for release without
						// raising any event.
						continue;
					}
					
					while (Input.GetMouseButton(0) && IsEnabled)
					{
						yield return null;
						var touchPosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
						OnDrag(touchPosition, (touchPosition - fingerLastPos));
						fingerLastPos = touchPosition;
					}
					// This is skipped when the drag ended because IsEnabled became false rather
					// than because the button was released.
					if (IsEnabled) OnDragEnded();
				    IsSwiping = false;
				}
				yield return null;
			}
		}

	}
}
