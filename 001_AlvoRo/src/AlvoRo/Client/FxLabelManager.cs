/*
 * A scene singleton that passes Crit, Miss and heal effects to the first idle instance in its
 * serialized pools, and drops the request when none is free. `Instance` is set in `Start` and
 * cleared on destroy, so callers reading it before `Start` or after destruction get null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.Client
{
	public class FxLabelManager : MonoBehaviour
	{
		private const float critPosX = -44f;

		private const float missPosX = -44f;

		[SerializeField]
		private List<FxLabel> labels;

		[SerializeField]
		private FxHealLabel[] fxHealIcons;
		public static FxLabelManager Instance
		{
			get;
			private set;
		}
		private void Start()
		{
			Instance = this;
		}

		private void OnDestroy()
		{
			Instance = null;
		}

		public void ShowCrit(float y)
		{
			FxLabel freeLabel = GetFreeLabel();
			if (freeLabel != null)
			{
				freeLabel.gameObject.SetActive(true);
				// Crit and Miss labels always appear at x -44; only y varies.
				freeLabel.ShowLabel(FxLabel.LabelType.Crit, new Vector3(-44f, y, 0f));
			}
		}

		public void ShowMiss(float y)
		{
			FxLabel freeLabel = GetFreeLabel();
			if (freeLabel != null)
			{
				freeLabel.gameObject.SetActive(true);
				freeLabel.ShowLabel(FxLabel.LabelType.Miss, new Vector3(-44f, y, 0f));
			}
		}

		/// <summary>
		/// Note that y comes before x here, and x defaults to -61.
		/// </summary>
		public void ShowHeal(float posY, float posX = -61f)
		{
			FxHealLabel freeHealLabel = GetFreeHealLabel();
			if (freeHealLabel != null)
			{
				// `FxHealLabel.Show` activates its own object, whereas `FxLabel` is activated here
				// by the manager.
				freeHealLabel.Show(new Vector3(posX, posY, 0f));
			}
		}

		private FxLabel GetFreeLabel()
		{
			// The linear scan returns the earliest idle label, so lower indices are reused first.
			for (int i = 0; i < labels.Count; i++)
			{
				if (!labels[i].IsRunning)
				{
					return labels[i];
				}
			}
			return null;
		}

		private FxHealLabel GetFreeHealLabel()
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
