/*
 * Runs the startup scene as a chain of coroutines. Start sets screen options, may halve the
 * resolution, initialises and loads the game-data singletons in a fixed order, then begins loading
 * the "alvoro" scene with activation held back. Check polls that load and, once it stalls at 0.9,
 * runs lastPreparations (online integration, cloud-save waits, map-card replay) and then the
 * intro. The intro ends after 27 s or on a tap, and only then is scene activation allowed. A
 * connection failure or a cloud request to clear progress sets abortLoading, which stops the
 * chain, and Start runs again.
 */
namespace AlvoRo {
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using System.Collections;
    using System.Collections.Generic;
    using AlvoRo.Analytics;
    using System.Linq;
    using UnityEngine.SceneManagement;
    using System;

    public class Loader : MonoBehaviour {

        [SerializeField]
        Image loadingBar = null;

        [SerializeField]
        GameObject logoHCObject;

        [SerializeField]
        Image fade;

        [SerializeField]
        Transform introTransform;

        [SerializeField]
        AudioSource audioSource;

        [SerializeField]
        RectTransform splashImage;

        [SerializeField]
        Text loadingStatus = null;

        /// <summary>
        /// Created only when null, so a rerun of Start keeps the load already in progress;
        /// activation stays off until introFinished's delayed call.
        /// </summary>
        AsyncOperation sceneLoading;

        /// <summary>
        /// Reset by AnimateLoader each time a full second has passed, so it measures time since the
        /// last 0.01 bonus rather than since loading began.
        /// </summary>
        DateTime startLoadingTime;

        /// <summary>
        /// True only while the intro plays; Update uses it to decide whether a tap skips the intro.
        /// </summary>
        bool introInProgress;

        /// <summary>
        /// Set by a failed connection or a clear-progress status; each wait step checks it after
        /// returning so the whole chain up to Check unwinds before the restarted Start takes over.
        /// </summary>
        bool abortLoading;

        /// <summary>
        /// Screen size read before any halving, so other code can still see the full size after
        /// SetResolution.
        /// </summary>
        public static Vector2 defaultResolution;

        /// <summary>
        /// The bar target is (scene progress + additLoadingBonus) / delimeter; the bonus grows by
        /// 0.01 per second and by 1 per addProgress, and delimeter grows by 1 per addMoreTotalTime.
        /// </summary>
        float additLoadingBonus = 0f;
        float _progress = 0f;
        float firstProgress;
        float targetProgress;
        float delimeter = 1f;

        static TweenCallback ui;

