/*
 * Shows one mercenary as a pressable icon, grayed out while it is locked, and reports presses
 * through OnPressed with the stored mercenary type. Init sets the sprite, the type and the
 * grayscale state, and may be called again later to refresh them.
 */
namespace DS.Viewer
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using DAT.UI;

    using Model;

    public class MercIcon : MonoBehaviour
    {
        [SerializeField] private DS.Utils.SpriteHolder unitSpriteHolder;
        [SerializeField] private Button button;
        [SerializeField] private Image icon;
        [SerializeField] private Grayscale grayscale;

        public Mercenarie.MercType MercenarieType { get; private set; }

        /// <summary>
        /// Starts with an empty handler, so OnButtonClicked can raise the event without a null
        /// check even when nobody has subscribed.
        /// </summary>
        public event Action<Mercenarie.MercType> OnPressed = ((a) => { /* dummy action */ });

        public void Init(Mercenarie.MercType merc, bool isUnlocked)
        {
            // The sprite key is "unit_" plus the lowercased enum name, so a value named Abc looks
            // up "unit_abc".
            var iconName = "unit_" + merc.ToString().ToLower();
            icon.sprite = unitSpriteHolder.GetSprite(iconName);
            MercenarieType = merc;

            // Grayscale is turned on exactly when the mercenary is not unlocked.
            grayscale.activateGrayscale(!isUnlocked);
        }

        #region Privates

        private void Start()
        {
            button.onClick.AddListener(OnButtonClicked);
        }

        private void OnButtonClicked()
        {
            OnPressed(MercenarieType);
        }

        #endregion
    }
}
