/*
 * Shows the current sector's background while a raid loads. The canvas group fades in over 0.5 s,
 * and while covered the session starts and the world map is deactivated. After 0.5 s the menu
 * fades out, closes, and opens MapEventMenu if the raid has a map event.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class LoadingMapMenu : CommonMenu
    {
        [SerializeField] private Image levelBackground;
        [SerializeField] private SpriteHolder levelSpHolder;
        [SerializeField] private CanvasGroup canvasGroup;

        private ScreenManager screenManager;

        private void Start()
        {
            screenManager = blackboard.GetObject<ScreenManager>();

            StartCoroutine(ProcessShow());
        }

        private IEnumerator ProcessShow()
        {


            RaidData raidData = GameManager.Instance.GetRaidData();
            // Sprite key is "sector" followed by the location Id, for example "sector3" for Id 3.
            levelBackground.sprite = levelSpHolder.GetSprite("sector" + raidData.CurrentLocation.Id);

            canvasGroup.alpha = 0.0f;

            Tweener fadeTween = canvasGroup.DOFade(1, 0.5f).SetTarget(gameObject);
            yield return fadeTween.WaitForCompletion();
            GameManager.Instance.StartSession();

            screenManager.DeactivateScreen<WorldMapScreen>();

            yield return new WaitForSeconds(0.5f);

            fadeTween = canvasGroup.DOFade(0, 0.5f).SetTarget(gameObject);
            yield return fadeTween.WaitForCompletion();

            menuManager.CloseMenu(GetType());

            // The event menu opens only after this menu has closed.
            if (raidData.CurrentMapEvent != RaidData.EventMapType.None)
            {
                MapEventMenu mapEventMenu = menuManager.OpenMenu<MapEventMenu>() as MapEventMenu;
                mapEventMenu.SetEvent(raidData.CurrentMapEvent);
            }
        }
   

    }
}
