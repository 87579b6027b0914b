/*
 * Shows progress as var1 out of var2, both as "a/b" text and as a mask whose width is the filled
 * fraction of the bar. When the bar is full, the arrow shows and bobs in a loop, and the bar turns
 * green. Pressing a full bar then flashes it blue for 0.1 seconds before calling clickAction.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AlvoRo;
using DG.Tweening;

public class ProgressBar : MonoBehaviour , IPointerDownHandler
{
    [SerializeField]
    RectTransform mask;

    [SerializeField]
    Text count;

    [SerializeField]
    Image arrow;

    [SerializeField]
    SpriteHolder cardCoverSpriteHolder;

    private RectTransform rect;
    private Vector2 defaultArrowPos;

    public Action clickAction;

    private float percent;

    private Sprite defaultSprite;

    public void Init(int var1, int var2, string suffix = "", float delimeter = 1f, bool changeSprite = true)
    {
        rect = GetComponent<RectTransform>();

        if(defaultSprite == null)
        {
            // The sprite found on the first Init is remembered as the not-full look that
            // setDefaultSprite restores.
            defaultSprite = mask.GetComponentInChildren<Image>().sprite;
        }

        // With var1 1500, var2 2000, delimeter 1000 and suffix "k", the text reads "1k/2k",
        // because 1.5 is floored to 1.
        count.text = Mathf.Floor(var1 / delimeter).ToString() + suffix + "/" + (var2 / delimeter).ToString() + suffix;
        percent = (float)var1 / (float)var2;
        // A fraction of 0.75 gives a mask 75% as wide as the bar; the added 0.01 keeps the width
        // above zero.
        mask.sizeDelta = new Vector2(percent * rect.sizeDelta.x + 0.01f, mask.sizeDelta.y);

        arrow.gameObject.SetActive(percent >= 1f);

        if(changeSprite)
        {
            if (percent >= 1f)
            {
                setSpriteColorKeyword("green");
            }
            else
            {
                setDefaultSprite();
            }
        }

        RectTransform arrowRT = arrow.GetComponent<RectTransform>();

        // The arrow's starting position is captured on the first call and restored before each new
        // loop, so the bobbing doesn't drift.
        if(defaultArrowPos.Equals(Vector2.zero))
        {
            defaultArrowPos = arrowRT.anchoredPosition;
        }

        arrowRT.anchoredPosition = defaultArrowPos;
        // Kills the previous bob loop and any pending click flash before a new loop may start.
        DOTween.Kill(gameObject);

        if(percent >= 1f)
        {
            arrowRT
                .DOPunchAnchorPos(Vector2.up * 3, 1f, 1, 1f, false)
                .SetTarget(gameObject)
                .SetEase(Ease.InOutElastic)
                .SetDelay(1f)
                .SetLoops(-1);
        }
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    private void setDefaultSprite()
    {
        mask.GetComponentInChildren<Image>().sprite = defaultSprite;
    }

    private void setSpriteColorKeyword(string keyword)
    {
        arrow.sprite = cardCoverSpriteHolder.GetSprite("arrow_" + keyword);
        mask.GetComponentInChildren<Image>().sprite = cardCoverSpriteHolder.GetSprite("progress_bar_" + keyword);
    }

    public bool touchable
    {
        set
        {
            // Toggles only whether the fill image receives raycasts.
            mask.GetComponentInChildren<Image>().raycastTarget = value;
        }
    }

    public void OnPointerDown(PointerEventData data)
    {
        // Presses do nothing until the bar is full and a click action is set.
        if(percent >= 1f && clickAction != null)
        {
            setSpriteColorKeyword("blue");

            // The true argument makes the 0.1-second delay ignore timeScale.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                setSpriteColorKeyword("green");
                clickAction();
            }, true)
            .SetTarget(gameObject);
        }
    }

    private void OnDestroy()
    {
        DOTween.Kill(gameObject);
    }
}
