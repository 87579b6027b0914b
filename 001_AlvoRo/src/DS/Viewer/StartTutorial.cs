/*
 * Runs a first-launch tutorial step unless PlayerPrefs records it as passed. The step hides the
 * listed elements and bobs an arrow. It polls until the merc actions fade panel turns active, then
 * swaps the arrow for the first tutorial image. The hide button stores the passed flag and closes
 * that image.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer {
  public class StartTutorial : MonoBehaviour {
    [SerializeField]
    private Button buttonToHideTutorial;

    [SerializeField]
    private List<GameObject> elementsToHide;

    [SerializeField]
    private GameObject mercActionsPanelFade;

    [SerializeField]
    private Image tutorialArrow;

    [SerializeField]
    private Image tutorial1;

    private Tweener arrowTween;

    /// <summary>
    /// True from the coroutine's start until the hide button is pressed.
    /// </summary>
    public bool isActiveTutorial { get; private set; }

    private void Start () {
      buttonToHideTutorial.onClick.AddListener (OnButtonPressed);

      var tutorialPassed = PlayerPrefs.GetInt ("Tutorial1.passed", 0);
      // True when the key is missing or zero, meaning the tutorial has not been passed; only then
      // does the sequence start.
      var noneed = tutorialPassed == 0;

      if (noneed) {
        StartCoroutine (ProcessShowFirstStep ());
      }
    }

    private void OnDestroy () {
      buttonToHideTutorial.onClick.RemoveAllListeners ();
    }

    private IEnumerator ProcessShowFirstStep () {
      isActiveTutorial = true;
      foreach (var item in elementsToHide) {
        item.SetActive (false);
      }

      tutorialArrow.gameObject.SetActive (true);
      // Bobs the arrow between its current height and 3 units lower, 0.4 s each way, looping until
      // killed, and clears the reference when it is killed.
      arrowTween = tutorialArrow.transform.DOLocalMoveY (tutorialArrow.transform.localPosition.y - 3, 0.4f).SetLoops (-1, LoopType.Yoyo).SetEase (Ease.InOutQuad)
        .OnKill (() => arrowTween = null);

      // Checks once per physics step until the panel becomes active.
      while (!mercActionsPanelFade.gameObject.activeSelf) {
        yield return new WaitForFixedUpdate ();
      }
      tutorial1.gameObject.SetActive (true);
      tutorialArrow.gameObject.SetActive (false);
      arrowTween.Kill ();
    }

    private void OnButtonPressed () {
      // Storing 1 stops the sequence from starting on later launches.
      PlayerPrefs.SetInt ("Tutorial1.passed", 1);
      tutorial1.gameObject.SetActive (false);
      isActiveTutorial = false;
    }
  }
}
