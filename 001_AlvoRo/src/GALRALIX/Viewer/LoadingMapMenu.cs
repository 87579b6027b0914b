/*
 * Shows a loading screen when a raid map opens. Init stores the raid data, and enabling the object
 * fades a canvas group in over 0.2 s showing the current location's background, starts the map and
 * hides the raid menu behind it, holds 0.8 s, fades out and deactivates itself.
 */
using UnityEngine;
using System.Collections;
using GALRALIX.Model;
using UnityEngine.UI;
using GALRALIX.Utils;
using DG.Tweening;

namespace GALRALIX.Viewer
{
    public class LoadingMapMenu : MonoBehaviour
    {
        [SerializeField]
        private Image levelBackground;
        [SerializeField]
        private SpriteHolder levelSpHolder;
        [SerializeField]
        private CanvasGroup canvasGroup;
        [SerializeField]
        private RaidMenu raidMenu;
        private RaidData raidData;

        /// <summary>
        /// Must be called before the object is enabled, because OnEnable reads raidData right away.
        /// </summary>
        public void Init(RaidData data)
        {
            raidData = data;
        }

        private void OnEnable()
        {
            StartCoroutine(ProcessShow());
        }

        private IEnumerator ProcessShow()
        {
            // Sprite key is "sector" followed by the location Id.
            levelBackground.sprite = levelSpHolder.GetSprite("sector" + raidData.CurrentLocation.Id);
            canvasGroup.alpha = 0f;
            Tweener fadeTween = canvasGroup.DOFade(1, 0.2f);
            yield return fadeTween.WaitForCompletion();
            // Runs only once the canvas is fully opaque, so the map switch and raid menu close are
            // hidden.
            Game.Instance.StartMap(raidData);
            raidMenu.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.8f);
            fadeTween = canvasGroup.DOFade(0, 0.2f);
            yield return fadeTween.WaitForCompletion();
            gameObject.SetActive(false);
        }


    }
}
