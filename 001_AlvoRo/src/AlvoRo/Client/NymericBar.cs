/*
 * Shows an icon and a colored value on a stat bar, looking up the icon sprite by name in a sprite
 * holder.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
	public class NymericBar : MonoBehaviour
    {
        [SerializeField]
        private Image icon;
        [SerializeField]
        private Text value;

        [SerializeField]
        private SpriteHolder dmgSpHolder;

        /// <summary>
        /// This overload formats the int with ToString. The string overload shows text such as "+5"
        /// or "999" unchanged.
        /// </summary>
        public void Init(string iconName, int val, Color valColor)
        {
            value.text = val.ToString();
            value.color = valColor;
            // The icon is reactivated on every Init.
            icon.gameObject.SetActive(true);
            icon.sprite = dmgSpHolder.GetSprite(iconName);
        }

        public void Init(string iconName, string val, Color valColor)
        {
            value.text = val;
            value.color = valColor;
            icon.gameObject.SetActive(true);
            icon.sprite = dmgSpHolder.GetSprite(iconName);
        }
    }
}
