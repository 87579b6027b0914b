/*
 * Draws one map cell as a UI element. One shape method (hall, small room, inner room or corridor)
 * picks its sprites. One content method, such as InitAmbush, InitItem or InitFinish, picks what it
 * holds, records a content type and may add a label; that type later chooses the press sound.
 * PressFeedback flashes a highlight image, and HideRoom and ShowRoom toggle the object along with
 * the listed parts. Corridors, the start room and empty rooms drop the content icon from that
 * list, so toggling leaves it alone.
 */
using DG.Tweening;
using DS.Model.Content;
using DS.UI;
using DS.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DS.Viewer
{
    public class Room : MonoBehaviour
    {
        public Image icon;
        public Image blick;
        public Image contentIcon;
        public Transform labelsParent;
        public bool IsWideCorridor { get; set; }
        public Model.ExplorableType Type { get; set; }
        public int RoomId { get; set; }

        public event Action<int> OnPressed = (a) => { };

        /// <summary>
        /// These objects are switched on and off with the room by HideRoom and ShowRoom; several
        /// Init methods remove the content icon from this list.
        /// </summary>
        [SerializeField] List<GameObject> partsToHide;
        [SerializeField] RoomLabel labelPref;
        [SerializeField] SpriteHolder roomSpHolder;
        [SerializeField] SpriteHolder monsterSpHolder;
        [SerializeField] SpriteHolder itemSpHolder;
        [SerializeField] SpriteHolder corpseSpHolder;
        [SerializeField] SpriteHolder iconsSpHolder;
        [SerializeField] SpriteHolder mapObjectsSpHolder;

        /// <summary>
        /// Set by the content Init methods and read only by SoundPressFeedback; until one of them
        /// runs it holds default(CnType).
        /// </summary>
        Model.Content.CnType roomType;

        /// <summary>
        /// Holds the running highlight tween, or null when none is running, so an earlier flash can
        /// be cancelled before a new one starts.
        /// </summary>
        Tweener blickTweener;
        RoomLabel label;
        /// <summary>
        /// Set by InitInnerRoom; inner rooms skip the explore flash.
        /// </summary>
        bool isInner;

        public void InitHall()
        {
            SetSprite(blick, "big_room_feedback", roomSpHolder);
            SetSprite(icon, "room_big", roomSpHolder);
        }

        public void InitRombHall()
        {
            SetSprite(blick, "big_rombus_room_feedback", roomSpHolder);
            SetSprite(icon, "big_rombus_room", roomSpHolder);
        }

        public void InitSmallRoom()
        {
            SetSprite(blick, "small_room_feedback", roomSpHolder);
            SetSprite(icon, "map_room", roomSpHolder);
        }

        public void InitInnerRoom()
        {
            isInner = true;
            // An inner room gets a fully transparent icon and no shape sprite, so only its
            // highlight image can show.
            icon.color = new Color(1f, 1f, 1f, 0f);
            SetSprite(blick, "small_room_feedback", roomSpHolder);
        }

        //widecorridor_little_horiz
        public void InitLittleWideHorizCorridor()
        {
            SetSprite(blick, "widecorridor_little_horiz_feedback", roomSpHolder);
            SetSprite(icon, "widecorridor_little_horiz", roomSpHolder);
            // With the content icon removed, HideRoom and ShowRoom no longer toggle it for this
            // corridor; List.Remove does nothing if it was already removed.
            partsToHide.Remove(contentIcon.gameObject);
        }

        //widecorridor_little_vert
        public void InitLittleWideVertCorridor()
        {
            SetSprite(blick, "widecorridor_little_vert_feedback", roomSpHolder);
            SetSprite(icon, "widecorridor_little_vert", roomSpHolder);
            partsToHide.Remove(contentIcon.gameObject);
        }

        //widecorridor_small_horiz
        public void InitSmallWideHorizCorridor()
        {
            SetSprite(blick, "widecorridor_small_horiz_feedback", roomSpHolder);
            SetSprite(icon, "widecorridor_small_horiz", roomSpHolder);
            partsToHide.Remove(contentIcon.gameObject);
        }

        //widecorridor_small_vert
        public void InitSmallWideVertCorridor()
        {
            SetSprite(blick, "widecorridor_small_vert_feedback", roomSpHolder);
            SetSprite(icon, "widecorridor_small_vert", roomSpHolder);
            partsToHide.Remove(contentIcon.gameObject);
        }

        //widecorridor_large_horiz
        public void InitLargeWideHorizCorridor()
        {
            SetSprite(blick, "widecorridor_large_horiz_feedback", roomSpHolder);
            SetSprite(icon, "widecorridor_large_horiz", roomSpHolder);
            partsToHide.Remove(contentIcon.gameObject);
        }

        //widecorridor_large_vert
        public void InitLargeWideVertCorridor()
        {
            SetSprite(blick, "widecorridor_large_vert_feedback", roomSpHolder);
            SetSprite(icon, "widecorridor_large_vert", roomSpHolder);
            partsToHide.Remove(contentIcon.gameObject);
        }

        //corridor_hor
        public void InitHorizCorridor()
        {
            SetSprite(blick, "corridor_hor_feedback", roomSpHolder);
            SetSprite(icon, "corridor_hor", roomSpHolder);
            partsToHide.Remove(contentIcon.gameObject);
        }


        //corridor_vert
        public void InitVertCorridor()
        {
            SetSprite(blick, "corridor_vert_feedback", roomSpHolder);
            SetSprite(icon, "corridor_vert", roomSpHolder);
            partsToHide.Remove(contentIcon.gameObject);
        }

        public void InitStartRoom()
        {
            label = Instantiate(labelPref);
            label.SetColor(new Color(1, 1, 1, 1));
            label.SetDescription("start");
            // Passing false keeps the prefab's local layout values instead of preserving its world
            // position.
            label.transform.SetParent(labelsParent, false);

            partsToHide.Remove(contentIcon.gameObject);
            roomType = CnType.Start;
        }


        public void InitAmbush(string monsterName)
        {
            label = Instantiate(labelPref);
            label.SetBg("skull_bar");
            label.transform.SetParent(labelsParent, false);

            SetSprite(contentIcon, "unit_" + monsterName, monsterSpHolder);
            roomType = CnType.Ambush;
        }

        /// <summary>
        /// InitAmbush must have created the label first; with 3 monsters the text reads "   x 3".
        /// </summary>
        public void SetAmbushMonstersCount(int monsters)
        {
            label.SetDescription("   x " + monsters);
        }

        public void InitEmpty()
        {
            // Removes a label left by an earlier content method, so the room can be re-initialised
            // as empty.
            if (label != null)
            {
                Destroy(label.gameObject);
            }

            contentIcon.gameObject.SetActive(false);
            // The icon is hidden and dropped from partsToHide, so a later ShowRoom does not turn
            // it back on.
            partsToHide.Remove(contentIcon.gameObject);

            roomType = CnType.Empty;
        }

        public void InitItem(string itemName)
        {
            // Item sprites are looked up by lower-cased name: "Sword" becomes "item_sword".
            SetSprite(contentIcon, "item_" + itemName.ToLower(), itemSpHolder);
            roomType = CnType.Item;
        }

        public void InitCorpse(string corpseName)
        {
            SetSprite(contentIcon, corpseName, corpseSpHolder);
            roomType = CnType.Corpse;
        }

        public void InitBox(string boxName)
        {
            SetSprite(contentIcon, boxName, mapObjectsSpHolder);
            roomType = CnType.Box;
        }

        public void InitFinish()
        {
            label = Instantiate(labelPref);
            // Amber text marks the exit, while the start label uses white.
            label.SetColor(new Color(0.98f, 0.72f, 0.0f, 1f));
            label.SetDescription("exit");
            label.transform.SetParent(labelsParent, false);

            SetSprite(contentIcon, "icon_man_exit", iconsSpHolder);
            roomType = CnType.Finish;
        }


        public void ExploreFeedback()
        {
            if (!isInner)
            {
                PressFeedback();
            }
        }

        public void PressFeedback()
        {
            if (blickTweener != null)
            {
                // Killing a running flash first stops two tweens from fighting over the highlight
                // colour on rapid presses.
                blickTweener.Kill();
            }

            // The highlight jumps to full opacity, fades to 30% over 0.15 seconds, then snaps to
            // fully transparent on completion.
            blick.color = new Color(1, 1, 1, 1);
            // The OnKill callback clears blickTweener once the tween is killed, so the field only
            // refers to a live tween.
            blickTweener = blick.DOColor(new Color(1, 1, 1, 0.3f), 0.15F).OnComplete(() =>
            {
                blick.color = new Color(1, 1, 1, 0);
            }).OnKill(() => { blickTweener = null; });
        }

        public void SoundPressFeedback()
        {
            // Empty, start, finish, ambush and item rooms play the button click; corpse rooms play
            // the search sound and box rooms the box attack sound. Any other type stays silent.
            switch (roomType)
            {
                case CnType.Empty:
                    SoundManager.Instance.ButtonClick();
                    break;
                case CnType.Start:
                    SoundManager.Instance.ButtonClick();
                    break;
                case CnType.Finish:
                    SoundManager.Instance.ButtonClick();
                    break;
                case CnType.Ambush:
                    SoundManager.Instance.ButtonClick();
                    break;
                case CnType.Item:
                    SoundManager.Instance.ButtonClick();
                    break;
                case CnType.Corpse:
                    SoundManager.Instance.SearchItem();
                    break;
                case CnType.Box:
                    SoundManager.Instance.BoxAttack();
                    break;
                default:
                    break;
            }
        }

        public void HideRoom()
        {
            gameObject.SetActive(false);
            foreach (var p in partsToHide)
            {
                p.SetActive(false);
            }
        }

        public void ShowRoom()
        {
            gameObject.SetActive(true);
            foreach (var p in partsToHide)
            {
                p.SetActive(true);
            }
        }

        /// <summary>
        /// Kills the highlight tween so it does not keep animating a destroyed image, then destroys
        /// the icon, highlight, content icon and label container objects explicitly.
        /// </summary>
        void OnDestroy()
        {
            if (blickTweener != null)
            {
                blickTweener.Kill();
            }

            Destroy(icon.gameObject);
            Destroy(blick.gameObject);
            Destroy(contentIcon.gameObject);
            Destroy(labelsParent.gameObject);
        }

        /// <summary>
        /// Looks the sprite up by name in the given holder and resizes the image to the sprite's
        /// native pixel size, so each shape keeps its own dimensions.
        /// </summary>
        static void SetSprite(Image img, string spName, SpriteHolder spHolder)
        {
            img.sprite = spHolder.GetSprite(spName);
            img.SetNativeSize();
        }
    }
}
