/*
 * Shows the inventory's weapons as a horizontally scrolling strip of cards for the mercenary given
 * to SetMerc, which must be called before Start because InitWeapons reads it. Start builds the
 * cards, centers the mercenary's current weapon and refreshes the arsenal button. Dragging sets a
 * per-frame velocity that Update applies with decay, damping it with a click at each slot
 * boundary, pulling back past either end and tweening to the nearest card once it slows. Clicking
 * a card centers it, moves the shine to it and equips its weapon.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using Pool;
using DG.Tweening;
using System.Linq;
using System.Collections.Generic;

namespace AlvoRo {
public class ArsenalMenu : CommonMenu, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler {

	private const float DistanceBetweenElements = 106;

	[SerializeField]
	private Button backButton;

	[SerializeField]
	private Button altBackButton;

	[SerializeField]
	private RectTransform content;

	private Mercenarie currentMercenarie;

	
	/// <summary>
	/// Built with a running card index first and the weapon type second, in the inventory's key
	/// order, with axes left out.
	/// </summary>
	private List<Pair<int, Weapon.WpType>> globalWeapons;

	private Dictionary<Weapon.WpType, int> weaponIdByType;

	/// <summary>
	/// Stays -1 until the mercenary's weapon is found among the cards; UpdateSelection shines the
	/// card whose index equals it.
	/// </summary>
	int equipedIndex;

	
	#region ()
	[SerializeField]
	UnityEngine.Object arsenalCardPrefab;

	private List<ArsenalCard> arsenalCards; 
	
	private float cardWidth = 96f;
	private float space = 8f;
	/// <summary>
	/// Content position of the last slot click; Update clicks again once the content has moved more
	/// than one slot (104 units) from it.
	/// </summary>
	private float lastClickedPosition = 48f;
	#endregion

	private Dictionary<Weapon.WpType, ArsenalCard> firstCardsByType;

	private float canvasScaleFactor = 1f;
	private bool predicting = true;

	private SortedDictionary<Weapon.WpType, int> currentWeapons;

	public void SetMerc (Mercenarie merc) {
		currentMercenarie = merc;
	}
	
	private float contentWidth;

	/// <summary>
	/// Horizontal scroll velocity in screen pixels per frame: OnDrag sets it, Update decays it, and
	/// taps and centering zero it.
	/// </summary>
	private float delta;

	private Tweener mover;

	private void Start()
	{
		backButton.onClick.AddListener(OnBackButtonClicked);
		altBackButton.onClick.AddListener(OnBackButtonClicked);

		canvasScaleFactor = canvas.scaleFactor;

		// Must exist before InitWeapons, because InitCards and the centering lookup both read it.
		firstCardsByType = new Dictionary<Weapon.WpType, ArsenalCard>(); 
		InitWeapons();

		updateArsenalButton();
	}
	
	private void InitWeapons()
	{
		int cardIndex = 0;
		globalWeapons = new List<Pair<int, Weapon.WpType>>();
		equipedIndex = -1;

		currentWeapons = Singleton<GlobalInventory>.Instance.GetWeapons();

		Debug.Log("<color=white>Init weapons</color> " +equipedIndex+" globalWeapons.Count " + currentWeapons.Count());

        Weapon.WpType defaultWeaponType = Singleton<Mercenaries>.Instance.GetDefaultWeaponTypeByMerc(currentMercenarie);
        // With an empty inventory the mercenary's default weapon is written into the returned
        // dictionary with count 1, so the strip still gets one card.
        if (currentWeapons.Count == 0) {
            Debug.Log("не было оружия");
            currentWeapons[defaultWeaponType] = 1;
        }

		// Dictionary keys are unique, so each weapon type yields one entry and, later, exactly one
		// card.
		foreach (var wpType in currentWeapons) {
			if (Weapon.IsAxe(wpType.Key)) continue;
			globalWeapons.Add(new Pair<int, Weapon.WpType>(cardIndex++, wpType.Key));
		}
		Debug.Log("инициировано оружия "+globalWeapons.Count()+"  = "  + cardIndex);
		InitCards();
		UpdateWeapons();
		var weaponTypeByMerc =
			Singleton<GlobalInventory>.Instance.GetActualWeaponNew(currentMercenarie).Type;
		ArsenalCard card = getFirstCardByType(weaponTypeByMerc);
		// When the equipped type has no card (for example an axe, which is skipped above), nothing
		// shines and the strip keeps its starting position.
		if (card == null) return;

		equipedIndex = card.index;

		DOVirtual.DelayedCall(0.05f, () => {
			card.enableShine(true, true);
		});

		UpdateSelection(false);

		// Moving the content by the negative of card.x puts that card at the centre.
		content.anchoredPosition = new Vector2(-card.x, 0);
		CorrectVisibility();
	}

	

	/// <summary>
	/// Orders by the color index parsed as an integer, then by enum value; Int32.Parse throws if
	/// the color index isn't numeric.
	/// </summary>
	private int comparison(KeyValuePair<Weapon.WpType, int> p1, KeyValuePair<Weapon.WpType, int> p2) {
		int color1 = Int32.Parse( ArsenalCard.GetColorIndexByWeaponType(p1.Key) );
		int color2 = Int32.Parse( ArsenalCard.GetColorIndexByWeaponType(p2.Key) );
		if (color1 == color2) {
			return p1.Key - p2.Key;
		}
		return color1 - color2;
	}


	private void InitCards()
	{
		arsenalCards = new List<ArsenalCard>();
		var weaponsCount = globalWeapons.Count();
		int cardIndex = 0;
		for (int i = 0; i < weaponsCount; i++) {
			Weapon.WpType wpType = globalWeapons[i].Y;
			ArsenalCard card;

			card = getFirstCardByType(wpType);

			// Because the types are unique this branch runs for every entry, so card i always
			// matches globalWeapons[i], which UpdateWeapons relies on.
			if (card == null) {
				card = createArcenalCard();
				firstCardsByType[wpType] = card;

				card.index = cardIndex;
				// Slots are 104 units apart: card 0 at x 0, card 3 at x 312, all 5 units down.
				card.GetComponent<RectTransform>().anchoredPosition = new Vector2( cardIndex * (cardWidth + space),  -5);

				arsenalCards.Add(card);
				card.clickAction = () => {
					cardClicked(card);
				};
				cardIndex++;

				continue;
			}
		}
        // Farthest scroll offset: with 5 cards, 104 × 4 = 416, so the content may rest between
        // -416 and 0.
        contentWidth = (cardWidth + space) * (arsenalCards.Count - 1);
	}
	


	private void CorrectVisibility() {
		foreach (ArsenalCard card in arsenalCards) {
			float cardX = card.x + content.anchoredPosition.x;

			// Cards more than two slots (208 units) from the centre are deactivated; with the
			// content at -208, card 0 sits at exactly 208 and stays visible while card 5 at 312 is
			// hidden.
			if (Mathf.Abs(cardX) > (cardWidth + space) * 2)  {
				if (card.gameObject.activeSelf) {
					card.gameObject.SetActive(false);
				}
				continue;
			}
			if (!card.gameObject.activeSelf) {
				card.gameObject.SetActive(true);
			} 

		}

	}
	


	private void EquipWeaponFromCard(ArsenalCard card)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.ReloadWeapon();
		Singleton<GlobalInventory>.Instance.EquipWeapon(currentMercenarie.Type, card.weapon.Type, true);
		updateArsenalButton();
	}

	private void OnEquipButtonClicked()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.ReloadWeapon();
		updateArsenalButton();
	}
    

    private void updateArsenalButton() {

		Weapon curWeapon = null;

		curWeapon = Singleton<GlobalInventory>.Instance.GetActualWeaponNew(currentMercenarie);
		ArsenalButton.Instance.Init(curWeapon, currentMercenarie);
	}


	private void UpdateWeapons(bool doinit = true) {
		for (int i = 0; i < arsenalCards.Count; i++) {
			ArsenalCard card = arsenalCards[i];
			if (doinit) {
				card.Init(Singleton<WeaponsNew>.Instance.getWeaponCheckingLevel(globalWeapons[i].Y), false, currentMercenarie, this);
			}
		}
	}
	

	

	private void UpdateSelection(bool animated = true) 
	{
		for (int i = 0; i < arsenalCards.Count; i++) {
			ArsenalCard cardForUpdate = arsenalCards[i];
			// Each lambda captures its own loop-local card, so every delayed call updates the
			// right card.
			DOVirtual.DelayedCall(0.05f, () => {
				cardForUpdate.enableShine(cardForUpdate.index == equipedIndex, animated);
			});
		}
	}

	private ArsenalCard getFirstCardByType(Weapon.WpType wpType) 
	{
		ArsenalCard card = null;
		if (firstCardsByType.ContainsKey(wpType)) {
			card = firstCardsByType[wpType];
		}
		return card;
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		AndroidInputManager.addEvent(OnBackButtonClicked);
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		AndroidInputManager.removeEvent(OnBackButtonClicked);
	}

	void Update() 
	{
		// Velocity is divided by the canvas scale to turn screen pixels into canvas units, and
		// loses 5% every frame.
		content.anchoredPosition += new Vector2(delta/canvasScaleFactor, 0);
		delta *= 0.95f;

		float anchorX = content.anchoredPosition.x;
		if (Mathf.Abs(anchorX - lastClickedPosition) > cardWidth + space) {

			// Snaps to the nearest slot multiple: from 48, reaching -160 gives round(-1.54) = -2,
			// so the new mark is -208.
			lastClickedPosition = Mathf.Round(anchorX / (cardWidth + space)) * (cardWidth + space);

			reclickArsenal();
		}


		// While the button is held the drag drives the content, so no snapping or edge pull
		// happens.
		if (Input.GetMouseButton(0)) { return; }
		if (mover == null ||  (mover != null && mover.IsActive()) ) {
			// Once the speed falls below about one screen pixel per frame, scrolling stops and the
			// nearest card is tweened to the centre.
			if (Mathf.Abs(delta) != 0 && Mathf.Abs(delta) < canvasScaleFactor) {
				delta = 0;
				centerClosest();
			}

			if (Mathf.Abs(delta) > cardWidth + space) {
				CorrectVisibility();
            }

			if (anchorX > 0) {
				// Past the first card the velocity is pulled back by one fifteenth of the
				// overshoot each frame; at 30 units over, 2 is subtracted.
				delta -= anchorX / 15f;
				if (delta < anchorX) {
					centerClosest(showNeighbors: true);
				}
				return;
			}
			
			if (anchorX < - contentWidth) {
				delta -= (contentWidth + anchorX) / 15f;

                if (delta > contentWidth + anchorX)
                {
                    centerClosest(showNeighbors: true);
                }
                return;
			}
		}
	}

	
	private void reclickArsenal() {
		// Each slot crossing keeps 65% of the speed; the click volume is the remaining speed over
		// 15, clamped to 0–1.
		delta *= 0.65f;
		SingletonMonoBehaviour<SoundManager>.Instance.ArsenaReclick(Mathf.Clamp01(Mathf.Abs(delta)/15));

		CorrectVisibility();

	}

	


	public void OnDrag(PointerEventData data) {
		delta = data.delta.x;
	}
	
	public void OnPointerDown(PointerEventData data) {
		delta = 0;
	}
	
	public void OnBeginDrag(PointerEventData data) {
		// Stops any centering tween so the drag takes over immediately.
		DOTween.Kill(gameObject);
		mover.Kill();
		mover = null;
	}
	
	public void OnEndDrag(PointerEventData data) {
		CorrectVisibility();
	}

	private ArsenalCard createArcenalCard() {
		// Falls back to loading the prefab from Resources when none is assigned in the inspector.
		if (arsenalCardPrefab == null) {
			arsenalCardPrefab = Resources.Load("Prefabs/ArsenalCard");
		}
		var go = Instantiate(arsenalCardPrefab as GameObject);
		go.transform.SetParent(content);
		// SetParent keeps the world position by default, so local scale and position are reset to
		// sit inside the content.
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		return go.GetComponent<ArsenalCard>();
	}

	private void cardClicked(ArsenalCard card) {
		equipedIndex = card.index;
		centerCard(card, 0.25f, Ease.InOutCirc);
		UpdateSelection();
		EquipWeaponFromCard(card);
	}

	private void centerClosest(Ease ease = Ease.OutBack, bool showNeighbors = false) {
		// A centering tween already running is left alone.
		if (mover != null && mover.IsPlaying()){ return; }

		var closest = closestCard;
		if (closest != null) {
			CorrectVisibility();
			// The duration grows with distance: 40 units gives 40/200 + 0.2 = 0.4 s, capped at 1
			// s.
			centerCard(closestCard, Mathf.Min(1f, checkDistance/200 + 0.2f), Ease.OutBack);
			closestCard.gameObject.SetActive(true);

			if (showNeighbors) {
				showCardIndex(closest.index - 1);
				showCardIndex(closest.index + 1);
				
				
				// The first card has no left neighbour, so the second card to its right is shown
				// as well.
				if (closest.index == 0) {
					showCardIndex(closest.index + 2);
				}
			}
		}
	}


	private void showCardIndex(int index = 0) {
		if (index < 0) {
			return ;
		}
		if (index > arsenalCards.Count - 1) {
			return;
		}
		arsenalCards[index].gameObject.SetActive(true);
	}

	private float checkDistance = 0;
	public void centerCard(ArsenalCard card, float time = 0.25f, Ease ease = Ease.InOutCirc) {
		delta = 0;
		// Targeting the gameObject lets DOTween.Kill(gameObject) in OnBeginDrag and OnDisable stop
		// this tween.
		mover = content.DOLocalMoveX(-card.x, time)
			.SetEase(ease)
			.SetTarget(gameObject)
			.OnComplete(() => {
				CorrectVisibility();
			});
		// The position is read before the tween has moved, so a click plays only if the card
		// starts more than 16 units from the centre.
		if ( Mathf.Abs(content.anchoredPosition.x + card.x) > space * 2) {
			reclickArsenal();
		}
	}

	private ArsenalCard closestCard {
		get {
			if (arsenalCards.Count < 1) return null;
			ArsenalCard closestCard = arsenalCards[0];
			checkDistance = 100000;
			foreach (ArsenalCard card in arsenalCards) {
				float distance = Mathf.Abs( card.x  + content.anchoredPosition.x);
				if (predicting) {
					// Adding delta squared to every card doesn't change which card wins; it only
					// raises checkDistance, which makes centerClosest's tween longer at higher
					// speed.
					distance += delta * delta;
				}
				if (distance < checkDistance) {
					closestCard = card;
					checkDistance = distance;
				}
			}
			return closestCard;
		}
	}

	#region UI callbacks
	public void OnBackButtonClicked()
	{
		menuManager.CloseMenu<ArsenalMenu>();
	}
	#endregion

}

}
