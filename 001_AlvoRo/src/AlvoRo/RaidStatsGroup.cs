/*
 * Plays a raid results screen: stat panels slide in from the left, then an experience bar replays
 * in stages for the base gain, a perfect clear and double experience. Init must run before
 * ShowPanels so the panels start offset. ShowPanels is a coroutine and also credits the bonus
 * experience to the mercenary type. Its tweens are targeted at this object so OnDestroy can stop
 * them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace AlvoRo
{
	public class RaidStatsGroup : MonoBehaviour
	{
		public void Init()
		{
			foreach (RaidStatPanel raidStatPanel in this.panels)
			{
				raidStatPanel.transform.localPosition = new Vector3(-160f, raidStatPanel.transform.localPosition.y, 0f);
			}
		}

		public IEnumerator ShowPanels(RaidData raidData)
		{
			// Bosses count toward the kill target only when isBossPresented is set.
			this.panels[0].InitBar(raidData.MonstersKilled, raidData.MonstersCount + (raidData.isBossPresented ? raidData.Bosses.Count : 0));
			this.panels[1].InitBar(raidData.RoomsExplored, raidData.RoomsCount);
			Mercenarie.MercType mercType = raidData.CurrentMerc.Type;
			bool boostExp = Singleton<Timers>.Instance.doubleExpTimeLeft > 0;
			// A perfect run needs every regular monster killed and every room explored; bosses are
			// not checked.
			bool perfectExp = raidData.MonstersKilled >= raidData.MonstersCount && raidData.RoomsExplored >= raidData.RoomsCount;
			List<Vector2> fromToArray = new List<Vector2>();
			// The code treats current as already holding the base raid experience, so current -
			// x1Exp is the starting value.
			float current = (float)Singleton<Mercenaries>.Instance.GetExpCurrentForMercType(mercType);
			float x1Exp = (float)raidData.ExpGained;
			// Example: x1Exp 100 with perfect and boost gives 100*2*2 - 100 = 300 extra.
			float extraExp = x1Exp * (float)(perfectExp ? 2 : 1) * (float)(boostExp ? 2 : 1) - x1Exp;
			// Clamped to at least 1 so the percent divisions never divide by zero.
			float ExpToUpgrade = Mathf.Max(1f, (float)raidData.CurrentMerc.ExpToUpgrade);
			Debug.Log("<color=cyan>exp: current " + current + "  x1  " + x1Exp + " extra </color>" + extraExp + " ExpToUpgrade=" + ExpToUpgrade);
			RaidStatPanel raidStatPanel = this.panels[2];
			if (raidStatPanel.extraEnabled)
			{
				raidStatPanel.extraBarRight.fillAmount = (raidStatPanel.extraBarLeft.fillAmount = 0f);
			}
			raidStatPanel.initBarFromTo((current - x1Exp).ToString(), 0f, (current - x1Exp) / ExpToUpgrade, 0f);
			if (extraExp != 0f)
			{
				// Applied before the stages are built, so the re-read at the boost stage returns
				// the total after all bonuses.
				Singleton<Mercenaries>.Instance.IncreaseExpCurrentForMercType(mercType, (int)extraExp);
			}
			foreach (RaidStatPanel raidStatPanel2 in this.panels)
			{
				Tweener tween = raidStatPanel2.transform.DOLocalMoveX(0f, 0.3f, false).SetTarget(base.gameObject);
				SingletonMonoBehaviour<SoundManager>.Instance.QuestComplete();
				yield return tween.WaitForCompletion();
			}
			Vector2 ft = new Vector2(current - x1Exp, current);
			fromToArray.Add(ft);
			float last = ft.y;
			if (perfectExp)
			{
				Vector2 vector = new Vector2(last, current + x1Exp);
				last = vector.y;
				fromToArray.Add(vector);
			}
			if (boostExp)
			{
				Vector2 vector2 = new Vector2(last, (float)Singleton<Mercenaries>.Instance.GetExpCurrentForMercType(mercType));
				last = vector2.y;
				fromToArray.Add(vector2);
			}
			float firstGreenPercent = 0f;
			for (int i = 0; i < fromToArray.Count; i++)
			{
				ft = fromToArray[i];
				Vector2 percent = ft / ExpToUpgrade;
				Debug.Log("<color=white>from</color>:" + ft.x + " y:" + ft.y);
				yield return new WaitForSeconds(0.5f);
				if (i > 0)
				{
					this.X2.gameObject.SetActive(false);
					this.X2.gameObject.SetActive(true);
					// The label reads x2 at stage 1 and x4 at stage 2.
					this.X2.GetComponentInChildren<Text>().text = "x" + i * 2;
					if (i == 2)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.QuestComplete();
					}
					else
					{
						SingletonMonoBehaviour<SoundManager>.Instance.SearchItem();
					}
				}
				else
				{
					firstGreenPercent = percent.x;
				}
				// This is the cumulative gain since the starting value, not just this stage's
				// gain.
				float bonusCompined = ft.y - (current - x1Exp);
				raidStatPanel.initBarFromTo("+" + bonusCompined.ToString(), -1f, -1f, 0f);
				// When both ends of the stage exceed one full level, extraRight is left unchanged.
				if (percent.y > 1f)
				{
					if (!(percent.x > 1f))
					{
						raidStatPanel.extraRight = Mathf.Max(1f - percent.x, percent.y - firstGreenPercent);
					}
				}
				else
				{
					raidStatPanel.extraRight = percent.y - firstGreenPercent;
				}
				yield return new WaitForSeconds(0.5f);
			}
			if (fromToArray.Count >= 1)
			{
				yield return new WaitForSeconds(1f);
				raidStatPanel.initBarFromTo(last.ToString(), -1f, -1f, 0f);
			}
			yield return null;
		}

		private void OnDestroy()
		{
			// Kills the slide tweens started in ShowPanels, which were targeted at this object.
			DOTween.Kill(base.gameObject, false);
		}

		[SerializeField]
		private List<RaidStatPanel> panels;

		[SerializeField]
		private RectTransform X2;
	}
}
