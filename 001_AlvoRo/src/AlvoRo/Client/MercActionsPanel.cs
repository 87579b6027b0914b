/*
 * Shows the label only while the mercenary has at least one upgrade available.
 */
using AlvoRo.BusinessLogic;
using UnityEngine;

namespace AlvoRo.Client
{
	public class MercActionsPanel : CommonMenu
	{
        [SerializeField] private GameObject label;

        public void UpdateLabel(Mercenarie merc)
        {
            label.SetActive(merc.GetAvailableUpgradeCount() > 0);
        }
	}
}
