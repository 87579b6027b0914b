/*
 * Shows a countdown on the speed-up button and hides its image when stopped. SetSeconds disables
 * the component and shows the image, and Stop clears the text, hides the image and re-enables it.
 */
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine;
    
public class SpeedUpButton : AlvoRo.Client.ButtonFeedback{

	public Text text;

    protected override void Awake()
    {
        base.Awake();
        text = GetComponentInChildren<Text>();
        Stop();
    }

    public void SetSeconds(int sec)
    {
        this.enabled = false;
        var timeSpan = TimeSpan.FromSeconds(sec);
        // The separator blinks: colon on even seconds, space on odd ones.
        var semicol = (sec%2 == 0) ? ":" : " ";
        var txt = string.Empty;
        // 45 s gives "00 45"; 3725 s has hours, so it shows hours and minutes with a fixed colon,
        // "01:02"; 125 s gives "02 05".
        if (Mathf.Floor((float)timeSpan.TotalMinutes) < 1f)
        {
            txt = string.Format("00" + semicol + "{0:00}", timeSpan.TotalSeconds);
        }
        else
        {
            if (Mathf.Floor((float)timeSpan.TotalHours) > 0f)
            {
                txt = string.Format("{0:00}:{1:00}", Mathf.FloorToInt((float)timeSpan.TotalHours), timeSpan.Minutes);
            }
            else
            {
                txt = string.Format("{0:00}" + semicol + "{1:00}", Mathf.FloorToInt((float)timeSpan.Minutes), timeSpan.Seconds);
            }
        }
        text.text = txt;
        image.enabled = true;
    }

    private void Update()
    {
    }

    public void Stop()
    {
        text.text = string.Empty;
        image.enabled = false;
        this.enabled = true;
    }
}
