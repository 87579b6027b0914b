/*
 * On awake, sets the scaler to match width or height so the reference layout fits on screen.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasCorrect : MonoBehaviour {
    private Canvas canvas;
    private CanvasScaler scaler;

    private void Awake() {
        canvas = GetComponent<Canvas>();
        scaler = canvas.GetComponent<CanvasScaler>();

        Vector2 referenceResolution = scaler.referenceResolution;
        Vector2 actualResolution = new Vector2(Screen.width, Screen.height);
        // E.g. reference 1920x1080 (1.78) on a 4:3 screen (1.33): the reference is wider, so width
        // is matched.
        if (referenceResolution.x / referenceResolution.y > actualResolution.x / actualResolution.y) scaler.matchWidthOrHeight = 0f;
        else scaler.matchWidthOrHeight = 1f;
    }

    private void Update () {}
}
