/*
 * Draws one map cell and the content placed in it. InitVisual picks the cell's sprites from its
 * ExplorableType, using the enum name as the key in roomSpHolder, with "_feedback" and "_light"
 * suffixes for the flash overlay and the hall light. A content method (start, ambush, item,
 * corpse, terminal, box, finish or empty) then sets contentIcon and records roomType. That
 * roomType later decides the press sound and whether the flash overlay survives its first use,
 * while isInner decides whether exploring flashes at all. HideRoom and ShowRoom switch the object
 * and each entry of partsToHide, a list that several init methods shrink.
 */
using System;
using System.Collections.Generic;
using AlvoRo.BusinessLogic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class Room : MonoBehaviour
    {
        public Image icon;
        public Image blick;
        public Image contentIcon;
        public Transform labelsParent;
        public event Action<int> OnPressed = a => { };

        /// <summary>
        /// Objects switched together with the room by HideRoom and ShowRoom. contentIcon is taken
        /// out of this list for junctions, corridors, the start room and empty rooms.
        /// </summary>
        [SerializeField]
        private List<GameObject> partsToHide;
        [SerializeField]
        private RoomLabel labelPref;
        [SerializeField]
        private Sprite finishRoomIconSprite;
        [SerializeField]
        private Sprite healTerminalSprite;
        [SerializeField]
        private Sprite ammoTerminalSprite;
        [SerializeField]
        private SpriteHolder roomSpHolder;
        [SerializeField]
        private SpriteHolder monsterSpHolder;
        [SerializeField]
        private SpriteHolder itemSpHolder;
        [SerializeField]
        private SpriteHolder corpseSpHolder;
        [SerializeField]
        private SpriteHolder mapObjectsSpHolder;
        [SerializeField]
        private FxAnimatedItem fxAnimatedItem;
        [SerializeField]
        private FxRoomLight fxRoomLight;
        [SerializeField]
        private FxArrow fxStartRoomArrow;

        /// <summary>
        /// Content kind set by the content init methods and read by SoundPressFeedback and
        /// PressFeedbackCompleted.
        /// </summary>
        private Content.CnType roomType;
        private Tweener blickTweener;
        private RoomLabel label;
        /// <summary>
        /// True only for inner rooms, which makes ExploreFeedback skip the flash.
        /// </summary>
        private bool isInner;
        private FxAnimatedItem animatedItemInst;
        private FxArrow startRoomArrow;

        public bool IsWideCorridor { get; set; }
        public bool IsJunction { get; set; }
        public ExplorableType Type { get; set; }
        public int RoomId { get; set; }
        
        /// <summary>
        /// iconName is the enum name, so a Hall cell loads the sprites "Hall", "Hall_feedback" and
        /// "Hall_light". A type with no case here gets no sprites.
        /// </summary>
        public void InitVisual(ExplorableType roomType, Color lightColor)
        {
            var iconName = roomType.ToString();
            switch (roomType)
            {
                case ExplorableType.Room:
                case ExplorableType.InnerRoom:
                    InitRoom(roomType, iconName);
                    break;
                case ExplorableType.Hall:
                case ExplorableType.RombHall:
                case ExplorableType.CenterHall:
                case ExplorableType.SemiHall:
                    InitHall(roomType, iconName, lightColor);
                    break;
                case ExplorableType.JunctionHoriz:
                case ExplorableType.JunctionVert:
                    InitJunction(roomType, iconName);
                    break;
                case ExplorableType.WideLittleCorridorHoriz:
                case ExplorableType.WideSmallCorridorHoriz:
                case ExplorableType.WideLargeCorridorHoriz:
                case ExplorableType.WideLittleCorridorVert:
                case ExplorableType.WideSmallCorridorVert:
                case ExplorableType.WideLargeCorridorVert:
                    InitCorridor(roomType, iconName);
                    break;
            }
        }

        private void InitRoom(ExplorableType roomType, string iconName)
        {
            switch (roomType)
            {
                // An inner room keeps its icon fully transparent and uses the shared
                // "Room_feedback" flash sprite instead of one named after its type.
                case ExplorableType.InnerRoom:
                    isInner = true;
                    icon.color = new Color(1, 1, 1, 0);
                    SetSprite(blick, "Room_feedback", roomSpHolder);
                    break;
                case ExplorableType.Room:
                    InitIcons(iconName);
                    break;
            }
        }

        private void InitHall(ExplorableType roomType, string iconName, Color lightColor)
        {
            switch (roomType)
            {
                // Semi halls get icons but, unlike the other halls, no colored light.
                case ExplorableType.SemiHall:
                    InitIcons(iconName);
                    break;
                case ExplorableType.Hall:
                case ExplorableType.RombHall:
                case ExplorableType.CenterHall:
                    InitIcons(iconName);
                    InitLight(iconName, lightColor);
                    break;
            }
        }

        private void InitJunction(ExplorableType roomType, string iconName)
        {
            IsJunction = true;
            icon.name = "corridorIcon";
            // Once contentIcon is out of partsToHide, HideRoom and ShowRoom no longer switch it.
            partsToHide.Remove(contentIcon.gameObject);
            InitIcons(iconName);
        }

        private void InitCorridor(ExplorableType roomType, string iconName)
        {
            IsWideCorridor = true;
            partsToHide.Remove(contentIcon.gameObject);
            InitIcons(iconName);
        }

        public void InitStartRoom()
        {
            partsToHide.Remove(contentIcon.gameObject);
            InitArrow();
            roomType = Content.CnType.Start;
        }

        public void InitAmbush(string monsterName)
        {
            // Creates the label that SetAmbushMonstersCount uses, so this must run before that
            // method.
            label = Instantiate(labelPref);
            label.transform.SetParent(labelsParent, false);
            label.transform.localPosition = new Vector3(0, 0.5f, 0);
            SetSprite(contentIcon, "unit_" + monsterName, monsterSpHolder);
            roomType = Content.CnType.Ambush;
        }

        public void SetAmbushMonstersCount(int monsters, bool hasQuestMonsters)
        {
            // The background key joins the prefix, an optional "_gold" and the count: 3 monsters
            // with quest monsters give "room_label_ambush_gold3", and without them
            // "room_label_ambush3".
            label.SetBg("room_label_ambush" + (hasQuestMonsters ? "_gold":string.Empty) + monsters);
        }

        /// <summary>
        /// Destroys the label, the animated item and the arrow where they exist, then contentIcon
        /// and labelsParent. contentIcon is dropped from partsToHide first, so HideRoom and
        /// ShowRoom do not reach a destroyed object.
        /// </summary>
        public void InitEmpty()
        {
            icon.name = "emptyIcon";
            if (label != null)
            {
                Destroy(label.gameObject);
            }
            if (animatedItemInst != null)
            {
                Destroy(animatedItemInst.gameObject);
            }
            // Uses Unity's object truth test, which is false both for null and for an arrow that
            // was already destroyed.
            if (startRoomArrow)
            {
                Destroy(startRoomArrow.gameObject);
            }
            partsToHide.Remove(contentIcon.gameObject);
            Destroy(contentIcon.gameObject);
            Destroy(labelsParent.gameObject);
            roomType = Content.CnType.Empty;
        }

        public void InitItem(string itemName)
        {
            // The item is drawn by an animated copy under contentIcon, while contentIcon itself is
            // made transparent.
            var fxItem = Instantiate(fxAnimatedItem);
            fxItem.transform.SetParent(contentIcon.transform, false);
            contentIcon.color = new Color(0, 0, 0, 0);
            SetSprite(fxItem.itemIcon, "item_" + itemName.ToLower(), itemSpHolder);
            animatedItemInst = fxItem;
            fxItem.Animate();
            roomType = Content.CnType.Item;
        }

        public void InitCorpse(string corpseName)
        {
            SetSprite(contentIcon, corpseName, corpseSpHolder);
            roomType = Content.CnType.Corpse;
        }

        public void InitTerminal(Content.CnType terminalType)
        {
            // Any type other than HealTerminal gets the ammo terminal sprite.
            SetSprite(contentIcon, terminalType == Content.CnType.HealTerminal ? healTerminalSprite : ammoTerminalSprite);
            roomType = terminalType;
        }

        public void InitBox(string boxName)
        {
            SetSprite(contentIcon, boxName, mapObjectsSpHolder);
            roomType = Content.CnType.Box;
        }

        public void InitFinish()
        {
            InitArrow();
            SetSprite(contentIcon, finishRoomIconSprite);
            roomType = Content.CnType.Finish;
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
            // Killing the running tween lets a repeated press restart the flash from full white.
            // The OnKill callback clears the field whenever the tween is killed.
            if (blickTweener != null)
            {
                blickTweener.Kill();
            }
            blick.color = new Color(1, 1, 1, 1);
            // Fades from opaque to 0.3 alpha in 0.15 s; PressFeedbackCompleted then hides it.
            blickTweener = blick.DOColor(new Color(1, 1, 1, 0.3f), 0.15f).OnComplete(PressFeedbackCompleted).
                OnKill(() => blickTweener = null);
        }

        private void PressFeedbackCompleted()
        {
            blick.color = new Color(1, 1, 1, 0);
            // Junctions and empty rooms lose their flash overlay after it has played once.
            if (IsJunction || roomType == Content.CnType.Empty)
            {
                Destroy(blick.gameObject);
            }
        }

        public void SoundPressFeedback()
        {
            // Boxes and corpses have their own sounds and the other listed kinds play a button
            // click. Any kind not listed plays nothing.
            switch (roomType)
            {
                case Content.CnType.Box:
                    SoundManager.Instance.BoxAttack();
                    break;
                case Content.CnType.Empty:
                case Content.CnType.Start:
                case Content.CnType.Finish:
                case Content.CnType.Ambush:
                case Content.CnType.Item:
                case Content.CnType.AmmoTerminal:
                case Content.CnType.HealTerminal:
                    SoundManager.Instance.ButtonClick();
                    break;
                case Content.CnType.Corpse:
                    SoundManager.Instance.SearchItem();
                    break;
            }
        }

        public void HideRoom()
        {
            gameObject.SetActive(false);
            foreach (var part in partsToHide)
            {
                part.SetActive(false);
            }
        }

        public void ShowRoom()
        {
            gameObject.SetActive(true);
            foreach (var part in partsToHide)
            {
                part.SetActive(true);
            }
        }

        /// <summary>
        /// Each child visual is destroyed explicitly. The != null checks use Unity's comparison, so
        /// visuals already destroyed by InitEmpty or PressFeedbackCompleted are skipped.
        /// </summary>
        private void OnDestroy()
        {
            if (blickTweener != null)
            {
                blickTweener.Kill();
            }
            Destroy(icon.gameObject);
            if (blick != null)
            {
                Destroy(blick.gameObject);
            }
            if (contentIcon != null)
            {
                Destroy(contentIcon.gameObject);
            }
            if (labelsParent != null)
            {
                Destroy(labelsParent.gameObject);
            }
        }

        private void InitArrow()
        {
            // Shared by the start and finish rooms. The arrow sits under labelsParent, 24 units
            // above its origin, and InitEmpty destroys it.
            startRoomArrow = Instantiate(fxStartRoomArrow);
            startRoomArrow.transform.SetParent(labelsParent.transform, false);
            startRoomArrow.transform.localPosition = new Vector3(0, 24, 0);
        }

        private void InitLight(string lightIconName, Color lightColor)
        {
            var light = Instantiate(fxRoomLight);
            light.roomLight.color = lightColor;
            light.transform.SetParent(icon.transform, false);
            SetSprite(light.roomLight, lightIconName + "_light", roomSpHolder);
        }

        private void InitIcons(string roomIcon)
        {
            SetSprite(icon, roomIcon, roomSpHolder);
            SetSprite(blick, roomIcon + "_feedback", roomSpHolder);
        }

        private void InitIcons(string roomIcon, string feedbackIcon)
        {
            SetSprite(icon, roomIcon, roomSpHolder);
            SetSprite(blick, feedbackIcon, roomSpHolder);
        }

        /// <summary>
        /// Both overloads set the image to the sprite's native size after assigning it.
        /// </summary>
        private static void SetSprite(Image img, string spName, SpriteHolder spHolder)
        {
            img.sprite = spHolder.GetSprite(spName);
            img.SetNativeSize();
        }

        private static void SetSprite(Image img, Sprite sp)
        {
            img.sprite = sp;
            img.SetNativeSize();
        }
    }
}
