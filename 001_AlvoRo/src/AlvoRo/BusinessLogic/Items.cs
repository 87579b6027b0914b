/*
 * Holds the item catalogue read from the "items" table. Each row adds an IngameItem with its two
 * drop weights and records one integer value for its type. The money, heal and ammo getters all
 * read that same value, so what the number means depends on the item's kind. The random pickers
 * either choose uniformly among ammo items or weight every item by its exploration or victory
 * chance through DropManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	public class Items : Singleton<Items>, IConfigParser
	{
		private List<IngameItem> items;
		private Dictionary<IngameItem.ItType, int> itemValues;

		public Items()
		{
			InitTableKey("items");
            this.items = new List<IngameItem>();
            this.itemValues = new Dictionary<IngameItem.ItType, int>();
		}

		#region IConfigParser implementation

		public string TableKey { get; set; }

		public IEnumerable<IngameItem> GetAll()
		{
			return items;
		}

		public void InitTableKey(string key)
		{
			TableKey = key;
		}

		/// <summary>
		/// Column order: type name, value, exploration chance, victory chance.
		/// </summary>
		public void ParseLine(string[] parsed, string currentHeader)
		{
            var type = (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType), parsed[0]);
            var value = Convert.ToInt32(parsed[1]);
            var explorationDrop = Convert.ToInt32(parsed[2]);
            var victoryDrop = Convert.ToInt32(parsed[3]);
            this.items.Add(new IngameItem(type, explorationDrop, victoryDrop));
            this.itemValues.Add(type, value);
		}

		#endregion

		/// <summary>
		/// The indexer throws KeyNotFoundException for a type that no row defined.
		/// </summary>
		public int GetMoneyValue(IngameItem.ItType type)
		{
            return this.itemValues[type];
		}

		public int GetHealValue(IngameItem.ItType type)
		{
            return this.itemValues[type];
		}

		public int GetAmmoValue(IngameItem.ItType type)
		{
            return this.itemValues[type];
		}

		public IngameItem GetRandomAmmo()
		{
			var ammo = new List<IngameItem>();
			foreach(var item in items)
				if(IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo)
					ammo.Add(item);
			
			// The int overload of Random.Range excludes the upper bound, so the index runs from 0
			// to Count-1. If there are no ammo rows, the list is empty and indexing throws.
			return ammo[UnityEngine.Random.Range(0, ammo.Count)];
		}

		/// <summary>
		/// Returns the first matching item in table order, or null when no item supplies that ammo
		/// type.
		/// </summary>
		public IngameItem GetItemByAmmoType(IngameItem.AmmoType ammoType)
		{
			foreach(var item in items)
				if(IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo && item.GetAmmoType() == ammoType)
					return item;

			return null;
		}

        public IngameItem GetRandomItem(bool forExploration)
        {
            // Every item takes part, including those whose chance is 0. The chosen chance is
            // widened to float for DropManager.
            var chances = new List<Pair<float, IngameItem>>();
            foreach (var item in items)
            {
                var chance = forExploration ? item.ExplorationDropChance : item.VictoryDropChance;
                chances.Add(new Pair<float, IngameItem>(chance, item));
            }
            return DropManager<IngameItem>.GenerateDrop(chances);
        }
	}
}
