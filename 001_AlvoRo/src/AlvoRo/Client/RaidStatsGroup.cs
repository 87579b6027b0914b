/*
 * Slides a row of raid result panels in from the left, one after another. Init parks every panel
 * at x = -160; ShowPanels then fills three of them with stats and moves each to x = 0 over 0.3
 * seconds, waiting for each slide to finish before the next.
 */
using AlvoRo.BusinessLogic;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.Client
{
    public class RaidStatsGroup : MonoBehaviour
    {
        [SerializeField] private List<RaidStatPanel> panels;

        public void Init()
        {
            foreach (var panel in panels)
            {
                panel.transform.localPosition = new Vector3(-160, panel.transform.localPosition.y, 0);
            }
        }

        public System.Collections.IEnumerator ShowPanels(RaidData raidData)
        {
            // The list needs at least three panels, and list order decides which stat each one
            // shows.
            panels[0].InitBar(raidData.MonstersKilled, raidData.MonstersCount);
            panels[1].InitBar(raidData.MoneyGathered);
            panels[2].InitBar(raidData.RoomsExplored, raidData.RoomsCount);
            foreach (var panel in panels)
            {
                var tween = panel.transform.DOLocalMoveX(0f, 0.3f);
                SoundManager.Instance.QuestComplete();
                // The next panel starts only after this tween completes, so the panels arrive one
                // at a time, each with its own sound.
                yield return tween.WaitForCompletion();
            }
            yield return null;
        }
    }
}
