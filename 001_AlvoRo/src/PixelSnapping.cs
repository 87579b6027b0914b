/*
 * After each frame's movement, rounds this RectTransform's anchored position to a multiple of a
 * step that grows with screen width.
 */
using UnityEngine;

public class PixelSnapping : MonoBehaviour
{
    RectTransform parent;
    int pixelsPerUnit = 1;

    // Use this for initialization
    void Start()
    {
        parent = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void LateUpdate()
    {
        // The integer division runs before the cast: width 1920 gives step 3, and any width under
        // 1280 gives step 1.
        pixelsPerUnit = Mathf.Max(1, Mathf.RoundToInt((float)(Screen.width / 640)));
        Vector2 pos = parent.anchoredPosition;
        // E.g. with step 3, x = 100 becomes round(33.33) * 3 = 99.
        pos.x = Mathf.Round(pos.x / pixelsPerUnit) * pixelsPerUnit;
        pos.y = Mathf.Round(pos.y / pixelsPerUnit) * pixelsPerUnit;
        parent.anchoredPosition = pos;
    }

}
