/*
 * On start, picks landscape or portrait orientation from the screen size and sets the canvas scale
 * factor.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	[ExecuteInEditMode]
	public class CameraScaler : MonoBehaviour 
	{
		private const float LargeScreenWidth = 1600.0f;
		
		[SerializeField]
		private CanvasScaler canvasScaler;
		
		private void Start ()
		{
			if (IsTablet(Screen.width, Screen.height) && Screen.width != 1600 && Screen.height != 2560) 
            {
				Screen.orientation = ScreenOrientation.LandscapeLeft;
			}
			else
			{
				Screen.orientation = ScreenOrientation.Portrait;
			}
			
			canvasScaler.scaleFactor = GetZoomForHUD ();
		}
		
		private float GetZoomForHUD ()
		{
			// Zoom that fits a 160x240 layout, taking the smaller ratio: 1080x1920 gives min(8,
			// 6.75) = 6.75.
			return Mathf.Min(Screen.height / 240.0f, Screen.width / 160.0f);
		}

		private bool IsTablet(float screenWidth, float screenHeight)
		{
    		// A tablet has a width of at least 1600 and a height/width ratio of at least 0.74;
    		// 2048x1536 gives 0.75.
    		return (screenHeight / screenWidth >= 0.74f) && screenWidth >= LargeScreenWidth;
		}
	}
}
