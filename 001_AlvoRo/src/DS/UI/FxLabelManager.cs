/*
 * Holds pools of miss/crit labels and heal effects and shows them on request through a static
 * Instance, which is set in Start and cleared on destroy. Each Show call takes the first pooled
 * item whose IsRunning is false; when every item is busy, the request is dropped. The localized
 * miss and crit texts are read once in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DS.Viewer;

namespace DS.UI
{
	// классическая реализация синглтона для FxLabel
	public class FxLabelManager : MonoBehaviour 
	{
		/// <summary>
		/// Crit labels appear left of centre and miss labels to the right, both at the y the caller
		/// passes.
		/// </summary>
		private const float critPosX = -44f;
		private const float missPosX = 44f;


		[SerializeField] private List<FxLabel> labels;
		[SerializeField] private FxHealLabel[] fxHealIcons;

		private string missText = string.Empty;
		private string critText = string.Empty;

		// экземпляр
		public static FxLabelManager Instance { get; private set; }

		void Start () 
		{
			Instance = this;	
			missText = LocalizationManager.Instance.Get("ui.label.miss");
			critText = LocalizationManager.Instance.Get("ui.label.crit");
		}

		void OnDestroy () 
		{
			Instance = null;
		}

		// показывает КРИТ в позиции по y: y
		public void ShowCrit (float y) 
		{
			var freeLabel = GetFreeLabel();
			if (freeLabel != null)
			{
				// Activated before ShowLabel so that the label's OnEnable starts its hide timer.
				freeLabel.gameObject.SetActive(true);
				freeLabel.ShowLabel(FxLabel.LabelType.Crit, critText, new Vector3(critPosX, y, 0f));
			}
		} 

		// показывает МИСС в позиции по y: y
		public void ShowMiss (float y)
		{
			var freeLabel = GetFreeLabel();
			if (freeLabel != null)
			{
				freeLabel.gameObject.SetActive(true);
				freeLabel.ShowLabel(FxLabel.LabelType.Miss, missText, new Vector3(missPosX, y, 0f));
			}
		} 

        // показывает хил в позиции по y: y и по х: x
		public void ShowHeal (float posY, float posX = -61) 
		{
            var label = GetFreeHealLabel();
			if (label != null)
			{
                label.Show(new Vector3(posX, posY, 0f));
			}
        } 



		// возвращает свободный лэйбл
		private FxLabel GetFreeLabel ()
		{
			// Linear scan in list order, so earlier labels are reused first.
			for (int i = 0; i < labels.Count; i++)
			{
				if (!labels[i].IsRunning)
				{
					return labels[i];
				}
			}
			return null;
		} 

		// возвращает свободный лэйбл
		private FxHealLabel GetFreeHealLabel ()
		{
			for (int i = 0; i < fxHealIcons.Length; i++)
			{
				if (!fxHealIcons[i].IsRunning)
				{
					return fxHealIcons[i];
				}
			}
			return null;
		} 
	} 
} 
