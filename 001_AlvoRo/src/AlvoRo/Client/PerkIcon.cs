/*
 * Button for one mercenary perk, showing a perk-specific icon, the perk level on a label, an
 * optional active border and a white flash. Init stores the perk and mercenary and must run before
 * Refresh, which reads that mercenary's PerkLevels. Clicks raise OnPerkPressed with the perk type.
 */
using System;
using DG.Tweening;
using AlvoRo.BusinessLogic;
using static AlvoRo.BusinessLogic.Perks;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo.Client
{
    public class PerkIcon : MonoBehaviour
    {
        public event Action<PerkType> OnPerkPressed = delegate { };

        public bool IsBlocked { get; private set; }

        [SerializeField]
        Button button;

        [SerializeField]
        Image icon;

        [SerializeField]
        Image whitefade;

        [SerializeField]
        Image activeBorder;

        [SerializeField]
        SpriteHolder spHolder;

        [SerializeField]
        GameObject label;

        [SerializeField]
        Text labelText;

        PerkType perk;
        Mercenarie merc;

        void Start()
        {
            button.onClick.AddListener(OnButtonClick);
        }

        public void Init(PerkType perkType, Mercenarie mercType)
        {
            perk = perkType;
            merc = mercType;

            // Keys are "perk_" plus the lowercase mercenary type and "1" for WeaponBonus or "2"
            // for SkillCooldown; other perk types keep the current sprite.
            if (perk == PerkType.WeaponBonus)
                icon.sprite = spHolder.GetSprite("perk_" + mercType.Type.ToString().ToLower() + "1");

            if (perk == PerkType.SkillCooldown)
                icon.sprite = spHolder.GetSprite("perk_" + mercType.Type.ToString().ToLower() + "2");

            Refresh();
        }

        public void Refresh()
        {
            // At level 0 the label is hidden, though its text is still set.
            label.gameObject.SetActive(merc.PerkLevels[perk] > 0);
            labelText.text = merc.PerkLevels[perk].ToString();
        }

        public void SetBorder(bool show)
        {
            activeBorder.gameObject.SetActive(show);
        }

        /// <summary>
        /// IsBlocked stays true for one fade up and back (two 0.15s yoyo loops, 0.3s). This class
        /// only sets it; OnButtonClick does not check it.
        /// </summary>
        public void WhiteFeedback()
        {
            IsBlocked = true;
            whitefade.DOFade(1f, 0.15f).SetLoops(2, LoopType.Yoyo).OnComplete(()=> {IsBlocked = false;});
        }

        void OnButtonClick()
        {
            OnPerkPressed(perk);
        }
    }
}
