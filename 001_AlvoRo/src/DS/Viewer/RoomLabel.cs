/*
 * Lets a room set its label's background sprite, found by name in a sprite holder, and the label's
 * text and text colour.
 */
using DG.Tweening;
using DS.Utils;
using UnityEngine;
using UnityEngine.UI;
using DS.UI;

namespace DS.Viewer
{
    public class RoomLabel : MonoBehaviour
    {
        [SerializeField] Image labelBg;
        [SerializeField] SpriteHolder labelSpHolder;
        [SerializeField] TextV2 labelDesc;

        public void SetBg(string bg)
        {
            labelBg.sprite = labelSpHolder.GetSprite(bg);
        }
        /// <summary>
        /// This colours only the text, not the background.
        /// </summary>
        public void SetColor(Color nColor)
        {
            labelDesc.color = nColor;
        }

        public void SetDescription(string txt)
        {
            labelDesc.text = txt;
        }
    }
}
