/*
 * Keeps serialized pools of flying credit, item and damage-text effects, and hands each spawn
 * request to the first instance whose `IsUsing` is false. If every instance in a pool is busy, the
 * request is silently dropped. `Spawn` routes a drop by its kind. Credits produce three coins, and
 * only the first carries the money value from `Items`. Any other kind flies a single item icon.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;
namespace AlvoRo.Client
{
	public class FlyingObjsManager : MonoBehaviour
	{
		[SerializeField]
		private FxFlyingCredits[] flyingCredits;
		[SerializeField]
		private FxFlyingItem[] flyingItems;
		[SerializeField]
		private FxFlyingText[] flyingText;
		public void SpawnCredits(Vector3 startPosition, int moneyCount)
		{
			FxFlyingCredits[] array = flyingCredits;
			foreach (FxFlyingCredits fxFlyingCredits in array)
			{
				if (!fxFlyingCredits.IsUsing)
				{
					// The object is activated before `Init` because `Init` starts coroutines,
					// which Unity does not run on an inactive object.
					fxFlyingCredits.gameObject.SetActive(true);
					fxFlyingCredits.Init(startPosition, moneyCount);
					break;
				}
			}
		}
		public void SpawnItem(Vector3 startPosition, IngameItem.ItType itType)
		{
			FxFlyingItem[] array = flyingItems;
			foreach (FxFlyingItem fxFlyingItem in array)
			{
				if (!fxFlyingItem.IsUsing)
				{
					fxFlyingItem.gameObject.SetActive(true);
					fxFlyingItem.Init(startPosition, itType);
					break;
				}
			}
		}
		public void SpawnText(Vector3 startPosition, int value, bool isCrit, bool isMiss)
		{
			FxFlyingText[] array = flyingText;
			foreach (FxFlyingText fxFlyingText in array)
			{
				if (!fxFlyingText.IsUsing)
				{
					fxFlyingText.gameObject.SetActive(true);
					fxFlyingText.Init(startPosition, value, isCrit, isMiss);
					break;
				}
			}
		}
		public void Spawn(IngameItem.ItKind itemKind, IngameItem.ItType itType, float finalX, float finalY)
		{
			if (itemKind == IngameItem.ItKind.Credits)
			{
				// Only this coin adds money; `FxFlyingCredits` skips crediting when its count is
				// 0, so the other two are purely visual.
				SpawnCredits(new Vector3(finalX, finalY, 0f), Singleton<Items>.Instance.GetMoneyValue(itType));
				SpawnCredits(new Vector3(finalX, finalY, 0f), 0);
				SpawnCredits(new Vector3(finalX, finalY, 0f), 0);
			}
			else
			{
				SpawnItem(new Vector3(finalX, finalY, 0f), itType);
			}
		}
		/// <summary>
		/// Spawns three coins with zero value, for effect only.
		/// </summary>
		public void SpawnCredits(float finalX, float finalY)
		{
			SpawnCredits(new Vector3(finalX, finalY, 0f), 0);
			SpawnCredits(new Vector3(finalX, finalY, 0f), 0);
			SpawnCredits(new Vector3(finalX, finalY, 0f), 0);
		}
	}
}
