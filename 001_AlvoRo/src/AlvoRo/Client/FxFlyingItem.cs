/*
 * A pooled item icon that loads its sprite by type and flies to its destination. On arrival it
 * plays a heal effect and sound for medkits, or a reload sound for anything else, then shrinks and
 * frees itself for reuse.
 */
using System.Collections;
using AlvoRo.BusinessLogic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace AlvoRo.Client
{
	public class FxFlyingItem : CommonFxFlying
	{
		[SerializeField]
		private Image icon;

		[SerializeField]
		private SpriteHolder itemSpHolder;

		private IngameItem.ItType itemType;

		public void Init(Vector3 startPosition, IngameItem.ItType itType)
		{
			itemType = itType;
			// The sprite key is "item_" followed by the item type's name in lower case.
			icon.sprite = itemSpHolder.GetSprite("item_" + itType.ToString().ToLower());
			icon.SetNativeSize();
			Init(startPosition);
			StartCoroutine(ProcessFlying());
		}

		private IEnumerator ProcessFlying()
		{
			yield return StartCoroutine(ProcessFlying(0.1f, 0.06f));
			if (IngameItem.GetItemKind(itemType) == IngameItem.ItKind.Medkit)
			{
				// `ShowHeal` takes y before x, so -103 is the y position and -56 is the x
				// position.
				FxLabelManager.Instance.ShowHeal(-103f, -56f);
				SoundManager.Instance.UseMedkit();
			}
			else
			{
				SoundManager.Instance.ReloadWeapon();
			}
			// The icon shrinks to half size over 0.1 s before hiding and clearing `IsUsing`.
			base.transform.DOScale(new Vector3(0.5f, 0.5f, 1f), 0.1f).OnComplete(delegate
			{
				IsUsing = false;
				gameObject.SetActive(false);
			});
		}
	}
}
