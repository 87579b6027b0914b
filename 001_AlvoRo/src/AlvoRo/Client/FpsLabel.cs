/*
 * Shows a frames-per-second reading in a UI text, refreshed roughly every half second of unscaled
 * time, so pausing or changing the time scale does not skew it.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class FpsLabel : MonoBehaviour
	{
		[SerializeField]
		private Text fpsTextLabel;
		private float lastCountTime;
		private int frames;
		private int nbDecimal = 1;
		private float frequency = 0.5f;
		private float CurrentFPS = 60f;
		private void Start()
		{
			StartCoroutine(ProcessCalcFPS());
		}

		private IEnumerator ProcessCalcFPS()
		{
			// Builds a format string such as "f1" (one decimal place), with the digit count
			// clamped to 0..10.
			string fps_format = "f" + Mathf.Clamp(nbDecimal, 0, 10);
			lastCountTime = Time.unscaledTime;
			frames = Time.frameCount;
			while (true)
			{
				if (Time.unscaledTime > lastCountTime + frequency)
				{
					// Frames are counted over the elapsed window; for example, 30 frames over 0.5
					// s gives 60.
					CurrentFPS = (float)(Time.frameCount - frames) / (Time.unscaledTime - lastCountTime);
					fpsTextLabel.text = CurrentFPS.ToString(fps_format, CultureInfo.InvariantCulture);
					// The text is green at 30 or more, yellow at 10 or less, and red in between.
					fpsTextLabel.color = ((CurrentFPS >= 30f) ? Color.green : ((CurrentFPS <= 10f) ? Color.yellow : Color.red));
					lastCountTime = Time.unscaledTime;
					frames = Time.frameCount;
				}
				yield return null;
			}
		}
	}
}
