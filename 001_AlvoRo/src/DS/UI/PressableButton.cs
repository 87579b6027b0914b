/*
 * Extends the UI Button with optional callbacks for press, release, pointer enter and pointer
 * exit, each run after the base handling. It also lets code force the Pressed or Normal visual
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace DS.UI
{
	// нажимаемая кнопка
	public class PressableButton : Button
	{
		public delegate void onPressAction();
		public delegate void onReleaseAction();		
		public delegate void onPointerExitAction();	
		public delegate void onPointerEnterAction();	
		public onPressAction onPress;
		public onReleaseAction onRelease;
		public onPointerExitAction onPointerExit;
		public onPointerEnterAction onPointerEnter;

		// нажата
		public override void OnPointerDown (PointerEventData eventData)
		{
			base.OnPointerDown(eventData);
			// Each callback is a single delegate field, so assigning one replaces any earlier
			// handler; null means no handler.
			if (onPress != null)
			{
				onPress();
			}
		} 

		// отжата
		public override void OnPointerUp (PointerEventData eventData)
		{
			base.OnPointerUp(eventData);
			if (onRelease != null)
			{
				onRelease();
			}
		}

		// рука ушла с кнопки
		public override void OnPointerExit(PointerEventData eventData)
		{		
			base.OnPointerExit(eventData);
			if (onPointerExit != null)
			{
				onPointerExit();
			}
		}

		// рука попала на кнопку
		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);
			if (onPointerEnter != null)
			{
				onPointerEnter();
			}
		}


		// установка состояния "нажато"
		public void setPressed () 
		{
			// Changes only the transition visuals, instantly; it does not invoke onClick or
			// onPress.
			DoStateTransition(SelectionState.Pressed, true);
		}

		// установка состояния "отжато"
		public void setReleased ()
		{
			DoStateTransition(SelectionState.Normal, true);
		}
	}
}