        /// <summary>
        /// Unity runs this as a coroutine; it is also restarted by StartCoroutine after an abort,
        /// so every step here must tolerate running a second time.
        /// </summary>
        IEnumerator Start() {
            // With the status text hidden, setLoadingStatus writes nothing, so the status calls
            // below leave the text unchanged.
            loadingStatus.gameObject.SetActive(false);
            setLoadingStatus(string.Empty, "#ffffffff");
            Application.targetFrameRate = 60;
            Screen.orientation = ScreenOrientation.Portrait;
            Screen.sleepTimeout = SleepTimeout.NeverSleep;

            yield return new WaitForSeconds(0.5f);

            string supportedResString = string.Empty;
            foreach (var resolution in Screen.resolutions) {
                supportedResString += "[" + resolution.width + ":" + resolution.height + "]" + "\n";
            }

            defaultResolution = new Vector2(Screen.width, Screen.height);

            // Half of the current size, e.g. 1080x2340 gives 540x1170; integer division drops odd
            // pixels.
            var smallerResolution = new Resolution();
            smallerResolution.width = (int)defaultResolution.x / 2;
            smallerResolution.height = (int)defaultResolution.y / 2;
            smallerResolution.refreshRate = Application.targetFrameRate;

            yield return new WaitForEndOfFrame();
            var needToChange = false;
            // A stored "Settings.FullResolution" of 0 forces the half size and any other stored
            // value keeps full size; with no stored value, half size is used only when that half
            // is at least 1024 tall (1170 in the example above, so it switches).
            if (PlayerPrefs.HasKey("Settings.FullResolution")) {
                needToChange =  PlayerPrefs.GetInt("Settings.FullResolution") == 0;
            } else {
                if (smallerResolution.height >= 1024) {
                    needToChange = true;
                }
            }

            if (needToChange) {
                Screen.SetResolution(smallerResolution.width, smallerResolution.height, true, smallerResolution.refreshRate);
                Debug.Log("<color=white>Set new resolution </color>" + smallerResolution);
                // The pause gives the resolution change time to apply before the fade and
                // orientation changes.
                yield return new WaitForSeconds(0.3f);
            }

            yield return new WaitForEndOfFrame();
            // Subtracting the current alpha leaves the fade image fully transparent; introFinished
            // later fades it back to 1.
            fade.color -= new Color(0, 0, 0, fade.color.a);
            // Only the two portrait orientations stay allowed before rotation is handed back to
            // the device.
            Screen.autorotateToLandscapeRight = Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToPortraitUpsideDown = Screen.autorotateToPortrait = true;
            Screen.orientation = ScreenOrientation.AutoRotation;
            yield return new WaitForSeconds(0.35f);
            Time.timeScale = 1F;
            introInProgress = false;
            introTransform.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.1f);
            yield return new WaitForEndOfFrame();
            // Runs before any data is loaded because it sets the PlayerProfile flags that
            // restoreMapCards reads later.
            checkVersions();
            setLoadingStatus("loading older configs", "ffffff");
            yield return new WaitForSeconds(0.05f);
            // The short waits between Init calls spread the work over several frames instead of
            // one long stall.
            Credits.Instance.Init();
            DNAs.Instance.Init();
            yield return new WaitForSeconds(0.05f);
            Locations.Instance.Init();
            yield return new WaitForSeconds(0.05f);
            Monsters.Instance.Init();
            yield return new WaitForSeconds(0.05f);
            GlobalInventory.Instance.Init();
            yield return new WaitForSeconds(0.1f);
            Timers.Instance.Init();
            yield return new WaitForSeconds(0.05f);
            setLoadingStatus("loading new configs", "ff00ff");
            // Waits for the whole loadNewConfigs coroutine, so weapons and mercenaries are parsed
            // before the config parsers run.
            yield return StartCoroutine(loadNewConfigs());
            // The loader is cleared, given this parser list in this order, and then Load runs
            // them.
            ConfigLoader.Instance.Clear();
            var parsers = new List<IConfigParser> {
                Locations.Instance,
                Spaceship.Instance,
                Monsters.Instance,
                Quests.Instance,
                Cards.Instance,
                Items.Instance,
                AmmoTerminalData.Instance,
                GlobalParamsManager.Instance,
                MapCards.Instance,
                Store.Instance,
                Offers.Instance
            };
            foreach (var parser in parsers) {
                ConfigLoader.Instance.AddParser(parser);
            }
            ConfigLoader.Instance.Load();

            yield return new WaitForSeconds(0.15f);
            Locations.Instance.Load();
            yield return new WaitForSeconds(0.15f);
            Monsters.Instance.Load();
            yield return new WaitForSeconds(0.15f);
            Mercenaries.Instance.Load();
            yield return new WaitForSeconds(0.1f);
            GlobalInventory.Instance.LoadPrevouslyEquippedWeapons();
            yield return new WaitForSeconds(0.05f);
            Spaceship.Instance.Load();
            yield return new WaitForSeconds(0.05f);
            setLoadingStatus("ready", "ffffff");
            yield return new WaitForSeconds(0.1f);
            
            // The borders collapse to 0 while the splash image replaces the logo, then grow back
            // to 280.
            var borders = StartupBorders.Instance;
            if (borders != null) {
                borders.animateHeightTo(0f, true);
            }
            yield return new WaitForSeconds(0.5f);
            splashImage.gameObject.SetActive(true);
            logoHCObject.SetActive(false);
            StartupBorders.Instance.animateHeightTo(280f, false);
            yield return new WaitForSeconds(0.5f);

            // The bar restarts from empty before the scene load starts feeding it through the
            // progress setter.
            loadingBar.fillAmount = 0f;
            firstProgress = targetProgress;

