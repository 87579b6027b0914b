/*
 * Builds a modal yes/no dialog from the "Prefabs/DSPopup" resource, sizes it to its message,
 * animates it in, routes button presses to callbacks, then animates out and destroys itself.
 * Create fills in the texts and settings. On its first frame, Start parents the popup, resizes it,
 * plays the intro, and either sets AndroidInputManager.blockedManager (urgent) or registers back
 * as an event. onPopUpCallBack and back both end in Close, whose last tween destroys the object,
 * and OnDestroy undoes what Start did with AndroidInputManager.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DSPopup : MonoBehaviour {
	[SerializeField] private RectTransform popupTransform;
	[SerializeField] private RectTransform bg, fg;
	[SerializeField] private RectTransform yesButton, noButton;
	[SerializeField] private Image fade;

	public Text titleText, messageText, yesText, noText;

	public Action YesCallback, NoCallback, AnyCallback;
	public Transform parent;

	public bool urgent = false;

	private RectTransform focusOn;

	public static DSPopup Create(string title, string message, string yes, string no, bool urgent = true, Transform parent = null) {
		var popup = ((GameObject)Instantiate(Resources.Load("Prefabs/DSPopup"))).GetComponent<DSPopup>();
		popup.titleText.text = title;
		popup.messageText.text = message;
		popup.yesText.text = yes;
		popup.noText.text = no;
		popup.parent = parent;
		popup.urgent = urgent;
		return popup;
	}

	void Start() {
		if (parent == null) {
			var canvas = FindObjectOfType<Canvas>();
			if (canvas != null) { parent = canvas.transform; }
		}
		// With no parent given and no Canvas found, Start returns here, before any resizing,
		// animation or AndroidInputManager change.
		if (parent == null) { return; }
		transform.SetParent(parent);
	
		transform.localPosition = transform.localScale = Vector3.one;

		var rect = GetComponent<RectTransform>();
		rect.anchoredPosition = rect.sizeDelta = Vector2.zero;

		correctSize();
		appear();

		if (urgent) { AndroidInputManager.blockedManager = true; } else {
			AndroidInputManager.addEvent(back);
		}
	}

	void correctSize() {
		var current = popupTransform.sizeDelta;
		var size = new Vector2(messageText.preferredWidth, messageText.preferredHeight);

		var rect = messageText.rectTransform;
		// The message height is its preferred height plus 5, and the popup keeps its width with
		// that height plus 40: a preferred height of 100 gives a message of 105 and a popup of
		// 145.
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, size.y + 5);

		popupTransform.sizeDelta = new Vector2(current.x, rect.sizeDelta.y + 40);
	}

	public static float GetWidthOfWord(Text text, string word)
	{
		float totalWidth = 0f;
		CharacterInfo characterInfo;
		char c;
		for (int j = 0; j < word.Length; j++)
		{
			c = word[j];
			// Sums each character's advance at the Text's own font size.
			text.font.GetCharacterInfo(c, out characterInfo, text.fontSize);
			totalWidth += (float)characterInfo.advance;
		}
		return totalWidth;
	}

	void hideAll() {
		var scale = Vector3.one;

		messageText.GetComponent<CanvasGroup>().alpha = 0;

		scale = new Vector3(1, 0, 1);
		titleText.rectTransform.localScale = scale;
		noButton.localScale = scale;
		yesButton.localScale = scale;
		
		scale = Vector2.zero;
		bg.localScale = scale;
		fg.localScale = scale;

		// Subtracting the current alpha sets alpha to 0 and keeps the RGB values.
		fade.color -= new Color(0, 0, 0, fade.color.a);

	}

	void appear() {
		fade.DOFade(1f, 0.15f);
		fg.DOScale(fg.localScale, 0.4f).SetEase(Ease.OutCubic);
		bg.DOScale(bg.localScale, 0.4f).SetEase(Ease.OutBack);
		titleText.rectTransform.DOScaleY(1f, 0.25f);
		messageText.GetComponent<CanvasGroup>().DOFade(1, 0.3f).SetDelay(0.35f);
		yesButton.DOScale(yesButton.localScale, 0.1f).SetDelay(0.4f);
		noButton.DOScale(noButton.localScale, 0.1f).SetDelay(0.5f);

		// The tweens above take their end values from the current scales, so collapsing everything
		// afterwards makes them grow back from hidden to the prefab's layout.
		hideAll();
	}

	public void onPopUpCallBack(string buttonIndex) {
		Debug.Log(buttonIndex);
		// The match ignores case. Any other string fires neither specific callback, but it still
		// reaches back, which runs AnyCallback and closes the popup.
		switch (buttonIndex.ToLower()) {
			case "yes":
				focusOn = yesButton;
				if (YesCallback != null) { YesCallback(); } break;
			case "no": 
				focusOn = noButton;
				if (NoCallback != null) { NoCallback(); } break;
		}
		back();
	}

	void back() {
		if (AnyCallback != null) { AnyCallback(); }
		Close();
	}

	public void Close() {
		yesButton.GetComponent<Button>().interactable = noButton.GetComponent<Button>().interactable = false;

		// Unpressed buttons collapse right away. The pressed one gets a Blinking component set up
		// with three steps of 0.05 between its color and white, then collapses after a 0.2 delay.
		if (focusOn != yesButton) { yesButton.DOScale(new Vector2(1, 0), 0.25f); }
		if (focusOn != noButton) { noButton.DOScale(new Vector2(1, 0), 0.25f); }

		if (focusOn != null) {
			var blink = focusOn.gameObject.AddComponent<Blinking>();
			var img = focusOn.GetComponent<Image>();
			blink.colors = new [] {img.color, Color.white, Color.white};
			blink.time = 0.05f;
			blink.steps = 3;

			focusOn.DOScale(new Vector2(1, 0), 0.25f).SetEase(Ease.OutCirc).SetDelay(0.2f);
		}

		fg.DOScale(Vector3.zero, 0.6f).SetEase(Ease.InCirc);
		bg.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack);
		titleText.rectTransform.DOScaleY(0f, 0.35f).SetDelay(0.1f);
		messageText.GetComponent<CanvasGroup>().DOFade(0, 0.4f);
		// At 0.7, this is the longest closing tween, so the destroy in its completion comes after
		// the other tweens finish.
		fade.DOFade(0f, 0.7f).OnComplete(() => Destroy(gameObject));
	}

	void OnDestroy() {
		if (urgent) { AndroidInputManager.blockedManager = false; } else {
			AndroidInputManager.removeEvent(back);
		}
	}

	public static void Create(string title, string message, bool important = false) {
		// Both buttons read "ok", and important is passed on as urgent.
		Create(title, message, "ok", "ok", important);
	}

	public static void CreateSystem(string title, string message, bool important = false) {
	}
}
