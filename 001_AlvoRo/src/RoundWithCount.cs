/*
 * Spawns a text badge from a prefab that is loaded from Resources once, places it under a parent,
 * and lets callers set its text and an auto-close delay. Awake caches the parts and runs inside
 * Instantiate. Start runs later, so the instantStart value set by CreateRound is already in place.
 * Start either shows the badge at once or begins a loop that checks, about once a second, whether
 * the badge lies within the screen. Each change in visibility plays the animator's "animation"
 * state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class RoundWithCount : MonoBehaviour
{
    Animator animator;


    [SerializeField]
    Text textField;

    RectTransform rect;

    /// <summary>
    /// Shared by all instances, so only the first CreateRound call loads from Resources.
    /// </summary>
    public static Object prefab;
    public bool instantStart = true;

    private bool _visible = false;

    public static RoundWithCount CreateRound(Transform parent, Vector3 pos, float scale = 1f, bool instantStart = false)
    {
        if (prefab == null)
        {
            const string path = "Prefabs/Round";
            prefab = Resources.Load(path);
        }


        var obj = Instantiate(prefab as GameObject);
        obj.transform.SetParent(parent);
        obj.transform.localScale = Vector3.one * scale;
        obj.transform.localPosition = pos;

        var result = obj.GetComponent<RoundWithCount>();

        result.instantStart = instantStart;

        return result;
    }

	void Awake ()
    {
        rect = this.gameObject.GetComponent<RectTransform>();
        // Pins both anchors to the parent's bottom-left corner; this runs before CreateRound sets
        // scale and position.
        rect.anchorMax = rect.anchorMin = Vector2.zero;


        textField = this.GetComponentInChildren<Text>();
        animator = GetComponent<Animator>();
	}
	
	void Start ()
    {
        if (instantStart)
        {
            visible = true;
        }
        else
        {
            StartCoroutine(checking());
        }
	}

    IEnumerator checking()
    {
        // The random extra of up to 0.2 s keeps badges created together from all checking on the
        // same frame.
        yield return new WaitForSeconds(1f + Random.Range(0f, 0.2f));

        if (SharedPanel.Canvas.worldCamera != null)
        {
            var posInCamera = SharedPanel.Canvas.worldCamera.WorldToScreenPoint(this.transform.position);

            if (posInCamera.y < 0 || posInCamera.y > Screen.height)
            {
                visible = false;
            }
            else
            {

                if (posInCamera.x < 0 || posInCamera.x > Screen.width)
                {
                    visible = false;
                }
                else
                {
                    visible = true;
                }
            }
        }
        // Each pass starts a new run of itself, so checking repeats for as long as the object
        // lives.
        StartCoroutine(checking());
    }

    bool visible
    {
        get
        {
            return _visible;
        }
        set
        {
            // Repeated checks with the same result replay nothing.
            if(_visible != value)
            {
                animator.Play("animation");
            }
            _visible = value;
        }
    }

    public float autoDestroyTimer
    {
        set
        {
            // Zero kills every tween targeting this object, which also cancels a pending close
            // scheduled by an earlier value.
            if (value == 0f)
            {
                DOTween.Kill(gameObject);
            }
            else
            {
                DOVirtual.DelayedCall(value, () => { close(); } ).SetTarget(this.gameObject);
            }

        }
    }

    void close()
    {
        animator.Play("end");
        // Waits one second for the "end" state before destroying; this call has no target, so
        // killing tweens on the object does not cancel it.
        DOVirtual.DelayedCall(1f, () => { Destroy(this.gameObject); });
    }

    public void SetText(string text)
    {
        this.textField.text = text;
    }
}