            if (sceneLoading == null) {
                setLoadingStatus("loading alvoro", "ffffff");
                sceneLoading = SceneManager.LoadSceneAsync("alvoro");
                sceneLoading.allowSceneActivation = false;
                startLoadingTime = DateTime.Now;
            }
            // Check and AnimateLoader run side by side: one reports scene progress, the other
            // keeps adding the time bonus.
            StartCoroutine(Check());
            StartCoroutine(AnimateLoader());
        }
            
        /// <summary>
        /// The integration callbacks are assigned before Integration.Init so a result reported
        /// during Init is still handled. A failed connection sets abortLoading and restarts Start;
        /// Check sees the flag after this coroutine returns and stops.
        /// </summary>
        IEnumerator lastPreparations() {
            abortLoading = false;
            yield return new WaitForSeconds(0.05f);
            setLoadingStatus("starting integration", "EDFFC0");
            Integration.Instance.Clear();
            Integration.Instance.OnSuccessfulConnection = () => {
                setLoadingStatus("connected", "EDFFC0");
                CloudSaver.Instance.Init();
                AchievManager.Instance.Init();
            };
            Integration.Instance.OnUnsuccessfulConnection = () => {
                abortLoading = true;
                StartCoroutine(this.Start());
            };
            Integration.Instance.Init();
            yield return StartCoroutine(WaitForLatestPreparations());
            // Stops here after an abort so no progress, launch count or prefs are written on this
            // pass.
            if (abortLoading) {
                yield break;
            }

            if (InternetChecker.InternetIsON) {
                ShopHandler.Instance.SetupPurchaseCallbacks();
            }
            yield return new WaitForSeconds(0.05f);
            // Raising delimeter to 2 before adding a whole unit of bonus keeps the target below 1,
            // e.g. (0.9 + 1.03) / 2 = 0.965.
            addMoreTotalTime();
            restoreMapCards();
            addProgress();
            yield return new WaitForSeconds(0.1f);

            // Only logs and shows status; the cloud data itself was loaded by CloudSaver during
            // the waits.
            if (CloudSaver.cloudSaveAvailableOnStart && CloudSaver.cloudSuccessfullyLoaded) {
                Debug.Log("LOADER: Cloud Loaded. Credits " + Credits.Instance.Value);
                setLoadingStatus("cloud LOADed", "7CFF00");
            }

            Quests.Instance.Load();
            yield return new WaitForSeconds(0.05f);
            // Counted once per completed pass, so a pass that aborted never reaches this line; the
            // first-start event fires only when the count reaches 1.
            PlayerProfile.LaunchCount++;
            if (PlayerProfile.LaunchCount == 1) {
                AnalyticsWrapper.Instance.LogEvent("App_First_Start");
            }
            // Writes out the prefs changed by restoreMapCards, the launch count and the rest of
            // this pass.
            PlayerPrefs.Save();

            // Asks for 1, but the setter caps each step at +0.2, so the bar may stop short; Check
            // fills it to 1 right afterwards.
            addProgress(true);
        }

        void OnDestroy() {
            
        }
        /// <summary>
        /// "ff" is appended as the alpha, so callers pass six hex digits without '#', e.g. "ffffff"
        /// becomes "#ffffffff".
        /// </summary>
        void setLoadingStatus(string text, string colorHex) {
            if (loadingStatus.gameObject.activeSelf) {
                loadingStatus.text = "<color=#" + colorHex + "ff>" + text + "</color>"; 
            }
        }

        /// <summary>
        /// Each wait runs only if the step before allowed it: internet, then a connection attempt,
        /// then a connection, then cloud availability, then the user not refusing, then an
        /// integration status, then cloud enabled. With no internet it returns after 0.15 s.
        /// </summary>
        IEnumerator WaitForLatestPreparations() {
            yield return new WaitForSeconds(0.15f);
            if (InternetChecker.InternetIsON) {
                abortLoading = false;
                yield return StartCoroutine(WaitForConnectionAttempted());
                if (abortLoading) {
                    yield break;
                }

                if (Integration.IsConnected) {
                    yield return StartCoroutine(WaitForCloudAvailability());
                    if (!Integration.userRefused) {
                        yield return StartCoroutine(WaitForCloudIntegrationStatus());
                        if (Integration.cloudEnabled) {
                            yield return StartCoroutine(WaitForCloudLoad());
                        }
                    }
                }
            }
        }
            

