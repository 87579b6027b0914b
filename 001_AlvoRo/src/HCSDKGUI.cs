/*
 * Shows one form at a time from a list and scrolls the visible form vertically with touch drags.
 * Start stores the instance in a static field and activates only form 0. The static SetStageST
 * lets other classes switch forms through that instance. Each frame, Update checks whether the SDK
 * is holding touch or blocking input. If not, a drag moves the current form, clamped to the
 * screen, and the event system is enabled. Otherwise the event system is disabled, so scene UI
 * stops receiving input.
 */
using System.Collections.Generic;
using TalriNixSDK.API;
using UnityEngine;

public class HCSDKGUI : MonoBehaviour
{
    const bool AUTOTEST = false;
    public const float SCROLL_SPEED = 1;

    public GameObject autotestButton;
    public GameObject eventSystem;
    public List<GameObject> forms;
    /// <summary>
    /// Static, so the active form index is shared with SetStageST, and it is reset to 0 in Start.
    /// </summary>
    private static int currentStage = 0;

    private static HCSDKGUI self;

    public void SetStage(int state)
    {
        // Deactivates the old form before activating the new one, so passing the current index
        // leaves that form active.
        self.forms[currentStage].SetActive(false);
        self.forms[state].SetActive(true);
        currentStage = state;
    }

    public static void SetStageST(int state)
    {
        self.SetStage(state);
    }


    /// <summary>
    /// Must run before any SetStageST call, since that goes through self.
    /// </summary>
    void Start()
    {
        currentStage = 0;
        self = this;
        foreach (GameObject form in forms)
        {
            form.SetActive(false);
        }
        forms[currentStage].SetActive(true);
    }

    void Update()
    {
        if (!TalriNixSDK.API.Core.TouchLocked() && !TalriNixSDK.API.GUI.IsInputBlocked())
        {

            if (Input.touchCount > 0)
            {

                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    Vector2 t = Input.GetTouch(0).deltaPosition;

                    // Moves the form by the drag's vertical delta, e.g. a 12-pixel drag with
                    // SCROLL_SPEED 1 moves it 12 units.
                    forms[currentStage].transform.Translate(0, t.y * SCROLL_SPEED, 0);
                    Vector3[] corners = new Vector3[4];
                    RectTransform rt = forms[currentStage].GetComponent<RectTransform>();
                    rt.GetWorldCorners(corners);

                    // Height comes from the world corners: top-left y minus bottom-left y.
                    float height = corners[1].y - corners[0].y;

                    // Treats position as the vertical centre. For a screen height of 1000 and a
                    // form height of 600, the bottom edge is kept at or below 950 (centre at most
                    // 1250) and the top edge at or above 50 (centre at least -250).
                    if (forms[currentStage].transform.position.y - (height / 2) > Screen.height - 50)
                    {
                        forms[currentStage].transform.position = new Vector3(forms[currentStage].transform.position.x,
                            Screen.height + height / 2 - 50, forms[currentStage].transform.position.z);

                    }
                    else if (forms[currentStage].transform.position.y + height / 2 < 50)
                    {
                        forms[currentStage].transform.position = new Vector3(forms[currentStage].transform.position.x,
                            -(height / 2) + 50, forms[currentStage].transform.position.z);

                    }
                }

            }

            // Checks activeSelf first, so SetActive is only called when the state actually
            // changes.
            if (!eventSystem.activeSelf)
            {
                eventSystem.SetActive(true);
            }
        }
        else
        {
            if (eventSystem.activeSelf)
            {
                eventSystem.SetActive(false);
            }
        }



    }

}
