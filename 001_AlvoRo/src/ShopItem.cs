/*
 * Shows one shop product: title, sprite, and a price that comes from the store for in-app products
 * or from the product's own in-game price. setProductInfo must run before any click, because it
 * sets the product and the inappMode flag that the click path reads. For in-app products, a
 * coroutine polls the store price each second and shows growing dots until the price arrives. Case
 * and DNA bundles that are cheaper per unit also get a discount badge. A click either starts a
 * store purchase or spends DNA directly. While the button is dimmed, clickAllowed stops both
 * pointer handlers from reacting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AlvoRo;
using DG.Tweening;
using UnityEngine.EventSystems;
using System;
using System.Text.RegularExpressions;

public class ShopItem : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [SerializeField]
    AlvoRo.SpriteHolder StaticShopProducts;

    [SerializeField]
    Image mainImage;
    [SerializeField]
    Text titleText, priceText;


    [SerializeField]
    RectTransform priceBarRect;

    public UnityEngine.Object prefabToLoad;

    [SerializeField]
    RectTransform priceIcon;

    public Action clickAction;

    RectTransform rectT;
    bool clickAllowed = true;
    RectTransform imageRect;
    /// <summary>
    /// Captured in Start; every punch restores it on completion.
    /// </summary>
    Vector3 defaultImageScale;
    ProductDescription product;

    public bool inappMode
    {
        get;
        private set;
    }

    void Start ()
    {
        rectT = this.GetComponent<RectTransform>();
        imageRect = mainImage.GetComponent<RectTransform>();
        defaultImageScale = imageRect.localScale;

    }

    void Update()
    {

    }

    public void setProductInfo(ProductDescription product)
    {
        this.product = product;

        this.titleText.text = "+" + AlvoRo.Singleton<LocalizationManager>.Instance.Get("shop." + product.key);
        this.mainImage.sprite = StaticShopProducts.GetSprite(product.key);
        this.mainImage.SetNativeSize();

        // Decides, for the rest of the item's life, between the store price path and the in-game
        // price path.
        inappMode = Store.isPresented(product.inapp);

        priceIcon.gameObject.SetActive(!inappMode);

        if (inappMode)
        {
            priceText.supportRichText = true;
            priceText.text = string.Empty;
            // Clears polling left by an earlier setProductInfo call; starting the coroutine by
            // name lets it be stopped the same way.
            StopAllCoroutines();
            StartCoroutine("refreshPrice");

            // With no network the button gets no re-enable timer; refreshPrice enables it again
            // once a price arrives.
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                disableButton();
            }

            if (product.productType == ProductTypes.Case || product.productType == ProductTypes.Dna)
            {
                // Price per unit. Example: 10 units for 5 USD against a maximum of 1 gives 0.5, so
                // bonusPercents is 100 − 50 = 50 and the badge reads "-50%".
                var price = (float)product.USD / (float) product.productCount;

                var maxPrice = product.productType == ProductTypes.Case ? Store.maximalChestPrice : Store.maximalDnaPrice;

                var bonusPercents = 100f - (price / maxPrice * 100f);

                bonusPercents = Mathf.Round(bonusPercents);

                // A unit price equal to or above the maximum would give zero or a negative
                // percentage, so no badge is made.
                if(price < maxPrice)
                {
                    // instantStart is left false, so the badge runs its on-screen check loop.
                    var bonus = RoundWithCount.CreateRound(this.transform, new Vector2(20, 15));

                    bonus.SetText("-" + bonusPercents + "%");
                }
            }
        }
        else
        {
            priceText.text = product.priceCount.ToString();
        }

    }


    IEnumerator refreshPrice()
    {
        var priceStr = Singleton<ShopHandler>.Instance.GetProductCost(product.inapp);

        // An empty string means the store has no price yet; the method retries by starting a new
        // run of itself after one second.
        if(priceStr == string.Empty)
        {
            yield return new WaitForSeconds(1f);
            // Starting from empty, the text goes ".", "..", "...", "....", ".....", then back to
            // ".".
            priceText.text = this.getDots(priceText.text);
            StartCoroutine("refreshPrice");
        }
        else
        {
            priceText.text = priceStr;
            // Jumps to its own position, so it makes one hop of height 1 over 0.2 s and ends where
            // it started.
            priceBarRect.transform.DOLocalJump(priceBarRect.transform.localPosition, 1f, 1, 0.2f);
            // Re-enables after 0.1 s, which also clears the disable applied when there was no
            // network.
            disableButton(0.1f);
        }
    }


    string getDots(string currentStr)
    {
        if(currentStr.Length < 5)
        {
            currentStr += ".";
        }
        else
        {
            currentStr = ".";
        }

        return currentStr;
    }


    /// <summary>
    /// Drops zero fractions and wraps characters in Unity rich-text size tags. Digits are large and
    /// bold, other characters smaller. A spacer goes before the first digit and before the first
    /// non-digit that is not a separator. For example, "99.00 RUB" becomes 99 and "руб". Values
    /// like "1,05" or "1,000" keep all their digits.
    /// </summary>
    public static string formatPrice(string text)
    {
        // The lookahead stops removal when another digit follows. "1.0" becomes "1", but in "1,05"
        // the zero is followed by 5, so nothing is removed.
        text = Regex.Replace(text, @"[,.]0{1,2}(?!\d)", string.Empty);

        text = text.Replace("RUB", "руб");

        var characters = text.ToCharArray();
        var result = string.Empty;

        int digitStart = -1;
        int digitsEnd = -1;

        for (int i = 0; i < characters.Length; ++i)
        {
            var ch = characters[i];

            int number;
            // Parsing one character succeeds only for a single digit.
            var isDigit = int.TryParse(ch.ToString(), out number);

            if (isDigit)
            {

                if (digitStart == -1)
                {
                    digitStart = i;
                    result += "<size=5>  </size>"; 
                }
                result += "<size=10><b>" + ch + "</b></size>";
            }
            else
            {
                // The two indices serve only as once-only flags. digitsEnd can trip before any
                // digit: in "$5" the small spacer goes before "$".
                if(!ch.ToString().Equals(",") && !ch.ToString().Equals(".") && digitsEnd == -1)
                {
                    digitsEnd = i;
                    result += "<size=3>  </size>";
                }

                result += "<size=8>" + ch + "</size>";
            }
        }

        return result;
    }

    public void OnPointerDown(PointerEventData data)
    {
        if(!clickAllowed)
        {
            return;
        }
        // On press the image shrinks by a fifth and then snaps back to its default scale.
        this.imageRect.DOPunchScale(-(Vector3.one / 5f), 0.25f, 1).OnComplete(() => { this.imageRect.localScale = this.defaultImageScale; }).SetTarget(this.gameObject);
    }

    public void OnPointerUp(PointerEventData data)
    {
        
    }

    void disableButton(float enableIn = -1f)
    {
        this.mainImage.raycastTarget = clickAllowed = false;
        // Subtracting white/5 lowers RGB and alpha by 0.2 each, and repeated calls darken further.
        // Re-enabling sets the colour to pure white, not to the previous colour.
        this.mainImage.color = this.mainImage.color - (Color.white / 5f);

        if(enableIn >= 0)
        {
            // Targets mainImage, not the game object, so DOTween.Kill on the object leaves a
            // pending re-enable in place.
            DOVirtual.DelayedCall(enableIn, () => { this.mainImage.color = Color.white; this.mainImage.raycastTarget = clickAllowed = true; }).SetTarget(this.mainImage);
        }
    }

    public void OnPointerClick(PointerEventData data)
    {
        if(!clickAllowed)
        {
            return;
        }

        if(clickAction != null)
        {
            clickAction.Invoke();
        }

        // Kills the press punch before the release punch so the two do not both drive the scale.
        DOTween.Kill(this.gameObject);

        this.imageRect.DOPunchScale(Vector3.one / 5f, 0.25f, 1).OnComplete(() => { this.imageRect.localScale = this.defaultImageScale; }).SetTarget(this.gameObject);

        SoundManager.Instance.ButtonClick();


        Debug.Log("inappMode " + inappMode);
        if(inappMode)
        {
            // Offline, an in-app click gives only the visual and sound feedback.
            if (AlvoRo.InternetChecker.InternetIsON)
            {

                // Removing before adding keeps a single subscription per item across repeated
                // clicks.
                Singleton<ShopHandler>.Instance.extraCallbackOnCancel -= canceled;
                Singleton<ShopHandler>.Instance.extraCallbackOnConsume -= consumed;
                Singleton<ShopHandler>.Instance.extraCallbackOnCancel += canceled;
                Singleton<ShopHandler>.Instance.extraCallbackOnConsume += consumed;

                Singleton<ShopHandler>.Instance.PurchaseInappByDescription(this.product);
                disableButton();
            }
        }
        else
        {
            OnProductPurchased();
        }
    }

    void canceled()
    {
        this.disableButton(0.1f);
        Debug.Log("ShopItem " + product.key + " purchase canceled");
    }

    void consumed()
    {
        this.disableButton(0.1f);
    }

    void OnProductPurchased()
    {
        if (!inappMode)
        {
            var purchased = false;

            // Only DNA-priced products are bought here; any other priceType leaves purchased false
            // and plays the reclick sound.
            if (product.priceType == ProductTypes.Dna)
            {
                if (Singleton<DNAs>.Instance.Value >= product.priceCount)
                {
                    Singleton<DNAs>.Instance.SpendDna(product.priceCount, "Shop." + product.key);
                    purchased = true;
                }
                else
                {
                    SharedPanel.Instance.ShakeDnaBar();
                }
            }

            if (!purchased)
            {
                SoundManager.Instance.ArsenaReclick();
                return;
            }

            // Only Credits products add to a balance in this path.
            if (product.productType == ProductTypes.Credits)
            {
                Singleton<Credits>.Instance.Value += product.productCount;
            }

        }
    }

    public float y
    {
        get
        {
            // Returns 0 until Start has cached the RectTransform.
            if(this.rectT == null)
            {
                return 0f;
            }

            return rectT.anchoredPosition.y;

        }
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        DOTween.Kill(this.gameObject);

        // Unsubscribes so the shop handler no longer calls into this destroyed item.
        Singleton<ShopHandler>.Instance.extraCallbackOnCancel -= canceled;
        Singleton<ShopHandler>.Instance.extraCallbackOnConsume -= consumed;
    }
}