        /// <summary>
        /// Adds one unit to the divisor so that one extra bonus unit counts as a share of the total
        /// bar.
        /// </summary>
        void addMoreTotalTime() {
            delimeter += 1;
        }

        /// <summary>
        /// Each call adds a whole unit to the bonus; with last the value asked for is 1.
        /// </summary>
        void addProgress(bool last = false) {
            additLoadingBonus += 1;
            if (last) {
                progress = 1f;
            } else {
                progress = (sceneLoading.progress + additLoadingBonus) / delimeter;
            }
        }

        /// <summary>
        /// Polls every 0.5 s until connected or an attempt was made, nesting one more coroutine per
        /// round; abortLoading is checked each round so the failure callback ends the wait.
        /// </summary>
        IEnumerator WaitForConnectionAttempted() {
            setLoadingStatus("Waiting connection", "FF8323");
            if (Integration.IsConnected) {
                
            } else if (!Integration.connectionAttempted) {
                if (abortLoading) {
                    yield break;
                }
                Debug.Log("waiting for connection attempt");
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(WaitForConnectionAttempted());
            } 
        }

        /// <summary>
        /// Polls every 0.5 s until CloudSaver has checked availability or the user refused; no
        /// abort check here.
        /// </summary>
        IEnumerator WaitForCloudAvailability() {
            setLoadingStatus(Time.time + " Waiting cloud availability", "58E6FF");
            if (CloudSaver.checkedCloudSavesAvailability || Integration.userRefused) {
                
            } else {
                Debug.Log("waiting for cloud availability" + 
                    "\nIntegration.IsConnected = " + Integration.IsConnected +
                    "\nCloudSaver.checkedCloudSavesAvailability = " + CloudSaver.checkedCloudSavesAvailability +
                    "\nIntegration.userRefused = " + Integration.userRefused);
                yield return new WaitForSeconds(0.5f);
                yield return StartCoroutine(WaitForCloudAvailability());
            }
        }
            
        /// <summary>
        /// Polls every 0.35 s until the status is defined.
        /// </summary>
        IEnumerator WaitForCloudIntegrationStatus() {
            setLoadingStatus(Time.time + " Waiting cloud integration status " + PlayerProfile.accountName, "EEFF58");
            if (Integration.cloudIntegrationStatus != Integration.CloudIntegrationStatus.notDefined) {
                Debug.Log("Integration status changed " + Integration.cloudIntegrationStatus.ToString());
                // Wipes the local progress keys, achievements, spaceship and cloud data, then
                // aborts and restarts Start so every singleton reloads from the cleared state.
                if (Integration.cloudIntegrationStatus == Integration.CloudIntegrationStatus.newPlayerClearProgress) {
                    DSPopup.CreateSystem("Restart", "Clearing local progress and restarting\n!!!!!!!!!!!!!!!", false);
                    PlayerPrefs.DeleteKey("PlayerProgressManager.CurrentRaidId");
                    PlayerPrefs.DeleteKey("CloudTimeStamp");
                    PlayerPrefs.DeleteKey("CloudProgress");
                    PlayerPrefs.DeleteKey("GlobalInventory.data4");
                    PlayerPrefs.DeleteKey("Mercenaries.data");
                    AchievManager.Instance.Clear();
                    Spaceship.Instance.Clear();
                    CloudSaver.Instance.DeleteAll();
                    PlayerProfile.SetCurrentPlayer();
                    yield return new WaitForSeconds(0.3f);
                    abortLoading = true;
                    StartCoroutine(Start());
                    yield break;
                }
                switch (Integration.cloudIntegrationStatus) {
                    case Integration.CloudIntegrationStatus.continueWithoutSaving:
                        DSPopup.CreateSystem(Integration.cloudIntegrationStatus.ToString(), "Continue without cloud saves.\n" + "Local progress belongs to:\n\n" + PlayerProfile.accountName, true);      
                    break;
                    case Integration.CloudIntegrationStatus.newPlayerClaimProgress:
                        PlayerProfile.SetCurrentPlayer();
                    break;
                    case Integration.CloudIntegrationStatus.newPlayerClearProgress:
                        AchievManager.Instance.Clear();
                        PlayerProfile.SetCurrentPlayer();
                    break;
                    case Integration.CloudIntegrationStatus.samePlayer:

                    break;
                }
                // Reached for every defined status other than clear-progress; the cloud load it
                // starts is what WaitForCloudLoad waits on.
                CloudSaver.Instance.Load(false);
            } else {
                yield return new WaitForSeconds(0.35f);
                yield return StartCoroutine(WaitForCloudIntegrationStatus());
            }
        }

