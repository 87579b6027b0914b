/*
 * Shows one raid on the world map as passed, current or locked, using the raid id and the current
 * raid id. The current button takes the shared arrow and hides its number; the other two states
 * show the id.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
    public class WorldMapLevelButton : MonoBehaviour
    {

        [SerializeField] private Image background;
        [SerializeField] private Text text;
        [SerializeField] private FxArrow arrow;

        [SerializeField] private Sprite passedRaidSprite;
        [SerializeField] private Sprite actualRaidSprite;
        [SerializeField] private Sprite lockedRaidSprite;

        private int curRaidId;

        public bool IsActual(int actualRaidId)
        {
            return curRaidId == actualRaidId;
        }

        public void MakeActual()
        {

            // Reparenting without keeping the world position moves the arrow onto this button, so
            // each call takes it from the previous current button.
            arrow.transform.SetParent(transform, false);
            arrow.transform.localPosition = Vector3.zero;

            background.sprite = actualRaidSprite;
            text.text = string.Empty;
        }

        public void MakePassed()
        {
            background.sprite = passedRaidSprite;
            text.text = curRaidId.ToString();
        }

        public void MakeLocked()
        {
            background.sprite = lockedRaidSprite;
            text.text = curRaidId.ToString();
        }
        /// <summary>
        /// Init the specified raidId and actualRaidId.
        /// </summary>
        /// <param name='raidId'>
        ///	Raid id.
        /// </param>
        /// <param name='actualRaidId'>
        /// Actual raid id.
        /// </param>
        public void Init(int raidId, int actualRaidId)
        {

            curRaidId = raidId;

            // With current raid 5, raid 3 shows as passed, 5 as current and 7 as locked.
            if (raidId == actualRaidId)
            {
                MakeActual();
                return;
            }

            background.sprite = (raidId < actualRaidId) ? passedRaidSprite : lockedRaidSprite;
            text.text = raidId.ToString();
        }
    }
}
