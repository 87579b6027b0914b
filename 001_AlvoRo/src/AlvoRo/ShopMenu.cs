/*
 * Builds and scrolls the shop screen. It fills one container with special offers for freshly
 * unlocked mercenaries and a grid below it with store products, then scrolls a moving part itself,
 * using a per-frame velocity. Startup does not wait for the shop handler's prices: it builds the
 * screen at once and rebuilds it when the prices arrive. Drags set the velocity, and Update decays
 * it, catches overscroll past either end and tweens the content back; a new drag kills any running
 * tween. The back buttons and the Android back event close the menu and then invoke OnClose.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlvoRo.Analytics;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace AlvoRo
{
    public class ShopMenu : CommonMenu, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler
    {
        [SerializeField]
        private Button backButton;
        [SerializeField]
        private Button altBackButton;
        [SerializeField]
        private GameObject tutorialShop;
        [SerializeField]
        private RectTransform storeItems;
        [SerializeField]
        private RectTransform specialOffers;
        [SerializeField]
        private RectTransform movingPart;

        [SerializeField]
        private UnityEngine.Object prefab;

        [SerializeField]
        private SpriteHolder StaticShopProducts;
        /// <summary>
        /// Scroll strength applied once at setup; moveInitial squares and scales it into the
        /// starting velocity.
        /// </summary>
        public float initialProgress;

        private List<ShopItem> shopItems;

        /// <summary>
        /// These defaults are replaced by the grid layout's cell height and vertical spacing in
        /// addStoreItems; lineHeight + space is one scroll row.
        /// </summary>
        private float lineHeight = 96f;

        private float space = 8f;

        /// <summary>
        /// Counts polls made while online in CheckProductsReady; StartingCoroutine resets it each
        /// time it re-initialises the shop handler.
        /// </summary>
        private int attempts;

        /// <summary>
        /// Limits the purchase-callback re-setup and its popup to one per polling run, and makes a
        /// sound play once prices finally arrive.
        /// </summary>
        private bool triedToReInitShopHandler;

        /// <summary>
        /// Scroll position, snapped to a whole number of rows, at which reclickArsenal last damped
        /// the velocity.
        /// </summary>
        private float lastClickedPosition = 48f;

        private float canvasScaleFactor = 1f;

        private UnityEngine.Object specialOfferPrefab;

        /// <summary>
        /// Scrollable height of the product grid; border adds the offers height to it, giving the
        /// lowest scroll position before the bottom pull-back starts.
        /// </summary>
        private float contentHeight;

        private float border;

        /// <summary>
        /// Tween currently moving the content; while it plays, Update does not apply its own
        /// pull-back.
        /// </summary>
        private Tweener mover;

        private float checkDistance;

        /// <summary>
        /// Scroll velocity in units per frame, set by drags and decayed every Update.
        /// </summary>
        private float delta;

        public Action OnClose;

        public string fromParam = string.Empty;

        /// <summary>
        /// The source tag and initial progress are only stored here; Start reads them later,
        /// through afterStart and the analytics call.
        /// </summary>
        public static ShopMenu CreateFrom(string from, MenuManager menuManager = null, float initialProgress = 0f)
        {
            if (menuManager == null)
            {
                menuManager = FindObjectOfType<MenuManager>();
            }
            ShopMenu shopMenu = ((Component)menuManager.OpenMenu<ShopMenu>()).GetComponent<ShopMenu>();
            shopMenu.fromParam = from;
            shopMenu.initialProgress = initialProgress;
            return shopMenu;
        }

        private void Start()
        {
            // Unity's bool conversion is false for a destroyed object, so the coroutine only
            // starts on a live one.
            if ((bool)gameObject.gameObject)
            {
                StartCoroutine("StartingCoroutine");
            }
        }

        private IEnumerator StartingCoroutine()
        {
            // Without prices the shop is still built right away with what is available, and
            // CheckProductsReady then polls until it can rebuild it.
            if (!Singleton<ShopHandler>.Instance.pricesAquired)
            {
                Singleton<ShopHandler>.Instance.Init();
                yield return new WaitForSeconds(0.1f);
                attempts = 0;
                triedToReInitShopHandler = false;
                StartCoroutine("CheckProductsReady");
                afterStart();
            }
            else
            {
                afterStart();
            }
        }

        /// <summary>
        /// Polls once a second. Offline waits are not counted; online ones are, and after 100 of
        /// them control returns to StartingCoroutine, which calls Init again and resets both
        /// counters. Once prices are acquired, the screen is rebuilt through afterStart.
        /// </summary>
        private IEnumerator CheckProductsReady()
        {
            if (Singleton<ShopHandler>.Instance.pricesAquired)
            {
                afterStart();
                if (triedToReInitShopHandler)
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.ArsenaReclick();
                }
            }
            else
            {
                yield return new WaitForSeconds(1f);
                if (!InternetChecker.InternetIsON)
                {
                    StartCoroutine("CheckProductsReady");
                }
                else
                {
                    if (!triedToReInitShopHandler)
                    {
                        Singleton<ShopHandler>.Instance.SetupPurchaseCallbacks();
                        Debug.Log("<color=yellow> попытка ре-инициализировать ShopHandler</color>");
                        DSPopup.CreateSystem("Shop Menu", "Попытка ре-инициализировать ShopHandler");
                        triedToReInitShopHandler = true;
                    }
                    attempts++;
                    if (attempts < 100)
                    {
                        StartCoroutine("CheckProductsReady");
                    }
                    else
                    {
                        StartCoroutine("StartingCoroutine");
                    }
                }
            }
        }

        /// <summary>
        /// Can run more than once: each listener is removed before it is added, so one handler
        /// stays per button, and both containers are cleared and refilled. Offers are built before
        /// products so that the grid's position and border use the final offers height.
        /// </summary>
        private void afterStart()
        {
            backButton.onClick.RemoveListener(OnBackButtonClicked);
            backButton.onClick.AddListener(OnBackButtonClicked);
            altBackButton.onClick.RemoveListener(OnBackButtonClicked);
            altBackButton.onClick.AddListener(OnBackButtonClicked);
            canvasScaleFactor = canvas.scaleFactor;
            checkSpecialOffers();
            addStoreItems();
            SharedPanel.Instance.setVisibleForArsenalButton(visible: false, immediately: true, 0f, 0.05f, animated: true);
            SharedPanel.Instance.setVisibleForMoneyBars(visible: true, immediately: true);
            // The delayed analytics call targets this object, so DOTween.Kill on it in OnBeginDrag
            // also cancels a call still pending.
            DOVirtual.DelayedCall(0.1f, sendAnalyticEvent).SetTarget(gameObject);
            moveInitial();
        }

        private void moveInitial()
        {
            // Example: initialProgress 0.5 gives 0.25 * 115 = 28.75 units per frame, which Update
            // then decays.
            delta = initialProgress * initialProgress * 115f;
        }

        private void sendAnalyticEvent()
        {
            Singleton<AnalyticsWrapper>.Instance.LogEvent("Shop_Visit", new Dictionary<string, object>
            {
                { "shop_from", fromParam }
            });
            Debug.Log("логируем shop_visit " + fromParam);
            AppsFlyer.trackRichEvent("shop_visit", new Dictionary<string, string>
            {
                { "shop_from", fromParam }
            });
        }

        /// <summary>
        /// Children are gathered first and destroyed afterwards, rather than destroyed while the
        /// transform is being enumerated.
        /// </summary>
        private void clearTransform(Transform t)
        {
            List<GameObject> childList = new List<GameObject>();
            foreach (Transform item in t)
            {
                childList.Add(item.gameObject);
            }
            childList.ForEach(delegate(GameObject child)
            {
                Destroy(child);
            });
        }

        private void checkSpecialOffers()
        {
            Debug.Log("<color=pink>checkSpecialOffers</color>");
            // A nonzero internetReachability means some network is reachable. Without prices or a
            // network, the offers container keeps its previous children and height.
            if (Singleton<ShopHandler>.Instance.pricesAquired && Application.internetReachability != 0)
            {
                IEnumerable<Mercenarie> allUnlocked = Singleton<Mercenaries>.Instance.GetAllUnlocked();
                clearTransform(specialOffers);
                specialOffers.sizeDelta = new Vector2(specialOffers.sizeDelta.x, 0f);
                foreach (Mercenarie item in allUnlocked)
                {
                    if (item.Type == Mercenarie.MercType.DeltaScout)
                    {
                        continue;
                    }
                    // An offer is created only while the mercenary's fresh-unlock timer still has
                    // time left.
                    bool num = Singleton<Timers>.Instance.IsFreshlyUnlocked(item.Type);
                    if (num)
                    {
                        double num2 = Singleton<Timers>.Instance.timeLeftFresh(item.Type).TotalSeconds;
                        if (num2 > 0.0)
                        {
                            createSpecialOffer(item.Type);
                        }
                    }
                }
                // Anchors the product grid directly below the offers.
                storeItems.anchoredPosition = Vector2.down * specialOffers.sizeDelta.y;
            }
        }


        /// <summary>
        /// Each offer adds 86 units to the offers container; its refresh callback removes them and
        /// moves the grid up to match. Example: two offers make the container 172 high and put the
        /// grid at y = -172; one refresh brings these back to 86 and -86.
        /// </summary>
        private ShopOffer createSpecialOffer(Mercenarie.MercType mType)
        {
            if (specialOfferPrefab == null)
            {
                specialOfferPrefab = Resources.Load("Prefabs/ShopOffer");
            }
            GameObject gameObject = Instantiate(specialOfferPrefab as GameObject);
            gameObject.transform.SetParent(specialOffers);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;
            specialOffers.sizeDelta += Vector2.up * 86f;
            ShopOffer component = gameObject.GetComponent<ShopOffer>();
            component.keyWord = mType.ToString();
            Offers.OfferInfo offerInfoByMercType = Singleton<Offers>.Instance.GetOfferInfoByMercType(mType);
            component.price.text = Singleton<ShopHandler>.Instance.GetProductCost(offerInfoByMercType.inapp);
            component.refresh = delegate
            {
                specialOffers.sizeDelta -= Vector2.up * 86f;
                storeItems.anchoredPosition = Vector2.down * specialOffers.sizeDelta.y;
            };
            return component;
        }

        private void addStoreItems()
        {
            List<ProductDescription> products = Singleton<Store>.Instance.GetProducts();
            clearTransform(storeItems);
            storeItems.anchoredPosition = Vector2.down * specialOffers.sizeDelta.y;
            shopItems = new List<ShopItem>();
            string text = string.Empty;
            for (int i = 0; i < products.Count; i++)
            {
                ProductDescription product = products[i];
                // A product whose in-app is presented is left out only when prices are missing and
                // no network is reachable; every other product is listed.
                if (Store.isPresented(product.inapp) && !Singleton<ShopHandler>.Instance.pricesAquired && Application.internetReachability == NetworkReachability.NotReachable)
                {
                    continue;
                }
                ShopItem shopItem = createShopItem();
                // Collects every listed product key, logged together in one message after the
                // loop.
                text = text + "shop." + product.key + "\n";
                shopItem.setProductInfo(product);
                shopItems.Add(shopItem);
                shopItem.clickAction = delegate
                {
                    Debug.Log("shopitem " + shopItem);
                };
            }
            Debug.Log(text);
            GridLayoutGroup component = storeItems.GetComponent<GridLayoutGroup>();
            lineHeight = component.cellSize.y;
            space = component.spacing.y;
            // Integer division counts pairs of products, less two. Example: 10 products, cell
            // height 96, spacing 8 give 104 * (5 - 2) = 312; fewer than six products give zero or
            // a negative height.
            contentHeight = (lineHeight + space) * (float)(shopItems.Count / 2 - 2);
            border = contentHeight + specialOffers.sizeDelta.y;
        }

        private ShopItem createShopItem()
        {
            if (prefab == null)
            {
                prefab = Resources.Load("Prefabs/ShopItem");
            }
            GameObject obj = Instantiate(prefab as GameObject);
            obj.transform.SetParent(storeItems);
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            return obj.GetComponent<ShopItem>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // The shop tutorial is shown only when ads are not locked, the app has launched more
            // than once and the raid id is at least 10.
            if (!PlayerProfile.AdsLocked && PlayerProfile.LaunchCount > 1 && Singleton<PlayerProgressManager>.Instance.CurrentRaidId >= 10)
            {
                tutorialShop.SetActive(true);
            }
            else
            {
                tutorialShop.SetActive(false);
            }
            // Registered here and removed in OnDisable, so only an enabled shop answers the
            // Android back event.
            AndroidInputManager.addEvent(OnBackButtonClicked);
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            AndroidInputManager.removeEvent(OnBackButtonClicked);
        }

        private void Update()
        {
            float y = movingPart.anchoredPosition.y;
            // Once the content has moved more than one row from the last snapped position, it
            // snaps that position and damps the velocity. Example with a 104 row: y = 220 gives
            // |220 - 48| = 172 > 104, so lastClickedPosition becomes round(2.12) * 104 = 208.
            if (Mathf.Abs(y - lastClickedPosition) > lineHeight + space)
            {
                lastClickedPosition = Mathf.Round(y / (lineHeight + space)) * (lineHeight + space);
                reclickArsenal();
            }
            // num is 0 above the top edge (y < 0), 1 past border, and 0.5 in between.
            float num = 0.5f;
            if (y < 0f)
            {
                num = 0f;
            }
            if (y > border)
            {
                num = 1f;
            }
            // Outside the bounds the velocity shrinks by 0.8 * 0.95 = 0.76 per frame; inside, only
            // by 0.95.
            if (num <= 0f || num >= 1f)
            {
                delta *= 0.8f;
            }
            delta *= 0.95f;
            // Drag deltas are in screen pixels, so dividing by the canvas scale factor converts
            // them to canvas units.
            movingPart.anchoredPosition += new Vector2(0f, delta / canvasScaleFactor);
            // Pull-back runs only while the primary button is up and no mover tween is playing.
            if (!Input.GetMouseButton(0) && ((object)mover == null || ((object)mover != null && !mover.IsPlaying())))
            {
                if (Mathf.Abs(delta) < 10f)
                {
                    if (num <= 0f)
                    {
                        // Overscroll at the top tweens the first item back into place over
                        // overshoot / 200 seconds, so y = -100 takes 0.5 s. This needs at least
                        // one shop item.
                        centerItem(shopItems[0], (0f - y) / 200f, Ease.InOutSine);
                        return;
                    }
                    if (num >= 1f)
                    {
                        // Past the bottom, (border - y) / 15 is negative and pulls the velocity
                        // back. Example: y = border + 60 adds -4, and since delta > -60, the
                        // content tweens to border - 20 over max(0.4, 0.3) = 0.4 s.
                        delta += (border - y) / 15f;
                        if (delta > border - y)
                        {
                            moveContentY(contentHeight - 20f + specialOffers.sizeDelta.y, Mathf.Max(0.4f, Mathf.Abs(border - y) / 200f), Ease.InOutSine);
                        }
                        return;
                    }
                }
                if (Mathf.Abs(delta) > lineHeight + space)
                {
                    CorrectVisibility();
                }
            }
        }

        private void CorrectVisibility()
        {
        }

        private void reclickArsenal()
        {
            delta *= 0.65f;
        }

        /// <summary>
        /// Tweens the content to -item.y minus half a row. The velocity is zeroed so that Update's
        /// own motion does not fight the tween.
        /// </summary>
        public void centerItem(ShopItem item, float time = 0.25f, Ease ease = Ease.InOutCirc)
        {
            delta = 0f;
            mover = movingPart.DOLocalMoveY(0f - item.y - lineHeight / 2f, time).SetEase(ease)
                .SetTarget(gameObject)
                .OnComplete(CorrectVisibility);
            if (Mathf.Abs(movingPart.anchoredPosition.y + item.y) > space * 2f)
            {
                reclickArsenal();
            }
        }

        public void moveContentY(float y, float time = 0.25f, Ease ease = Ease.InOutCirc)
        {
            delta = 0f;
            // Zeroing delta and keeping the tween in mover stops Update from moving the content
            // until the tween ends.
            mover = movingPart.DOLocalMoveY(y, time).SetEase(ease)
                .SetTarget(gameObject)
                .OnComplete(CorrectVisibility);
        }

        public void OnDrag(PointerEventData data)
        {
            // The velocity becomes this frame's vertical pointer movement, and Update applies it.
            delta = data.delta.y;
        }

        public void OnPointerDown(PointerEventData data)
        {
            // Touching the content stops any coasting.
            delta = 0f;
        }

        public void OnBeginDrag(PointerEventData data)
        {
            // Kills every tween targeted at this object, including a pending analytics call and
            // the mover, so the drag takes over.
            DOTween.Kill(gameObject);
            if (mover != null && mover.IsPlaying())
            {
                mover.Kill();
                mover = null;
            }
        }

        public void OnEndDrag(PointerEventData data)
        {
        }

        private void OnBackButtonClicked()
        {
            menuManager.CloseMenu<ShopMenu>();
            if (OnClose != null)
            {
                OnClose();
            }
        }
    }
}
