/*
 * Shows one raid on the world map as passed, actual or locked by comparing its raid id with the
 * actual raid id; each state sets a background sprite and label, and the actual one also holds the
 * arrow. Init must run first because the other methods read the stored id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace AlvoRo.Client
{
    public class WorldMapLevelButton : MonoBehaviour
    {
        [SerializeField]
        private Image background;
        [SerializeField]
        private Text text;
        [SerializeField]
        private FxArrow arrow;
        [SerializeField]
        private Sprite passedRaidSprite;
        [SerializeField]
        private Sprite actualRaidSprite;
        [SerializeField]
        private Sprite lockedRaidSprite;

        private int curRaidId;

        public bool IsActual(int actualRaidId)
        {
            return this.curRaidId == actualRaidId;
        }

        public void MakeActual()
        {
            // Passing false keeps the arrow's local transform values, so the next line centres it
            // on this button.
            this.arrow.transform.SetParent(this.transform, false);
            this.arrow.transform.localPosition = Vector3.zero;
            this.background.sprite = this.actualRaidSprite;
            this.text.text = string.Empty;
        }

        public void MakePassed()
        {
            this.background.sprite = this.passedRaidSprite;
            this.text.text = this.curRaidId.ToString();
        }

        public void MakeLocked()
        {
            this.background.sprite = this.lockedRaidSprite;
            this.text.text = this.curRaidId.ToString();
        }

        public void Init(int raidId, int actualRaidId)
        {
            this.curRaidId = raidId;
            if (raidId == actualRaidId)
            {
                this.MakeActual();
                return;
            }
            else
            {
                // With actual raid 5, ids 1–4 get the passed sprite and 6 upward the locked one;
                // both show their number.
                this.background.sprite = raidId < actualRaidId ? this.passedRaidSprite : this.lockedRaidSprite;
                this.text.text = raidId.ToString();
            }
        }
    }
}
