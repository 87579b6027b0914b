/*
 * Shows a world map that either waits briefly and then opens the loading menu, or animates the
 * mercenary icon from the current raid's button to the next one and then returns to the main menu.
 * Init reads a move counter from PlayerPrefs and builds a new WorldMapController. It then lays out
 * backgrounds, points and buttons relative to the controller's CurrentPosition and starts one of
 * two coroutines. Each advance increments PlayerProgressManager.Instance.CurrentRaidId and saves
 * the counter, and one advance in three scrolls the map before moving the icon. Start fades the
 * loading overlay out on its own, separate from Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlvoRo.BusinessLogic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
  public class WorldMapScreen : CommonScreen
  {
    public enum WorkMode : byte
    {
      ClickToStart,
      MoveToNext
    }

    [SerializeField]
    private FxArrow actualRaidArrow;
    [SerializeField]
    private Image mercIcon;
    [SerializeField]
    private Image loadingFade;
    [SerializeField]
    private Transform backgroundsParent;
    [SerializeField]
    private Transform pointsParent;
    [SerializeField]
    private Transform buttonsParent;
    [SerializeField]
    private List<WorldMapBackground> backgrounds;
    [SerializeField]
    private List<Image> points;
    [SerializeField]
    private List<WorldMapLevelButton> buttons;
    [SerializeField]
    private ParticleSystem raidParticleSystem;
    [SerializeField]
    private Sprite normalPointSprite;
    [SerializeField]
    private Sprite startPointSprite;
    [SerializeField]
    private SpriteHolder mercSpriteHolder;

    private WorkMode workMode;
    private WorldMapController worldMapController;
    /// <summary>
    /// Counts icon-only advances since the last scroll and cycles through 0, 1 and 2. It is stored
    /// as text under the "WorldMapMenu.data" key, so it carries over between sessions.
    /// </summary>
    private int moveCount;


    public void Init(WorkMode mode, string mercSpName)
    {
      // Load has to run first because RecheckButtonPositions reads moveCount.
      Load();
      worldMapController = new WorldMapController();
      workMode = mode;
      // With a null or empty name the icon keeps the sprite it already has.
      if (!string.IsNullOrEmpty(mercSpName))
      {
        mercIcon.sprite = mercSpriteHolder.GetSprite(mercSpName);
        mercIcon.SetNativeSize();
      }
      UpdateBackgrounds();
      RecheckButtonPositions();
      UpdateMercPosition();
      if (workMode == WorkMode.ClickToStart)
      {
        menuManager.CloseMenu<MainMenu>();
        StartCoroutine(ProcessStartCurrent());
      }
      else
      {
        StartCoroutine(ProcessMoveToNext());
      }
    }

    private void Load()
    {
      // A missing key returns the empty default, which leaves moveCount as it is. Stored text that
      // is not an integer makes Convert.ToInt32 throw.
      var temp = PlayerPrefs.GetString("WorldMapMenu.data", string.Empty);
      if (!string.IsNullOrEmpty(temp))
      {
        moveCount = Convert.ToInt32(temp);
      }
    }

    private void Save()
    {
      PlayerPrefs.SetString("WorldMapMenu.data", moveCount.ToString());
    }

    private void Start()
    {
      StartCoroutine(ProcessShowFade());
    }

    private IEnumerator ProcessShowFade()
    {
      loadingFade.gameObject.SetActive(true);
      loadingFade.color = new Color(1f, 1f, 1f, 1f);
      var fadeTweener = loadingFade.DOFade(0f, 0.5f);
      yield return fadeTweener.WaitForCompletion();
      loadingFade.gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits 1.5 seconds, measured with DateTime.Now and checked once per fixed update.
    /// </summary>
    private IEnumerator ProcessStartCurrent()
    {
      const float waitTime = 1.5f;
      var startTime = DateTime.Now;
      while ((DateTime.Now - startTime).TotalSeconds <= waitTime)
      {
        yield return new WaitForFixedUpdate();
      }

      menuManager.OpenMenu<LoadingMapMenu>();
    }

    private IEnumerator ProcessMoveToNext()
    {
      actualRaidArrow.gameObject.SetActive(false);
      // The last button is never checked. If it is the actual one, nothing advances and the
      // coroutine goes straight to the closing wait and fade.
      for (var i = 0; i < buttons.Count - 1; i++)
      {
        // Places the icon 9 units below the actual button, the same spot UpdateMercPosition uses.
        if (buttons[i].IsActual(PlayerProgressManager.Instance.CurrentRaidId))
        {
          mercIcon.transform.SetParent(buttons[i].transform, false);
          mercIcon.transform.localPosition = new Vector3(0f, -9f, 0f);

          SoundManager.Instance.LevelComplete();
          raidParticleSystem.transform.position = buttons[i].transform.position;
          raidParticleSystem.Clear();
          raidParticleSystem.Play();
          buttons[i].MakePassed();

          const float waitTime = 0.75f;
          var startTime = DateTime.Now;
          while ((DateTime.Now - startTime).TotalSeconds <= waitTime)
          {
            yield return new WaitForFixedUpdate();
          }

          // The raid id rises before the branch, so the button ProcessMoveMerc or ProcessAnimate
          // finds as actual is the next one.
          PlayerProgressManager.Instance.CurrentRaidId++;
          Save();
          // For example, a stored 0 becomes 1 and the icon moves, then 1 becomes 2 and it moves
          // again. At 2 the counter resets to 0 and the map scrolls first.
          if (moveCount == 2 && moveCount > 0)
          {
            moveCount = 0;
            Save();
            yield return StartCoroutine(ProcessAnimate());
          }
          else
          {
            moveCount++;
            Save();
            yield return StartCoroutine(ProcessMoveMerc());
          }
          break;
        }
      }
      
      const float endWaitTime = 1f;
      var endTime = DateTime.Now;
      while ((DateTime.Now - endTime).TotalSeconds <= endWaitTime)
      {
        yield return new WaitForFixedUpdate();
      }

      loadingFade.gameObject.SetActive(true);
      loadingFade.color = new Color(1f, 1f, 1f, 0f);
      // The main menu opens and this screen deactivates only after the fade to opaque has
      // finished.
      loadingFade.DOFade(1f, 0.5f).OnComplete(delegate
      {
        menuManager.OpenMenu<MainMenu>();
        screenManager.DeactivateScreen<WorldMapScreen>();
      });
    }

    private IEnumerator ProcessMoveMerc()
    {
      for (var i = 0; i < buttons.Count - 1; i++)
      {
        if (buttons[i].IsActual(PlayerProgressManager.Instance.CurrentRaidId))
        {
          // curId is the button just passed and nextId is the newly actual one. Parenting the icon
          // to the screen lets it travel between sibling buttons, with both ends offset 129 units
          // down.
          var curId = i - 1;
          var nextId = i;
          buttons[nextId].MakeLocked();
          mercIcon.transform.SetParent(transform);
          mercIcon.transform.localPosition = buttons[curId].transform.localPosition - new Vector3(0f, 129f, 0f);

          var tweener = mercIcon.transform.DOLocalMove(buttons[nextId].transform.localPosition - new Vector3(0f, 129f, 0f), 1f);
          yield return tweener.WaitForCompletion();
          buttons[nextId].MakeActual();
          mercIcon.transform.SetParent(buttons[nextId].transform);
          break;
        }
      }
    }

    private IEnumerator ProcessAnimate()
    {
      // The three layers slide to y = -300 over one second in parallel. The sequential waits
      // finish at about the same time.
      var backgroundsTweener = backgroundsParent.DOLocalMoveY(-300f, 1f);
      var pointsTweener = pointsParent.DOLocalMoveY(-300f, 1f);
      var buttonsTweener = buttonsParent.DOLocalMoveY(-300f, 1f);
      yield return backgroundsTweener.WaitForCompletion();
      yield return pointsTweener.WaitForCompletion();
      yield return buttonsTweener.WaitForCompletion();

      // Moves the map view 180 units along and lays it out again. Every item's y is its position
      // minus CurrentPosition, so each item drops by 180 before the parents snap to -120.
      worldMapController.MoveCurrentPosition(180);
      UpdateBackgrounds();
      RecheckButtonPositions();

      backgroundsParent.transform.localPosition = new Vector3(0f, -120f, 0f);
      pointsParent.transform.localPosition = new Vector3(0f, -120f, 0f);
      buttonsParent.transform.localPosition = new Vector3(0f, -120f, 0f);
      
      yield return StartCoroutine(ProcessMoveMerc());
    }

    private void UpdateMercPosition()
    {
      // Unlike the advance loops, this loop includes the last button.
      for (var i = 0; i < buttons.Count; i++)
      {
        if (buttons[i].IsActual(PlayerProgressManager.Instance.CurrentRaidId))
        {
          mercIcon.transform.SetParent(buttons[i].transform, false);
          mercIcon.transform.localPosition = new Vector3(0f, -9f, 0f);
          break;
        }
      }
    }

    private void UpdateBackgrounds()
    {
      // Needs at least 6 backgrounds and sections, 4 points, and 12 buttons and locations. Shorter
      // lists throw ArgumentOutOfRangeException.
      for (var i = 0; i < 6; i++)
      {
        backgrounds[i].Init(worldMapController.Sections[i], worldMapController.CurrentPosition);
      }

      for (var i = 0; i < 4; i++)
      {
        // A point at position 0 gets the start sprite, and every other point gets the normal one.
        points[i].sprite = worldMapController.Points[i].Position == 0 ? startPointSprite : normalPointSprite;
        points[i].transform.localPosition = new Vector3(0f, worldMapController.Points[i].Position - worldMapController.CurrentPosition, 0f);
      }
    }

    private void RecheckButtonPositions()
    {
      var availableid = PlayerProgressManager.Instance.CurrentRaidId;
      for (var i = 0; i < 12; i++)
      {
        var button = worldMapController.Locations[i];
        // Integer division gives the section. For example, Position 250 with Width 100 gives
        // section 2, which is even, so x = 21 and y = 289 - CurrentPosition.
        var section = button.Position/button.Width;
        buttons[i].transform.localPosition = new Vector3(section % 2 == 0 ? 21 : -39, button.Position + 39 - worldMapController.CurrentPosition, 0);
        var id = i < moveCount ? PlayerProgressManager.Instance.CurrentRaidId - moveCount + i : availableid++;
        id = section + 1;
        // The id each button receives is its section plus one, and the button gets it alongside
        // the current raid id.
        buttons[i].Init(id, PlayerProgressManager.Instance.CurrentRaidId);
      }
    }
  }
}