        /// <summary>
        /// Polls every 0.15 s while a load is running, then again until the first cloud result is
        /// in.
        /// </summary>
        IEnumerator WaitForCloudLoad() {
            setLoadingStatus("cloud LOADing", "FBFFD3");
            if (CloudSaver.Instance.loadingRightNow) {
                yield return new WaitForSeconds(0.15f);
                yield return StartCoroutine(WaitForCloudLoad());
            } else {
                    // && binds tighter than ||: continue when availability was checked and a first
                    // result arrived, or when there was no cloud save at start, or cloud is
                    // disabled.
                    if (CloudSaver.checkedCloudSavesAvailability && CloudSaver.firstCloudResultLoaded || (!CloudSaver.cloudSaveAvailableOnStart || !Integration.cloudEnabled)) {
                        Debug.Log("Cloud loaded. or no saves yet. Continuing");
                    } else {
                        Debug.Log("waiting for cloud result");
                        yield return new WaitForSeconds(0.15f);
                        yield return StartCoroutine(WaitForCloudLoad());
                    }
            }
        }
            
        /// <summary>
        /// Runs forever by restarting itself every 0.02 to 0.10 s; at most once per second it adds
        /// 0.01, so the bar creeps by 0.01 / delimeter per second even when the scene load is
        /// stalled.
        /// </summary>
        IEnumerator AnimateLoader() {
            yield return new WaitForSeconds(0.05f + UnityEngine.Random.Range(-0.03f, 0.05f));
            if ((DateTime.Now - startLoadingTime).TotalSeconds >= 1.0f) {
                startLoadingTime = DateTime.Now;
                additLoadingBonus += 0.01f;
            }
            StartCoroutine(AnimateLoader());
        }

        /// <summary>
        /// Polls every 0.12 to 0.20 s. With allowSceneActivation false, Unity holds the load at
        /// 0.9, so reaching 0.9 means everything but activation is done.
        /// </summary>
        IEnumerator Check() {
            yield return new WaitForSeconds(0.15f + UnityEngine.Random.Range(-0.03f, 0.05f));
            if (sceneLoading != null) {
                progress = (sceneLoading.progress + additLoadingBonus) / delimeter;

                if (sceneLoading.progress >= 0.9f) {
                    yield return StartCoroutine(lastPreparations());
                    if (abortLoading) {
                        yield break;
                    }
                    loadingBar.DOFillAmount(1f, 0.01f).SetEase(Ease.InOutSine);
                    yield return new WaitForSeconds(0.1f);
                    StartupBorders.Instance.animateHeightTo(0f, true);
                    Debug.Log("LOADED");
                    yield return new WaitForSeconds(0.5f);
                    // Completes and kills all running tweens, the bar and borders included, before
                    // the intro starts its own.
                    DOTween.KillAll(true);
                    startIntro();
                    yield break;
                }
            }
            StartCoroutine(Check());
        }

        void Update() {
            // Mouse button 0 also reports a touch, so a tap skips the intro.
            if (Input.GetMouseButtonDown(0) && introInProgress) {
                skipIntro();
            }
        }

