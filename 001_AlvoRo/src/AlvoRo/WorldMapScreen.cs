/*
 * Animates the world map between raids and then leaves for the loading menu or the main menu. Init
 * loads the saved step counter, builds a WorldMapController and lays out the backgrounds, points
 * and buttons relative to its CurrentPosition. It then places the merc and the skull and starts
 * the skull glow pulse, before starting one coroutine chosen by the WorkMode. The start flows end
 * by opening LoadingMapMenu, while the complete flows mark progress, may scroll the map or hand
 * out cards, and then fade to black before LoadMainMenu. The static currentFarmIndex and
 * scullLevel keep their values across screen instances and across a start and a later complete
 * pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.UI;
using AlvoRo;

namespace AlvoRo
{
    public class WorldMapScreen : CommonScreen
    {
        #region Enums
        /// <summary>
        /// Chooses which coroutine Init starts and which raid id the merc, skull and buttons are
        /// placed against.
        /// </summary>
        public enum WorkMode : byte
        {
            StartRaid,
            CompleteRaid,
            StartFarmRaid,
            CompleteFarmRaid
        }
        #endregion

        #region Inspector variables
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
        private Transform farmButtonsParent;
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
        [SerializeField]
        private Image shine;
		[SerializeField]
		private Image whitefade;
		[SerializeField]
		private List<ReversedCard> reversedCards;
		[SerializeField]
		private ObjectPool cardObjectPool;
        [SerializeField]
        private Image scull;
        [SerializeField]
        private Image scull_glow;
        #endregion

        #region Not inspector Variables
        /// <summary>
        /// Looping glow tween; its OnKill callback sets this field back to null, so a non-null
        /// value means the pulse is still running and each exit flow kills it first.
        /// </summary>
        private Tweener scullTweener = null;
        /// <summary>
        /// Raid the screen works on: CurrentRaidId, or one less in CompleteRaid mode. For example,
        /// CurrentRaidId 7 gives 6, the raid just finished.
        /// </summary>
        private int raidId = 1;
        /// <summary>
        /// Raid id of the skull button worked out by UpdateScullPosition; ProcessGetCards stores it
        /// as CurrentScullId.
        /// </summary>
        private static int scullLevel = -1;
        /// <summary>
        /// Index of the farm button child picked in ProcessStartFarmRaid; being static, it is still
        /// set when a later Init runs in CompleteFarmRaid mode.
        /// </summary>
        private static int currentFarmIndex;
        private WorkMode workMode;
        private WorldMapController worldMapController;
        /// <summary>
        /// Step within a group of three raids (0, 1 or 2), kept in PlayerPrefs by Load and Save;
        /// completing a raid at step 2 scrolls the map instead of only moving the merc.
        /// </summary>
        private int moveCount;
        #endregion

        /// <summary>
        /// The order matters: the controller position is tested before UpdateBackgrounds and
        /// RecheckButtons place everything relative to CurrentPosition, and the buttons must be set
        /// up before UpdateMercPosition and UpdateScullPosition look for the actual one.
        /// </summary>
        public void Init(WorkMode mode, string mercSpName)
        {
            Load();

            SharedPanel.Instance.setVisibleForMoneyBars(false, true, 0f);

            worldMapController = new WorldMapController();
            workMode = mode;
            
            // With a null or empty name the icon keeps the sprite it already has.
            if (!string.IsNullOrEmpty(mercSpName))
            {
                mercIcon.sprite = mercSpriteHolder.GetSprite(mercSpName);
                mercIcon.SetNativeSize();
            }

            // In CompleteRaid mode the loaded position and counter are left as they are, so
            // ProcessMoveToNextRaid can animate the step from the finished raid.
            if (workMode != WorkMode.CompleteRaid)
            { 
                worldMapController.TestCurrentPosition(Singleton<PlayerProgressManager>.Instance.CurrentRaidId);
                if (Singleton<PlayerProgressManager>.Instance.CurrentRaidId > 0)
                {
                    // The counter is resynced from the raid id, e.g. raid 5 gives (5 - 1) % 3 = 1;
                    // it is written only when it changed.
                    int new_moveCount = (Singleton<PlayerProgressManager>.Instance.CurrentRaidId - 1) % 3;
                    if (moveCount != new_moveCount)
                    {
                        moveCount = new_moveCount;
                        Save();
                    }
                }

            }
            
            UpdateBackgrounds();
            raidId = workMode == WorkMode.CompleteRaid ? Singleton<PlayerProgressManager>.Instance.CurrentRaidId - 1 : Singleton<PlayerProgressManager>.Instance.CurrentRaidId;

            RecheckButtons(raidId);
            UpdateMercPosition();
            
            // For a finished main raid the skull is placed from the finished raid (delta -1);
            // every other mode uses the current one.
            switch (workMode)
            {
                case WorkMode.StartRaid:
                case WorkMode.StartFarmRaid:
                case WorkMode.CompleteFarmRaid:
                    UpdateScullPosition(0);
                    break;
                case WorkMode.CompleteRaid:
                    UpdateScullPosition(-1);
                    break;
            }
            
            scull_glow.gameObject.SetActive(true);
            // The glow starts fully clear and then yoyos between alpha 0 and 1 every 0.5 s without
            // end; SetTarget ties it to the screen object for DOTween.Kill.
            scull_glow.color = new Color(1, 1, 1, 0);
            

            scullTweener = scull_glow.DOFade(1.0f, 0.5f).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
            {
                scullTweener = null;
            }).SetTarget(gameObject);

            // Both start modes close MainMenu before their animation; the complete modes leave it
            // alone and reopen it later through LoadMainMenu.
            switch (workMode)
            {
                case WorkMode.StartRaid:
                    menuManager.CloseMenu<MainMenu>();
                    StartCoroutine(ProcessStartCurrent());
                    break;
                case WorkMode.CompleteRaid:
                    StartCoroutine(ProcessMoveToNextRaid());
                    break;
                case WorkMode.StartFarmRaid:
                    menuManager.CloseMenu<MainMenu>();
                    StartCoroutine(ProcessStartFarmRaid());
                    break;
                case WorkMode.CompleteFarmRaid:
                    StartCoroutine(ProcessCompleteFarmRaid());
                    break;
            }
        }

        /// <summary>
        /// Missing or empty data leaves moveCount as it is (0 on a new instance); a stored string
        /// that isn't a number makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        private void Load()
        {            
            string data = PlayerPrefs.GetString("WorldMapMenu.data", string.Empty);

            if (!string.IsNullOrEmpty(data))
            {
                moveCount = System.Convert.ToInt32(data);
            }
        }

        private void Save()
        {            
            PlayerPrefs.SetString("WorldMapMenu.data", moveCount.ToString());
        }
        
        private void Start()
        {
            SharedPanel.Instance.setVisibleForArsenalButton(false, true, 0f, 0.05f);
            
            StartCoroutine(ProcessShowFade());
        }
        
        #region IEnumerators
        /// <summary>
        /// Fades the full-screen cover from opaque to clear over 0.5 s, then deactivates it so it
        /// no longer covers the map.
        /// </summary>
        private IEnumerator ProcessShowFade()
        {
            //Fade in
            loadingFade.gameObject.SetActive(true);
            loadingFade.color = new Color(1, 1, 1, 1);
            yield return loadingFade.DOFade(0.0f, 0.5f).SetTarget(gameObject).WaitForCompletion();
            loadingFade.gameObject.SetActive(false);
        }

        /// <summary>
        /// The reverse of ProcessShowFade: the cover stays active and ends fully opaque, ready for
        /// leaving the screen.
        /// </summary>
        private IEnumerator ProcessShowBlackout()
        {
            //Fade in
            loadingFade.gameObject.SetActive(true);
            loadingFade.color = new Color(1, 1, 1, 0);
            yield return loadingFade.DOFade(1.0f, 0.5f).SetTarget(gameObject).WaitForCompletion();
        }
        
        /// <summary>
        /// Both start flows end here: after 1.5 s the glow is stopped and LoadingMapMenu is opened.
        /// </summary>
        private IEnumerator ProcessStartCurrent()
        {
            yield return new WaitForSeconds(1.5f);
            
            if (scullTweener != null)
            {
                scullTweener.Kill();
            }
            
            menuManager.OpenMenu<LoadingMapMenu>();
        }

        /// <summary>
        /// Only the first buttons.Count - 1 buttons are searched, so the last button is never
        /// handled as the finished raid.
        /// </summary>
        private IEnumerator ProcessMoveToNextRaid()
        {
            actualRaidArrow.gameObject.SetActive(false);
            for (int i = 0; i < buttons.Count - 1; i++)
            {
                if (buttons[i].IsActual(raidId))
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.LevelComplete();
                    ShowParticles(buttons[i].transform.position);
                    buttons[i].MakePassed();

                    // The 0.75 s pause is measured with DateTime.Now and checked once per fixed
                    // update.
                    float waitTime = 750 / 1000.0f;
                    System.DateTime startTime = System.DateTime.Now;
                    while ((System.DateTime.Now - startTime).TotalSeconds <= waitTime)
                    {
                        yield return new WaitForFixedUpdate();
                    }

                    Save();

                    // Step 2 is the last raid of a group, so the counter resets to 0 and the map
                    // scrolls; otherwise, e.g. 0 becomes 1, the counter is saved and only the merc
                    // moves.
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
                        yield return StartCoroutine(ProcessMoveMercToNextRaid());
                    }

                    // Only the first button that matches is handled.
                    break;
                }
            }
            
            // This extra second also passes when no button matched, before the blackout and the
            // return to the main menu.
            float waitTime2 = 1000 / 1000.0f;
            System.DateTime startTime2 = System.DateTime.Now;
            while ((System.DateTime.Now - startTime2).TotalSeconds <= waitTime2)
            {
                yield return new WaitForFixedUpdate();
            }

            if (scullTweener != null)
            {
                scullTweener.Kill();
            }

            // The blackout is not awaited; LoadMainMenu runs in the same frame, and its
            // KillAll(true) completes the fade tween at full opacity.
            StartCoroutine(ProcessShowBlackout());
            LoadMainMenu();
        }

        /// <summary>
        /// Moves the shared particle system to the given point; Clear drops leftover particles
        /// before it plays again.
        /// </summary>
        private void ShowParticles(Vector3 position)
        {
            raidParticleSystem.transform.position = position;
            raidParticleSystem.Clear();
            raidParticleSystem.Play();
        }
        
        /// <summary>
        /// Any cards MapCards holds for raidId are handed out first, and the skull glow pulse is
        /// started again from clear afterwards. After that the merc moves to the button of the new
        /// CurrentRaidId.
        /// </summary>
        private IEnumerator ProcessMoveMercToNextRaid()
        {
            Debug.Log("ProcessMoveMercToNextRaid " + raidId + "  " + Singleton<PlayerProgressManager>.Instance.CurrentScullId);
            if (Singleton<MapCards>.Instance.haveCardsOnLevel(raidId))
            {
                Debug.Log("<color=yellow>есть карты для выдачи </color>");
                yield return StartCoroutine(ProcessGetCards());
                
                scull_glow.gameObject.SetActive(true);
                scull_glow.color = new Color(1, 1, 1, 0);
                
                scullTweener = scull_glow.DOFade(1.0f, 0.5f).SetLoops(-1, LoopType.Yoyo).OnKill(() =>
                {
                    scullTweener = null;
                }).SetTarget(gameObject);
            }

            for (int i = 0; i < buttons.Count - 1; i++)
            {
                if (buttons[i].IsActual(Singleton<PlayerProgressManager>.Instance.CurrentRaidId))
                {
                    int nextId = i;
                    
                    // The target button is locked while the merc travels for 1 s and is made
                    // actual only once the move tween has completed.
                    buttons[nextId].MakeLocked();

                    Tweener moveTweener = mercIcon.transform.DOMove(buttons[nextId].transform.position, 1f).SetTarget(gameObject);

                    yield return moveTweener.WaitForCompletion();

                    buttons[nextId].MakeActual();
                    break;     
                }
            }
        }

        /// <summary>
        /// Scrolls the map by one section. The skull, merc and glow are moved under buttonsParent,
        /// keeping their world positions, so they slide with the buttons. Backgrounds, points and
        /// buttons then all move to local Y -300 over 1 s.
        /// </summary>
        private IEnumerator ProcessAnimate()
        {
            float moveY = -300;
            float duration = 1;
            
            Vector3 backgroundsParentPos = backgroundsParent.localPosition;
            Vector3 pointsParentPos = pointsParent.localPosition;
            Vector3 buttonsParentPos = buttonsParent.localPosition;

            Transform scullParent = scull.transform.parent;
            scull.transform.SetParent(buttonsParent, true);
            
            Transform mercParent = mercIcon.transform.parent;
            mercIcon.transform.SetParent(buttonsParent, true);
            
            Transform scull_glowParent = scull_glow.transform.parent;
            scull_glow.transform.SetParent(buttonsParent, true);
            
            Tweener backgroundsTweener = backgroundsParent.DOLocalMoveY(moveY, duration).SetTarget(gameObject);
            Tweener pointsTweener = pointsParent.DOLocalMoveY(moveY, duration).SetTarget(gameObject);
            Tweener buttonsTweener = buttonsParent.DOLocalMoveY(moveY, duration).SetTarget(gameObject);
            
            // All three tweens have the same duration, so waiting on them one after another ends
            // at about the same time.
            yield return backgroundsTweener.WaitForCompletion();
            yield return pointsTweener.WaitForCompletion();
            yield return buttonsTweener.WaitForCompletion();

            // The controller is advanced before the relayout; UpdateBackgrounds and RecheckButtons
            // subtract CurrentPosition, so the rebuilt layout takes the place of the shifted one.
            worldMapController.MoveCurrentPosition(180);
            UpdateBackgrounds();
            RecheckButtons(Singleton<PlayerProgressManager>.Instance.CurrentRaidId);

            // SetParent with true keeps world positions, so the icons stay where the slide left
            // them.
            scull.transform.SetParent(scullParent, true);
            scull_glow.transform.SetParent(scull_glowParent, true);
            mercIcon.transform.SetParent(mercParent, true);
            
            // The parents go back to their saved local positions, and the relayout above already
            // uses the new CurrentPosition.
            backgroundsParent.localPosition = backgroundsParentPos;
            pointsParent.localPosition = pointsParentPos;
            buttonsParent.localPosition = buttonsParentPos;
            
            yield return StartCoroutine(ProcessMoveMercToNextRaid());

            if (scullTweener != null)
            {
                scullTweener.Kill();
            }
            
            // After the scroll and the merc move, the glow is stopped and the skull is hidden.
            scull.gameObject.SetActive(false);
        }

        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the index runs from 0 to childCount
        /// - 1; farmButtonsParent needs at least one child for GetChild to succeed.
        /// </summary>
        private IEnumerator ProcessStartFarmRaid()
        {
            currentFarmIndex = Random.Range(0, farmButtonsParent.childCount);

            WorldMapLevelButton farmRaidButton = GetCurrentFarmRaidButton();
            farmRaidButton.gameObject.SetActive(true);

            yield return new WaitForSeconds(750 / 1000.0f);

            Tweener moveTweener = mercIcon.transform.DOMove(farmRaidButton.transform.position, 1f).SetTarget(gameObject);
            yield return moveTweener.WaitForCompletion();

            yield return StartCoroutine(ProcessStartCurrent());
        }

        /// <summary>
        /// Uses the currentFarmIndex chosen by the earlier start pass: particles play at that farm
        /// button, then the merc walks back to the current main raid button.
        /// </summary>
        private IEnumerator ProcessCompleteFarmRaid()
        {
            SingletonMonoBehaviour<SoundManager>.Instance.LevelComplete();
            ShowParticles(GetCurrentFarmRaidButton().transform.position);

            yield return new WaitForSeconds(750 / 1000.0f);

            yield return mercIcon.transform.DOMove(GetCurrentRaidButton().transform.position, 1f).SetTarget(gameObject).WaitForCompletion();

            yield return new WaitForSeconds(1000 / 1000.0f);
            
            if (scullTweener != null)
            {
                scullTweener.Kill();
            }

            StartCoroutine(ProcessShowBlackout());
            LoadMainMenu();
        }
        #endregion

        /// <summary>
        /// KillAll(true) completes and kills every running DOTween tween, not only this screen's.
        /// Then MainMenu opens, CloudSaver saves and this screen is deactivated.
        /// </summary>
        private void LoadMainMenu()
        {
            DOTween.KillAll(true);
            menuManager.OpenMenu<MainMenu>();
            Singleton<CloudSaver>.Instance.Save();
            screenManager.DeactivateScreen<WorldMapScreen>();
        }

        #region Methods
        private WorldMapLevelButton GetCurrentFarmRaidButton()
        {
            return farmButtonsParent.GetChild(currentFarmIndex).GetComponent<WorldMapLevelButton>();
        }
        
        private WorldMapLevelButton GetCurrentRaidButton()
        {
            // Returns null when no button is actual for CurrentRaidId, which is how List.Find
            // reports no match.
            return buttons.Find(b => b.IsActual(Singleton<PlayerProgressManager>.Instance.CurrentRaidId));
        }

        /// <summary>
        /// Puts the merc at its spot at once, with no tween. The button for the mode's raid id must
        /// exist, because Find returns null and .transform would then throw.
        /// </summary>
        private void UpdateMercPosition()
        {
            Vector3 targetPos = Vector3.zero;

            switch (workMode)
            {
                case WorkMode.StartRaid:
                case WorkMode.StartFarmRaid:
                    targetPos = buttons.Find(b => b.IsActual(Singleton<PlayerProgressManager>.Instance.CurrentRaidId)).transform.position;
                    break;
                case WorkMode.CompleteRaid:
                    targetPos = buttons.Find(b => b.IsActual(Singleton<PlayerProgressManager>.Instance.CurrentRaidId - 1)).transform.position;
                    break;
                case WorkMode.CompleteFarmRaid:
                    targetPos = farmButtonsParent.GetChild(currentFarmIndex).position;
                    break;
            }

            mercIcon.transform.position = targetPos;
        }

        /// <summary>
        /// Exactly six backgrounds and four points are set, so both lists need at least that many
        /// entries. Each point sits at its controller Position minus CurrentPosition, and a point
        /// at Position 0 gets the start sprite.
        /// </summary>
        private void UpdateBackgrounds()
        {
            for (int i = 0; i < 6; i++)
            {
                backgrounds[i].Init(worldMapController.Sections[i], worldMapController.CurrentPosition);
            }

            for (int i = 0 ; i < 4; i++)
            {
                points[i].sprite = worldMapController.Points[i].Position == 0 ? startPointSprite : normalPointSprite;
                points[i].transform.localPosition = new Vector3(0, worldMapController.Points[i].Position - worldMapController.CurrentPosition, 0);
            }

        }

        /// <summary>
        /// Exactly twelve location buttons are placed. The section index is Position / Width in
        /// integer division, and its parity chooses the x offset. For example, Position 250 and
        /// Width 100 give section 2, so x is 21 and the button gets location id 3. All farm buttons
        /// are then hidden, and only the chosen one comes back in CompleteFarmRaid mode.
        /// </summary>
        private void RecheckButtons(int currentRaidId)
        {
            for (int i = 0; i < 12; i++)
            {
                WorldMapObject worldMapObject = worldMapController.Locations[i];

                int sectionIndex = worldMapObject.Position / worldMapObject.Width;
                buttons[i].transform.localPosition = new Vector3(sectionIndex % 2 == 0 ? 21 : -39, worldMapObject.Position + 39 - worldMapController.CurrentPosition, 0 );

                int fullWidthLocId = sectionIndex + 1;

                buttons[i].Init(fullWidthLocId, currentRaidId);
            }

            for (int i = 0; i < farmButtonsParent.childCount; i++)
            {
                farmButtonsParent.GetChild(i).gameObject.SetActive(false);
            }

            if (workMode == WorkMode.CompleteFarmRaid)
            {
                farmButtonsParent.GetChild(currentFarmIndex).gameObject.SetActive(true);
            }
        }
        
        private void UpdateScullPosition(int delta)
        {
            Vector3 targetPos = Vector3.zero;
            // Integer division snaps the raid id to its group of three. For example, CurrentRaidId
            // 7 with delta 0 gives (6 / 3) * 3 + 4 = 10, and with delta -1 gives (5 / 3) * 3 + 4 =
            // 7.
            scullLevel = ((Singleton<PlayerProgressManager>.Instance.CurrentRaidId - 1 + delta) / 3) * 3 + 4;
            targetPos = buttons.Find(b => b.IsActual(scullLevel)).transform.position;
            scull.transform.position = targetPos;
            scull.gameObject.SetActive(true);
            
            scull_glow.transform.position = targetPos;
        }

		#endregion methods

		#region IEnumerators

		/// <summary>
		/// Plays the shine and a white flash, then builds the cards for raidId from the pool, pairs
		/// them with reversedCards and stores CurrentScullId. It waits until the game object of
		/// every card is inactive. A second flash follows, the cards go back to the pool and the
		/// shine stops.
		/// </summary>
		private IEnumerator ProcessGetCards()
		{			
			List<Card> tempCards = new List<Card>();		

			SingletonMonoBehaviour<SoundManager>.Instance.GoldboxOpen();

            shine.gameObject.SetActive(true);
            shine.color = new Color(1, 1, 1, 0);
            shine.DOFade(1.0f, 0.9f).SetTarget(gameObject);
            shine.transform.localRotation = new Quaternion(0f, 0f, 0f, 0f);

            Tweener rotateTweener = shine.transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 3.8f).SetEase(Ease.Linear).SetLoops(-1).SetTarget(gameObject);

            yield return new WaitForSeconds(0.3f);

			whitefade.gameObject.SetActive(true);
			// Two 0.25 s yoyo loops fade the flash in and out again, after which it deactivates
			// itself.
			whitefade.DOFade(1.0f, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() => 
			{
				whitefade.gameObject.SetActive(false);
			}).SetTarget(gameObject);

			yield return new WaitForSeconds(0.25f);
			
            Debug.Log("<color=yellow>Выдача карт для уровня</color> " + raidId);
			int cc = MapCards.GetCardsCnt(raidId);
			// The cards are built from the last index down, and the Sort call below decides the
			// final order.
			for (int i = (cc-1); i >= 0; i--)
			{			
				Card c = GetMapCard(raidId, i);
                c.transform.localScale = new Vector3(0,1,1);
				tempCards.Add(c);
			}
            tempCards.Sort(Card.comparison);
	
			for (int i = tempCards.Count-1; i >= 0; i--)
			{               
                   
                // reversedCards must hold at least as many entries as there are cards; entry i
                // gets sorted card i and its rarity.
                reversedCards[i].goToUnscale = tempCards[i];
                reversedCards[i].cardRarity = tempCards[i].CardRarity;
				reversedCards[i].gameObject.SetActive(true);                
			}            
            Singleton<PlayerProgressManager>.Instance.CurrentScullId = scullLevel;           

            // Checked once per frame; the flag is taken before the yield, so the loop ends one
            // frame after the last card closes, or after a single frame when there are no cards.
            while (true)
			{
				bool isAllClosed = true;
				foreach (var c in tempCards)
				{
					isAllClosed &= ! c.gameObject.activeSelf;
				}
				
				yield return null;
                if (isAllClosed)
                {
                    break;
                }
            }
			whitefade.gameObject.SetActive(true);
			whitefade.DOFade(1.0f, 0.25f).SetLoops(2, LoopType.Yoyo).OnComplete(() => 
			{
				whitefade.gameObject.SetActive(false);
			}).SetTarget(gameObject);
			// The cards go back to the pool at the peak of the second flash, 0.25 s in, while the
			// flash is fully opaque.
			yield return new WaitForSeconds(0.25f);
			
			for (int i = 0; i < tempCards.Count; i++)
			{
				cardObjectPool.ReturnObject(tempCards[i].gameObject);
			}

            rotateTweener.Kill();
            shine.gameObject.SetActive(false);
		}
		#endregion

        /// <summary>
        /// Takes a Card from the pool, set to Common rarity, and fills it from MapCards entry
        /// (level, nom). A mercenary that is already unlocked becomes an "any" entry, and an "any"
        /// entry returns a random common card at once. Location and monster cards also unlock their
        /// entry, and weapon cards add the weapon to GlobalInventory. Enum.Parse throws when Type
        /// names no member, and First throws when nothing matches.
        /// </summary>
        private Card GetMapCard(int level, int nom)
        {            
            MapCardInfo cardInfo = Singleton<MapCards>.Instance.GetMapCard(level, nom);            
            
            Card card = cardObjectPool.Get().GetComponent<Card>();
            card.CardRarity = Card.Rarity.Common;

            card.needToRefreshArsenalButton = false;
        
            if (cardInfo.Id == MapCardType.mercenarie)
            {                   
                Debug.Log("попалась карта наемника " + cardInfo.Type);
                Mercenarie.MercType merc_type = (Mercenarie.MercType)System.Enum.Parse(typeof(Mercenarie.MercType), cardInfo.Type);
                Debug.Log("наемник типа " + merc_type);
                if (Singleton<Mercenaries>.Instance.IsUnlocked(merc_type))
                {
                    cardInfo = new MapCardInfo(MapCardType.any, "any");
                }
                else
                {
                    CardInfo cd = Singleton<Cards>.Instance.GetMercenarieCardInfoByType(merc_type);																											 	
                    card = OpenGoldboxMenu.GetCardByCardInfo(card, cd);
                    Debug.Log("карта типа " + card.CardType);
                } 
            }
            
            if (cardInfo.Id == MapCardType.any)
            {                
                Debug.Log("попалась карта ANY " + nom);
                card = OpenGoldboxMenu.GetRandomCard(Card.Rarity.Common, null, card);
                Debug.Log("карта типа " + card.CardType);
                return card;
            }
            
        
            if (cardInfo.Id == MapCardType.location)
            {
                // For location and credits entries, Type holds a number that is parsed with
                // Convert.ToInt32.
                int locId = System.Convert.ToInt32(cardInfo.Type);
                Location location = Singleton<Locations>.Instance.GetAll().First(l => l.Id == locId);
                card.Init(location);
                Singleton<Locations>.Instance.Unlock(location.Id);
            }
            
            if (cardInfo.Id == MapCardType.monster)
            {
                Monster.MnType monsterType = (Monster.MnType)System.Enum.Parse(typeof(Monster.MnType), cardInfo.Type);

                Monster monster = Singleton<Monsters>.Instance.GetAll().First(m => m.Type == monsterType);
                card.Init(monster);
                Singleton<Monsters>.Instance.Unlock(monster.Type);
            }
            
            if (cardInfo.Id == MapCardType.item)
            {                     
                IngameItem.ItType itemType = (IngameItem.ItType)System.Enum.Parse(typeof(IngameItem.ItType), cardInfo.Type);
            
                IngameItem item = Singleton<Items>.Instance.GetAll().First(i => i.Type == itemType);
            
                // Ammo items use InitItem with true; other kinds use the one-argument overload.
                if (IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo)
                {
                    card.InitItem(item, true);
                }
                else
                {
                    card.InitItem(item);
                }
            }
            
            if (cardInfo.Id == MapCardType.weapon)
            {
                Weapon.WpType weaponType = (Weapon.WpType)System.Enum.Parse(typeof(Weapon.WpType), cardInfo.Type);

                Weapon weapon = Singleton<WeaponsNew>.Instance.getWeaponCheckingLevel(weaponType);
                Singleton<GlobalInventory>.Instance.AddWeapon(weaponType);
                
                // Weapons with endless ammo use the InitWeapon overload that passes null and
                // false.
                if (weapon.EndlessAmmo == false)
                {
                    card.InitWeapon(weapon);
                }
                else
                {
                    card.InitWeapon(weapon, null, false);
                }
            }

            if (cardInfo.Id == MapCardType.credits)
            {
                var value = System.Convert.ToInt32(cardInfo.Type);
                card.InitCredits(value, true);
            }
            
            
            return card;
        }//Get card
    }
}
