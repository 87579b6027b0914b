/*
 * Mirrors the shared Spaceship singleton's exploration state in the UI. Start subscribes to its
 * three state events and to the game's update tick. It then replays the current state, so the bar,
 * ship tint and reward button match at once. OnDestroy removes the same handlers. While exploring,
 * each tick rewrites the countdown. The reward button opens the spaceship menu in reward mode.
 */
using System;
using DS.Model;
using DS.UI;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer {
  public class SpaceshipStateUpdater : MonoBehaviour {
    [SerializeField]
    private TextV2 timer;

    [SerializeField]
    private GameObject bar;

    [SerializeField]
    private Image starship;

    [SerializeField]
    private Button takeRewardButton;

    [SerializeField]
    private SpaceshipMenu spaceshipMenu;

    private void Start () {
      Game.Updated += OnUpdated;

      var instance = Singleton<Spaceship>.Instance;

      instance.OnExplorationStarted += OnExplorationStarted;
      instance.OnExplorationFinished += OnExplorationFinished;
      instance.OnExplorationNeedTakeReward += OnExplorationNeedTakeReward;

      takeRewardButton.onClick.AddListener (OnTakeRewardButtonClicked);

      // The events only report later changes, so a state reached before Start is applied here by
      // calling the handler directly.
      if (instance.State == Spaceship.SpaceshipState.Exploring) {
        OnExplorationStarted ();
      }
      if (instance.State == Spaceship.SpaceshipState.NeedTakeReward) {
        OnExplorationNeedTakeReward ();
      }
    }

    private void OnDestroy () {
      Game.Updated -= OnUpdated;

      var instance = Singleton<Spaceship>.Instance;

      instance.OnExplorationStarted -= OnExplorationStarted;
      instance.OnExplorationFinished -= OnExplorationFinished;
      instance.OnExplorationNeedTakeReward -= OnExplorationNeedTakeReward;
    }

    private void OnExplorationStarted () {
      bar.gameObject.SetActive (true);
      // Dark grey (26/255 per channel) dims the ship image while it is exploring or awaiting a
      // reward.
      starship.color = new Color (26 / 255f, 26 / 255f, 26 / 255f, 1);
    }
    private void OnExplorationFinished () {
      takeRewardButton.gameObject.SetActive (false);
      // Full white multiplies the sprite by one, showing its own colors untinted.
      starship.color = new Color (255 / 255f, 255 / 255f, 255 / 255f, 1);
    }
    private void OnExplorationNeedTakeReward () {
      bar.gameObject.SetActive (false);
      starship.color = new Color (26 / 255f, 26 / 255f, 26 / 255f, 1);
      takeRewardButton.gameObject.SetActive (true);
    }

    private void OnTakeRewardButtonClicked () {
      // The menu is switched to reward mode before it is activated.
      spaceshipMenu.TakeRewardMode ();
      spaceshipMenu.gameObject.SetActive (true);
    }

    private void OnUpdated () {
      if (Singleton<Spaceship>.Instance.State == Spaceship.SpaceshipState.Exploring) {
        // Remaining time until the finish moment, using local wall-clock time.
        TimeSpan dif = Singleton<Spaceship>.Instance.FinishExplorationTime - DateTime.Now;
        // Only the Minutes and Seconds components are shown, so 1:05:03 remaining renders as
        // "05:03".
        timer.text = string.Format ("{0:D2}:{1:D2}", dif.Minutes, dif.Seconds);
      }
    }
  }
}
