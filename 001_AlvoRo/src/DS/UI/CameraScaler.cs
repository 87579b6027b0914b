/*
 * Sets the canvas scale factor at start from the screen size, and forces landscape orientation on
 * wide, near-square screens.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace DS.UI
{
	// скейлер для сцены Битвы - ставит правильный масштаб для основной сетки UI
	[ExecuteInEditMode]
    public class CameraScaler : MonoBehaviour 
	{
	    private const float LargeScreenWidth = 1600;
        
	    [SerializeField] private CanvasScaler canvasScaler;



		public static readonly Dictionary<float, float> AspectRatioCoefs = new Dictionary<float, float>
		{
			{ 3f / 4f, 0.938f },
			{ 2f / 3f, 1f     },			
			{ 9f / 16f, 1.188f},
			{ 40f / 71f, 1f  },
			{ 5f / 8f, 0.8f   },	
			{ 0.5634f, 0.8545f },
        };

        void Start () 
		{
		    if (IsTablet(Screen.width, Screen.height))
		        Screen.orientation = ScreenOrientation.Landscape;
			canvasScaler.scaleFactor = GetZoomForHUD();  
		}

		private float GetZoomForHUD ()
		{
			// Picks the largest scale at which a 160 by 240 grid fits the screen; for 1080x1920
			// this is min(8, 6.75) = 6.75.
			return Mathf.Min(Screen.height / 240f, Screen.width / 160f);
		}

        private bool IsTablet(float screenWidth, float screenHeight)
	    {
            // For example, 2048x1536 gives a ratio of 0.75, which is at least 0.74, and a width of
            // at least 1600, so it counts; 1536x2048 fails the width test.
            return screenHeight / screenWidth >= 0.74f && screenWidth >= LargeScreenWidth;
	    }
	} 
}
