/*
 * Sets a label's background to the sprite stored under the given key in its sprite holder.
 */
using DG.Tweening;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class RoomLabel : MonoBehaviour
    {
        [SerializeField]
        Image labelBg;

        [SerializeField]
        SpriteHolder labelSpHolder;

        public void SetBg(string bg)
        {
            labelBg.sprite = labelSpHolder.GetSprite(bg);
        }
    }
}
