/*
 * Shows a timed offer banner for the mercenary type named by keyWord, which Start parses into a
 * MercType. Start fills in the sprite, title and store price, plays intro scaling, and starts a
 * coroutine that redraws the countdown each second. OnEnable restarts the countdown shortly after
 * the banner is enabled. When time runs out, the banner shrinks, calls refresh and destroys
 * itself. Clicks before then open an OfferDetails panel for the same keyWord.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AlvoRo;
using AlvoRo.Mercenarie;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopOffer : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [SerializeField]
    SpriteHolder sprites;


    [SerializeField]
    RectTransform priceBarRect;

    MercType mercType;
    public string keyWord = "Trooper";

    public Text title, timeText, price;
    public Image mainImage;

    public Action refresh;

    bool ended;

    UnityEngine.Object prefab;

    // Use this for initialization
    void Start()
    {
        // Enum.Parse throws if keyWord is not a MercType name; the match is case-sensitive.
        this.mercType = (MercType)Enum.Parse(typeof(MercType), keyWord);
        this.mainImage.sprite = sprites.GetSprite("banner_" + keyWord.ToLower() + "_start");
        this.title.text = Singleton<LocalizationManager>.Instance.Get("shop.offer_" + keyWord.ToLower());
        // From() starts the banner at zero scale and grows it to its current scale.
        this.transform.DOScale(Vector3.zero, 0.25f).From().SetTarget(this.gameObject);
        // A Y scale of 0 collapses the time text and the price bar, so the delayed tweens below
        // reveal them at 1 s and 1.2 s.
        this.timeText.transform.localScale = this.priceBarRect.localScale = new Vector3(1f, 0f, 1f);
        this.timeText.transform.DOScale(Vector3.one, 0.25f).SetDelay(1f).SetTarget(this.gameObject);
        this.priceBarRect.DOScale(Vector3.one, 0.25f).SetDelay(1.2f).SetTarget(this.gameObject);

        var info = Singleton<Offers>.Instance.GetOfferInfoByMercType(mercType);
        price.text = Singleton<ShopHandler>.Instance.GetProductCost(info.inapp);

        UpdateStatus();

    }


    // Update is called once per frame
    void Update()
    {
    }

    void OnEnable()
    {
        // On first activation OnEnable runs before Start; the delay lets Start set mercType first.
        DOVirtual.DelayedCall(0.1f, UpdateStatus);
    }

    void UpdateStatus()
    {
        // Stopping by name before starting keeps a single timer loop, even when Start and OnEnable
        // both call this.
        StopCoroutine("updateTimerCoroutine");
        StartCoroutine("updateTimerCoroutine");
    }

    IEnumerator updateTimerCoroutine()
    {
        var freshTime = Singleton<Timers>.Instance.timeLeftFresh(mercType);
        // Flooring TotalHours lets hours go past 24: 26 h 5 min 3 s shows as "26:05:03".
        timeText.text = Singleton<LocalizationManager>.Instance.Get("shop.offer_expires_in") +
                " " + string.Format("{0:00}:{1:00}:{2:00}", Math.Floor(freshTime.TotalHours), freshTime.Minutes, freshTime.Seconds);

        if (freshTime.TotalSeconds <= 0)
        {
            OfferEnded();
        }
        else
        {
            yield return new WaitForSeconds(1f);
            // Each tick waits on a new run of itself, adding one nesting level per second until
            // the offer ends.
            yield return StartCoroutine("updateTimerCoroutine");
        }
    }

    void UpdateTimer()
    {
    }

    void OfferEnded()
    {
        Debug.Log(keyWord + " offer ended");
        // Set before the shrink so clicks during the closing animation are ignored.
        ended = true;
        transform.DOScale(Vector3.zero, 0.5f).SetTarget(this.gameObject);
        // Runs after the 0.5 s shrink; refresh is called before this object is destroyed.
        DOVirtual.DelayedCall(0.5f, () => {
            if (refresh != null)
                refresh();
            Destroy(gameObject);
        }).SetTarget(this.gameObject);
    }

    public void OnPointerDown(PointerEventData data)
    {

        mainImage.rectTransform.DOPunchScale(-(Vector3.one / 5f), 0.25f, 1).OnComplete(() => { this.mainImage.rectTransform.localScale = Vector3.one; }).SetTarget(this.gameObject);

    }

    public void OnPointerUp(PointerEventData data)
    {

    }

    public void OnPointerClick(PointerEventData data)
    {
        if (ended)
        {
            return;
        }

        mainImage.rectTransform.DOPunchScale(Vector3.one / 5f, 0.25f, 1).OnComplete(() => { this.mainImage.rectTransform.localScale = Vector3.one; }).SetTarget(this.gameObject);

        showOffer();
    }

    void showOffer()
    {
        // The prefab is cached per banner, so each banner loads it on its first click.
        if (prefab == null)
        {
            const string path = "Prefabs/OfferDetails";
            prefab = Resources.Load(path);
        }


        var obj = Instantiate(prefab as GameObject);
        obj.transform.SetParent(SharedPanel.Instance.transform);
        obj.transform.localScale = Vector3.one;
        obj.transform.localPosition = Vector3.zero;
        obj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
        var component = obj.GetComponent<OfferDetails>();
        // Passes keyWord so the details panel shows the same offer.
        component.KeyWord = this.keyWord;
    }
}
