/*
 * World-map icon that mirrors the spaceship's exploration state. Start subscribes to
 * GameManager.Updated and the Spaceship singleton's events, then replays the current state and
 * level so a newly created icon matches. OnDestroy removes the same handlers so the longer-lived
 * sources stop calling a destroyed object. While exploring, each Updated call rewrites the
 * countdown. The two buttons open SpaceshipMenu in normal or take-reward mode, and Init must
 * supply the menu manager before either is clicked.
 */
using System;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class SpaceshipIcon : MonoBehaviour
    {
        [SerializeField]
        Button spaceshipNormalButton;
        [SerializeField]
        Button spaceshipTakeRewardButton;
        [SerializeField]
        Text timer;
        [SerializeField]
        GameObject bar;
        [SerializeField]
        Image spaceship;
        [SerializeField]
        SpriteHolder spaceshipSpHolder;

        IMenuManager menuManager;

        public void Init(IMenuManager manager)
        {
            menuManager = manager;
        }

        void Start()
        {
            GameManager.Updated += OnUpdated;
            Spaceship.Instance.OnExplorationStarted += OnExplorationStarted;
            Spaceship.Instance.OnExplorationFinished += OnExplorationFinished;
            Spaceship.Instance.OnExplorationNeedTakeReward += OnExplorationNeedTakeReward;
            Spaceship.Instance.OnNextLevelGained += OnSpaceshipLevelGained;
            // Events raised before this object existed were missed, so the current state is
            // applied directly.
            if (Spaceship.Instance.State == Spaceship.SpaceshipState.Exploring)
            {
                OnExplorationStarted();
            }
            if (Spaceship.Instance.State == Spaceship.SpaceshipState.NeedTakeReward)
            {
                OnExplorationNeedTakeReward();
            }
            spaceshipNormalButton.onClick.AddListener(OnNormalSpaceshipButtonClicked);
            spaceshipTakeRewardButton.onClick.AddListener(OnTakeRewardlSpaceshipButtonClicked);
            OnSpaceshipLevelGained();
        }

        void OnDestroy()
        {
            GameManager.Updated -= OnUpdated;
            Spaceship.Instance.OnNextLevelGained -= OnSpaceshipLevelGained;
            Spaceship.Instance.OnExplorationStarted -= OnExplorationStarted;
            Spaceship.Instance.OnExplorationFinished -= OnExplorationFinished;
            Spaceship.Instance.OnExplorationNeedTakeReward -= OnExplorationNeedTakeReward;
        }

        void OnExplorationStarted()
        {
            bar.gameObject.SetActive(true);
            // A near-black tint dims the ship while it is away.
            spaceship.color=new Color(0.1019608f,0.1019608f,0.1019608f,1f);
        }

        void OnExplorationFinished()
        {
            // The bar is left alone here; OnExplorationNeedTakeReward is what hides it.
            spaceshipTakeRewardButton.gameObject.SetActive(false);
            spaceship.color = new Color(1f, 1f, 1f, 1f);
        }

        void OnExplorationNeedTakeReward()
        {
            bar.gameObject.SetActive(false);
            // The same dark tint is kept while the reward waits, with the take-reward button shown
            // on top.
            spaceship.color = new Color(0.1019608f, 0.1019608f, 0.1019608f, 1f);
            spaceshipTakeRewardButton.gameObject.SetActive(true);
        }

        void OnSpaceshipLevelGained()
        {
            // Level 3, for example, loads "spaceship_level_3".
            spaceship.sprite = spaceshipSpHolder.GetSprite("spaceship_level_" + Spaceship.Instance.CurrentLevel);
        }

        void OnNormalSpaceshipButtonClicked()
        {
            SpaceshipMenu menu = menuManager.OpenMenu<SpaceshipMenu>() as SpaceshipMenu;
            menu.NormalMode();
        }

        void OnTakeRewardlSpaceshipButtonClicked()
        {
            SpaceshipMenu menu = menuManager.OpenMenu<SpaceshipMenu>() as SpaceshipMenu;
            menu.TakeRewardMode();
        }

        void OnUpdated()
        {
            if (Spaceship.Instance.State == Spaceship.SpaceshipState.Exploring)
            {
                // Remaining time is measured against local time. 1h 5m 9s gives "01:05:09" and 4m
                // 7s gives "04:07", since hours are dropped when zero.
                TimeSpan time = Spaceship.Instance.FinishExplorationTime - DateTime.Now;
                timer.text = (time.Hours > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds) 
                    : string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds));
            }
        }
    }
}
