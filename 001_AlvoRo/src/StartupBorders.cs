/*
 * Drives a border frame that persists across scene loads. Start hides the light line and can slide
 * the side borders in. animateHeightTo tweens the frame height and flashes the light line. For a
 * nonzero height the line grows and fades out. For zero, after 0.15 s, the line is reshown
 * transparent, tall and shrinking, then fades in. It can also play an opening sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class StartupBorders : MonoBehaviour
{
    RectTransform rect;

    [SerializeField]
    RectTransform lightLine;

    [SerializeField]
    RectTransform leftBorder, rightBorder;

    public bool animateHorisontalBorders = false;

    void Start ()
    {
        rect = GetComponent<RectTransform>();

        lightLine.gameObject.SetActive(false);

        DontDestroyOnLoad(gameObject);

        if (animateHorisontalBorders)
        {
            doAnimateHorisontalBorders();
        }

	}

    public static StartupBorders Instance
    {
        // Searches the loaded scenes on every access and returns null when no instance exists.
        get { return FindObjectOfType<StartupBorders>(); }
    }
	
	void Update ()
    {
		
	}

    public void animateHeightTo(float value, bool sound = false)
    {
        var lightImage = lightLine.GetComponent<Image>();

        rect.DOSizeDelta(new Vector2(rect.sizeDelta.x, value), 0.25f).SetEase(Ease.InOutSine).SetTarget(gameObject);

        if(value != 0)
        {
            lightLine.gameObject.SetActive(true);
            lightLine.localScale = new Vector3(1f, 0f, 1f);
            // Stretches the line to 1.2 times the screen height in scale units while it fades over
            // 0.45 s.
            lightLine.DOScaleY(Screen.height * 1.2f, 0.2f).SetTarget(this.gameObject);
            lightImage.DOFade(0f, 0.45f).SetTarget(this.gameObject);
        }

		DOVirtual.DelayedCall(0.15f, () => {
            if (value == 0)
            {
                this.lightLine.gameObject.SetActive(true);
                // Subtracting its own alpha leaves the alpha at zero, so the line fades in from
                // transparent.
                lightImage.color = lightImage.color - new Color(0f, 0f, 0f, lightImage.color.a);
                this.lightLine.localScale = new Vector3(1f, 20f, 1f);
                this.lightLine.DOScaleY(0, 0.2f).SetTarget(this.gameObject);
                lightImage.DOFade(1f, 0.1f).SetTarget(this.gameObject);
            }

            if (sound)
            {
                var clip = Resources.Load("Sounds/UI/borders_open") as AudioClip;
                Audio.Instance.playAudioClip(clip, 0.15f, 0f);
            }
        }).SetTarget(this.gameObject);

    }


    void doAnimateHorisontalBorders()
    {
        // From() starts the borders 200 units out and tweens them back; these tweens have no
        // target, so OnDestroy does not kill them.
        leftBorder.DOAnchorPosX(-200f, 0.5f).From();
        rightBorder.DOAnchorPosX(200f, 0.5f).From();
    }

    void OnDestroy()
    {
        DOTween.Kill(this.gameObject);
    }
}