        /// <summary>
        /// The 27 s delayed call is tagged with this gameObject so skipIntro can kill it by target.
        /// </summary>
        public void startIntro() {
            introInProgress = true;
            introTransform.gameObject.SetActive(true);
            DOVirtual.DelayedCall(0.4f, () => {
                StartupBorders.Instance.animateHeightTo(240f, false);
            });
            audioSource.volume = PlayerPrefs.GetFloat("SoundManager.MusicVolume", 1f);
            DOVirtual.DelayedCall(27f, () => {
                introFinished();
            }).SetTarget(gameObject);
        }

        /// <summary>
        /// Kills the pending 27 s call without completing it, so introFinished runs only once, in
        /// its fast form.
        /// </summary>
        public void skipIntro() {
            Debug.Log("Skip Intr0");
            DOTween.Kill(gameObject, false);
            introFinished(true);
        }

        /// <summary>
        /// Timings follow from fadeOutTime. Fast (0.6): screen black at 0.6 s, music silent at 1.0
        /// s, intro destroyed at 1.6 s, scene activated at 1.7 s. Normal (2): 2, 2.4, 3 and 3.1 s.
        /// The intro is destroyed just before activation.
        /// </summary>
        public void introFinished(bool fast = false) {
            introInProgress = false;
            float fadeOutTime = fast ? 0.6f : 2f;
            introTransform.GetComponent<Animator>().StopPlayback();
            fade.DOFade(1f, fadeOutTime);
            audioSource.DOFade(0f, fadeOutTime + 0.4f);
            DOVirtual.DelayedCall(fadeOutTime + 1f, () => {
                Destroy(introTransform.gameObject);
            });
            DOVirtual.DelayedCall(fadeOutTime + 1.1f, () => {
                sceneLoading.allowSceneActivation = true;
            });
            DSPopup.CreateSystem("Last loading status", loadingStatus.text + "\n raid id = " + PlayerProgressManager.Instance.CurrentRaidId + 
                "\n integration status  = " + Integration.cloudIntegrationStatus.ToString(), false);
            Debug.Log("Last loading status " + loadingStatus.text);
        }
            
        /// <summary>
        /// Raid 1 only sets the skull id to 1. For raid &gt; 1, nod = ((raid - 1) / 3) * 3 + 4 with
        /// integer division, so nod - 3 is the first raid of the current group of three: raids 2 to
        /// 4 give 4 and 1, raid 5 gives 7 and 4. Raid ids of 0 or below change nothing.
        /// </summary>
        void restoreMapCards() {
            int raidID = PlayerProgressManager.Instance.CurrentRaidId;

            if (raidID == 1) {
                PlayerProgressManager.Instance.CurrentScullId = 1;
            } else if (raidID > 1) {
                int nod = ((raidID - 1) / 3) * 3 + 4;
                    
                // Beyond the last map node everything is unlocked, once per device, guarded by the
                // "UnlockedAll" pref.
                if (raidID > MapCards.lastNod) {
                    if (PlayerPrefs.GetInt("UnlockedAll", 0) == 0) {
                        PlayerPrefs.SetInt("UnlockedAll", 1);
                        Debug.Log("<color=white>Рейд игрока " + raidID + " выше " + MapCards.lastNod + "</color> Разблокируем все");
                        Mercenaries.Instance.UnlockAll();
                        Monsters.Instance.UnlockAll();
                        Locations.Instance.UnlockAll();
                        GlobalInventory.Instance.UnlockAllWeapons(true);
                    }
                } else if (PlayerProgressManager.Instance.CurrentScullId == -1) {
                    LoadMapCardsFull(1, nod - 3, false);
                } else {
                    // After the flagged update the replay restarts at level 1; otherwise it
                    // resumes at the stored skull id and runs up to the current raid.
                    LoadMapCardsFull(PlayerProfile.firstLaunchAfterUpdate10229 ? 1 : PlayerProgressManager.Instance.CurrentScullId, PlayerProgressManager.Instance.CurrentRaidId, false);
                }
                // Recorded so the next launch replays only from this group's start.
                PlayerProgressManager.Instance.CurrentScullId = nod - 3;
                GlobalInventory.Instance.SaveWeapon();
                GlobalInventory.Instance.SaveMercsData();
                Mercenaries.Instance.Save();
            }
        }

