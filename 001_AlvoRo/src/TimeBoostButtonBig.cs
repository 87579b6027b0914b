/*
 * A boost button that slides into place on Awake and shows either a fixed activation text or a
 * countdown under a localized label. It deactivates itself on Awake when InternetChecker reports
 * the internet as on. The activated setter swaps the background and icon sprites, turns the button
 * on or off, and resets the text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TimeBoostButtonBig : MonoBehaviour {

    [SerializeField] private Text text;
    [SerializeField] private Image bg;
    [SerializeField] private Image icon;

    [SerializeField] private Sprite activeSprite;
    [SerializeField] private Sprite inactiveSprite;

    [SerializeField] private Sprite activeIcon;
    [SerializeField] private Sprite inactiveIcon;

    [SerializeField] private string activeTag;
    [SerializeField] private string inactiveTag;

    [SerializeField] private AlvoRo.ButtonFeedback button;

    public Action action;

    private float defaultY;

	void Awake () {
        if (AlvoRo.InternetChecker.InternetIsON)
        {
            gameObject.SetActive(false);
        }
        var rect = GetComponent<RectTransform>();
        defaultY = rect.anchoredPosition.y;
        // Starts 60 units below its position and eases back over 0.5 s after a 0.4 s delay.
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, defaultY - 60);
        rect.DOAnchorPosY(defaultY, 0.5f).SetDelay(0.4f).SetEase(Ease.OutBack);
    }

    private void OnClick()
    {
        if (action != null)
        {
            action();
        }
    }

    public void SetSeconds(int sec)
    {
        var timeSpan = TimeSpan.FromSeconds(sec);
        text.text = AlvoRo.Singleton<AlvoRo.LocalizationManager>.Instance.Get(inactiveTag) + "\n";
        text.text += "<color=#FED004FF><size=10>";
        // Hours are shown only when the TimeSpan's Hours part is above zero, e.g. 3725 s gives
        // "01:02:05" and 125 s gives "02:05".
        text.text += (timeSpan.Hours > 0) ? string.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds) : string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        text.text += "</size></color>";
    }

    public bool activated
    {
        set
        {
            // True shows the inactive art and disables the button; false restores the active art
            // and enables it.
            bg.overrideSprite = (value) ? inactiveSprite : activeSprite;
            icon.overrideSprite = (value) ? inactiveIcon : activeIcon;
            button.interactable = button.enabled = !value;
            setDefaultText();
        }
    }

    void setDefaultText()
    {
        var tag = AlvoRo.Singleton<AlvoRo.LocalizationManager>.Instance.Get(activeTag);
        // The localized text gets boostUpSeconds divided by 60 twice as its first argument, e.g.
        // 7200 gives 2.
        tag = string.Format(tag, AlvoRo.Timers.boostUpSeconds / 60 / 60);
        text.text = tag;
    }

    void Update () {
	}
}
