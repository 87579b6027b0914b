/*
 * Shows one perk of one mercenary: the icon, a level label, a selection border and a white flash,
 * and raises OnPerkPressed with its perk when clicked. Init must run before Refresh, since Refresh
 * reads the stored mercenary's PerkLevels for the stored perk.
 */
namespace DS.Viewer
{
    using System;
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;

    using Model;
    using Model.Perks;

    public class PerkIcon : MonoBehaviour
    {
        [SerializeField] private Button button;
        [SerializeField] private Image icon;
        [SerializeField] private Image whitefade;
        [SerializeField] private Image activeBorder;

        [SerializeField] private DS.Utils.SpriteHolder spHolder;

        [SerializeField] private GameObject label;
        [SerializeField] private DS.UI.TextV2 labelText;

        private PerkType perk;
        private Mercenarie merc;

        public event Action<PerkType> OnPerkPressed = ((a) => { /* dummy action */ });

        public bool IsBlocked { get; private set; }

        #region Privates

        private void Start()
        {
            button.onClick.AddListener(OnButtonClick);
        }

        public void Init(PerkType perkType, Mercenarie mercType)
        {
            perk = perkType;
            merc = mercType;

            // WeaponBonus uses suffix "1" and SkillCooldown suffix "2" after "perk_" and the
            // lowercased mercenary type; any other perk keeps the sprite already on the image.
            if (perk == PerkType.WeaponBonus)
                icon.sprite = spHolder.GetSprite("perk_" + mercType.Type.ToString().ToLower() + "1");
                
            if (perk == PerkType.SkillCooldown)
                icon.sprite = spHolder.GetSprite("perk_" + mercType.Type.ToString().ToLower() + "2");

            Refresh();
        }

        public void Refresh()
        {
            // At level 0 the label is hidden, though its text is still set to "0".
            label.gameObject.SetActive(merc.PerkLevels[perk] > 0);

            labelText.text = merc.PerkLevels[perk].ToString();

        }

        public void SetBorder(bool show)
        {
            activeBorder.gameObject.SetActive(show);
        }

        public void WhiteFeedback()
        {
            IsBlocked = true;

            // Fades to alpha 1 over 0.15 s, and the second yoyo loop fades back, 0.3 s in total.
            // IsBlocked stays true until completion; this class itself never reads it.
            whitefade.DOFade(1, 0.15f)
                .SetLoops(2, DG.Tweening.LoopType.Yoyo)
                .OnComplete(() =>
                {
                    IsBlocked = false;
                });
        }

        #endregion

        private void OnButtonClick()
        {
            OnPerkPressed(perk);
        }
    }
}