        /// <summary>
        /// Order matters: weapons come first, then the mercenary config, which Mercenaries.Init and
        /// ParseAll read.
        /// </summary>
        IEnumerator loadNewConfigs() {
            WeaponsNew.Instance.Init();
            yield return new WaitForSeconds(0.1f);
            ConfigLoaderNew.Instance.loadMercs();
            yield return new WaitForSeconds(0.1f);
            Mercenaries.Instance.Init();
            Mercenaries.Instance.ParseAll();
        }
            
        float progress {
            // Once the bar has reached 1 further values are ignored; each step is capped at +0.2,
            // e.g. 0.5 asked for at 0.2 gives 0.4. The earlier bar tween is killed by target so
            // two fills never run at once.
            set {
                if (_progress >= 1f) {
                    return;
                }
                if (value > _progress + 0.2f) {
                    value = _progress + 0.2f;
                }
                _progress = value;
                DOTween.Kill(loadingBar.gameObject, false);
                loadingBar.DOFillAmount(_progress, 0.2f).SetEase(Ease.InOutQuad).SetTarget(loadingBar.gameObject);
            }
        }

        /// <summary>
        /// Covers levels fromId, fromId + 3, ... below toId, e.g. 1 to 7 gives levels 1 and 4. An
        /// empty range returns before the clamp, so a fromId below 1 is raised to 1 only for a
        /// non-empty range. Cards in a level are applied from last to first.
        /// </summary>
        public static void LoadMapCardsFull(int fromId, int toId, bool allCards = false) {
            if (fromId >= toId) {
                return;
            }
            if (fromId < 1) {
                fromId = 1;
            }
            UnityEngine.Debug.Log("<color=white>Выдача ключевых карт с </color>" + fromId + " по " + toId);
            for (int level = fromId; level < toId; level += 3) {
                var cardsCount = MapCards.GetCardsCnt(level);
                for (int nom = cardsCount - 1; nom >= 0; nom--) {
                    LoadMapCardFull(level, nom, allCards);
                }
            }
        }

