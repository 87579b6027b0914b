/*
 * Loading overlay shown when entering a sector. It picks the background sprite for the current
 * location and fades in over 0.5 s. While the screen is covered it starts the game session, hides
 * the world map and waits 1 s, then fades out and closes. A non-zero map event then opens
 * MapEventMenu for it.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class LoadingMapMenu : CommonMenu
    {
        [SerializeField]
        private Image levelBackground;

        [SerializeField]
        private SpriteHolder levelSpHolder;

        [SerializeField]
        private CanvasGroup canvasGroup;

        private ScreenManager screenManager;

        private void Start()
        {
            screenManager = blackboard.GetObject<ScreenManager>();
            StartCoroutine(ProcessShow());
        }

        private IEnumerator ProcessShow()
        {
            RaidData raidData = GameManager.Instance.GetRaidData();
            // The sprite key is "sector" plus the location id, so id 3 looks up "sector3".
            levelBackground.sprite = levelSpHolder.GetSprite("sector" + raidData.CurrentLocation.Id);
            canvasGroup.alpha = 0f;
            Tweener fadeTween = canvasGroup.DOFade(1f, 0.5f);
            yield return fadeTween.WaitForCompletion();
            GameManager.Instance.StartSession();
            // Session start and world map removal happen only once the overlay is fully opaque.
            screenManager.DeactivateScreen<WorldMapScreen>();
            yield return new WaitForSeconds(1f);
            fadeTween = canvasGroup.DOFade(0f, 0.5f);
            yield return fadeTween.WaitForCompletion();
            menuManager.CloseMenu<LoadingMapMenu>();
            // This menu closes before the event menu opens.
            if (raidData.CurrentMapEvent != 0)
            {
                MapEventMenu mapEventMenu = menuManager.OpenMenu<MapEventMenu>() as MapEventMenu;
                mapEventMenu.SetEvent(raidData.CurrentMapEvent);
            }
        }
    }
}
