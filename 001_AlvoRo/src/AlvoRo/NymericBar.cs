/*
 * Fills a small row made of an icon and a number. Its overloads set some mix of the text, the text
 * colour, and the icon sprite, which is taken by name from dmgSpHolder. The icon's world position
 * can also be read back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


namespace AlvoRo
{
    public class NymericBar : MonoBehaviour
    {
        [SerializeField]
        Image icon;

        [SerializeField]
        Text value;

        /// <summary>
        /// Looked up with GetComponent on each access.
        /// </summary>
        public RectTransform rectTransform
        {
            get
            {
                return GetComponent<RectTransform>();
            }
        }

        [SerializeField]
        SpriteHolder dmgSpHolder;

        public void Init(string iconName, int val, Color valColor)
        {
            value.text = val.ToString();
            value.color = valColor;
            icon.gameObject.SetActive(true);

            // Only this overload keeps the current sprite when the name is empty; the string-value
            // and icon-only overloads always look the name up.
            if (!iconName.Equals(string.Empty))
            {
                icon.sprite = dmgSpHolder.GetSprite(iconName);
            }
        }

        public void Init(string iconName, string val, Color valColor)
        {
            value.text = val;
            value.color = valColor;
            icon.gameObject.SetActive(true);
            icon.sprite = dmgSpHolder.GetSprite(iconName);
        }

        public void Init(string iconName)
        {
            icon.gameObject.SetActive(true);
            icon.sprite = dmgSpHolder.GetSprite(iconName);
        }

        /// <summary>
        /// Changes only the text and its colour; the icon's visibility and sprite stay as they
        /// were.
        /// </summary>
        public void Init(string val, Color valColor)
        {
            value.text = val;
            value.color = valColor;
        }

        /// <summary>
        /// Returns the icon's world-space x, not its anchored position.
        /// </summary>
        public float getIconX()
        {
            return icon.transform.position.x;
        }
        public float getIconY()
        {
            return icon.transform.position.y;
        }
    }
}