        /// <summary>
        /// Locations, monsters, weapons and mercenaries are granted on every replay; ammo items and
        /// credits only when allCards is set. Card Type text is read as a number or enum name:
        /// Convert.ToInt32 and Enum.Parse throw on text that does not fit, and First throws when
        /// nothing matches.
        /// </summary>
        public static void LoadMapCardFull(int level, int nom, bool allCards){
            var newMapCard = MapCards.Instance.GetMapCard(level, nom);
            if (newMapCard == null) {
                return;
            }

            if (newMapCard.Id == MapCardType.any) {
                return;
            }
            if (newMapCard.Id == MapCardType.location) {
                int locId = Convert.ToInt32(newMapCard.Type);
                var loc = Locations.Instance.GetAll().First(l => l.Id == locId);
                Locations.Instance.Unlock(loc.Id);
            }
            if (newMapCard.Id == MapCardType.monster) {
                Monster.MnType monsterType = (Monster.MnType)Enum.Parse(typeof(Monster.MnType), newMapCard.Type);
                var monster = Monsters.Instance.GetAll().First(m => m.Type == monsterType);
                Monsters.Instance.Unlock(monster.Type);
            }
            if (allCards) {
                if (newMapCard.Id == MapCardType.item) {
                    IngameItem.ItType itemType = (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType), newMapCard.Type);
                    var item = Items.Instance.GetAll().First(i => i.Type == itemType);
                    if (IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo) {
                        GlobalInventory.Instance.AddAmmo(item.GetAmmoType(), Items.Instance.GetAmmoValue(item.Type));
                    }
                }
                if (newMapCard.Id == MapCardType.credits) {
                    int amount = Convert.ToInt32(newMapCard.Type);
                    Credits.Instance.Value += amount;
                }
            }
            if (newMapCard.Id == MapCardType.weapon) {
                Weapon.WpType weaponType = (Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), newMapCard.Type);
                var weapon = WeaponsNew.Instance.GetAll().First(w => w.Type == weaponType);
                // A weapon that is already owned is not added twice, and its ammo is added only
                // with a newly added weapon or on a full replay.
                bool newWeapon = !GlobalInventory.Instance.haveWeapon(weapon.Type);
                if (newWeapon) {
                    GlobalInventory.Instance.AddWeapon(weapon.Type);
                }
                if (!weapon.EndlessAmmo && (newWeapon || allCards)) {
                    GlobalInventory.Instance.AddAmmo(weapon.AmmoType, weapon.AmmoCapacity);
                }
            }
            if (newMapCard.Id == MapCardType.mercenarie) {
                Mercenarie.MercType type = (Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), newMapCard.Type);
                Mercenaries.Instance.Unlock(type, false);
            }
        }
            
        /// <summary>
        /// Replays levels 1, 4, 7 ... below the current raid, granting only locations and
        /// mercenaries through LoadMapCardShort.
        /// </summary>
        public static void CheckConsistencyShort() {
            Debug.Log("<color=yellow>CheckConsistencyShort</color>");
            var maxId = PlayerProgressManager.Instance.CurrentRaidId;
            for (int level = 1; level < maxId; level += 3) {
                var cardsCount = MapCards.GetCardsCnt(level);
                Debug.Log("level " + level + " has cards " + cardsCount);
                for (int nom = cardsCount - 1; nom >= 0; nom--) {
                    LoadMapCardShort(level, nom);
                }
            }
        }


        /// <summary>
        /// Same lookup as LoadMapCardFull, limited to the location and mercenary cards.
        /// </summary>
        public static void LoadMapCardShort(int level, int nom) {
            Debug.Log("LoadMapCardShort " + level + " : " + nom);
            var newMapCard = MapCards.Instance.GetMapCard(level, nom);
            if (newMapCard == null) {
                return;
            }
            Debug.Log("  //  " + newMapCard.Id);

            if (newMapCard.Id == MapCardType.any) {
                return;
            }
            if (newMapCard.Id == MapCardType.location) {
                int locId = Convert.ToInt32(newMapCard.Type);
                var loc = Locations.Instance.GetAll().First(l => l.Id == locId);
                Locations.Instance.Unlock(loc.Id);
            }
            if (newMapCard.Id == MapCardType.mercenarie) {
                Mercenarie.MercType type = (Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), newMapCard.Type);
                Mercenaries.Instance.Unlock(type, false);
            }
        }

        /// <summary>
        /// Each FirstLaunchAfrerUpdate key is a one-time flag set to 1 on the first run that finds
        /// it at 0. The first block saves the mercenaries and deletes "RaidMenu.data2" only when
        /// fullPerkLevelsCount is above 0; the other two set static PlayerProfile flags that last
        /// only for this session.
        /// </summary>
        void checkVersions() {
            if (PlayerPrefs.GetInt("FirstLaunchAfrerUpdate1.1.30", 0) == 0) {
                Debug.Log("<color=white>Первый запуск после апдейта 1.1.30</color>");
                PlayerPrefs.SetInt("FirstLaunchAfrerUpdate1.1.30", 1);
                if (Mercenaries.fullPerkLevelsCount > 0) {
                    PlayerPrefs.SetInt("InitialVersionUser", 1);
                    Mercenaries.Instance.Save();
                    PlayerPrefs.DeleteKey("RaidMenu.data2");
                }
            }
            if (PlayerPrefs.GetInt("FirstLaunchAfrerUpdate1.1.40", 0) == 0) {
                Debug.Log("<color=white>Первый запуск после апдейта 1.1.40</color>");
                PlayerPrefs.SetInt("FirstLaunchAfrerUpdate1.1.40", 1);
                PlayerProfile.firstLaunchAfterUpdate10140 = true;
            }
            if (PlayerPrefs.GetInt("FirstLaunchAfrerUpdate1.2.29", 0) == 0) {
                Debug.Log("<color=white>Первый запуск после апдейта 1.2.29</color>");
                PlayerPrefs.SetInt("FirstLaunchAfrerUpdate1.2.29", 1);
                PlayerProfile.firstLaunchAfterUpdate10229 = true;
            }
        }
    }
}
