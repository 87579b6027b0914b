/*
 * Draws a bar of adjustable width from a middle image and two border images. While enabled, it
 * flickers all three between two sprite sets.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WhiteBar : MonoBehaviour
    {
        [SerializeField]
        Image middle;

        [SerializeField]
        Image leftBorder;

        [SerializeField]
        Image rightBorder;

        [SerializeField]
        Sprite middleSprite1;

        [SerializeField]
        Sprite middleSprite2;

        [SerializeField]
        Sprite borderSprite1;

        [SerializeField]
        Sprite borderSprite2;

        private float width;

        public float Width
        {
            get { return width; }
            set
            {
                // Width resizes only the middle image; the borders are hidden when the width is
                // zero or negative.
                width = value;
                middle.rectTransform.sizeDelta = new Vector2(width, middle.rectTransform.sizeDelta.y);
                leftBorder.gameObject.SetActive(width > 0);
                rightBorder.gameObject.SetActive(width > 0);
            }
        }

        private void OnEnable()
        {
            // Each enable starts a new flicker coroutine; deactivating the GameObject stops it.
            StartCoroutine(ProcessBlick());
        }

        private IEnumerator ProcessBlick()
        {
            // Swaps sprite sets every 0.1 seconds, so one full cycle takes 0.2 seconds, and the
            // loop has no end condition.
            while (true)
            {
                middle.sprite = middleSprite1;
                leftBorder.sprite = borderSprite1;
                rightBorder.sprite = borderSprite1;
                yield return new WaitForSeconds(0.1f);
                middle.sprite = middleSprite2;
                leftBorder.sprite = borderSprite2;
                rightBorder.sprite = borderSprite2;
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
