/*
 * Sets the screen orientation at start and scales the HUD canvas. Screens at least 1600 wide with
 * a height/width ratio of at least 0.74 count as tablets and go landscape, except when width is
 * 1600 or height is 2560.
 */
using UnityEngine;
using UnityEngine.UI;


namespace AlvoRo
{
    [ExecuteInEditMode]
    public class CameraScaler : MonoBehaviour
    {
        [SerializeField] private CanvasScaler canvasScaler;
        private const float LargeScreenWidth = 1600f;


        private void Start()
        {
            if (IsTablet(Screen.width, Screen.height) && Screen.width != 1600 && Screen.height != 2560)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
            else
            {
                Screen.orientation = ScreenOrientation.Portrait;
            }
            canvasScaler.scaleFactor = GetZoomForHUD();
        }

        private float GetZoomForHUD()
        {
            // Fits a 160 by 280 layout, e.g. a 1080 by 1920 screen gives min(6.86, 6.75) = 6.75.
            return Mathf.Min(Screen.height / 280f, Screen.width / 160f);
        }

        private bool IsTablet(float screenWidth, float screenHeight)
        {
            return screenHeight / screenWidth >= 0.74f && screenWidth >= LargeScreenWidth;
        }
    }
}
