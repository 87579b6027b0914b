/*
 * Holds the item table. Clear creates the item list and the per-type value map, ParseLine fills
 * both row by row, and the lookups read them. One table value serves money, heal and ammo alike,
 * while DNA amounts come from the type name itself. The item list feeds the ammo searches and the
 * weighted random drop.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System;

namespace AlvoRo
{
    public class Items : Singleton<Items>, IConfigParser {
        public Items()
        {
            InitTableKey("items");
        }

        public string TableKey { get; set; }
        /// <summary>
        /// Must run before the first ParseLine, because the constructor leaves both collections
        /// null. Calling it again discards every row parsed so far.
        /// </summary>
        public void Clear() {
            items = new List<IngameItem>();
            itemValues = new Dictionary<IngameItem.ItType, int>();
        }

        private List<IngameItem> items;
        private Dictionary<IngameItem.ItType, int> itemValues;

        public IEnumerable<IngameItem> GetAll() {
            return items;
        }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }

        /// <summary>
        /// Row columns are type name, value, victory rate and exploration rate. If a type was
        /// already parsed, itemValues.Add throws after the new item has already been appended to
        /// the list.
        /// </summary>
        public void ParseLine(string[] parsed, string currentHeader)
        {
            var type = (IngameItem.ItType) Enum.Parse(typeof(IngameItem.ItType), parsed[0]);
            int value = System.Convert.ToInt32(parsed[1]);
            int vicRate = System.Convert.ToInt32(parsed[2]);
            int expRate = System.Convert.ToInt32(parsed[3]);
            items.Add(new IngameItem(type, vicRate, expRate));
            itemValues.Add(type, value);
        }

        //currency
        public int GetMoneyValue(IngameItem.ItType type) {
            // Money, heal and ammo all read the same table value. A type with no parsed row throws
            // KeyNotFoundException.
            return itemValues[type];
        }
        //DNA
        public int GetDnaValue(AlvoRo.IngameItem.ItType type) {
            // Only types whose name starts with Dna count, and the last character is read as a
            // digit. A name like Dna3 yields 3, and a non-digit ending yields 0 because TryParse
            // zeroes value.
            var typeString = type.ToString();
            if (typeString.StartsWith("Dna"))
            {
                var value = 1;
                var dnaPart = typeString.LastOrDefault();
                int.TryParse(dnaPart.ToString(), out value);
                return value;
            }
            else return 0;
        }
        //health
        public int GetHealValue(AlvoRo.IngameItem.ItType type) {
            return itemValues[type];
        }

        //ammo
        public int GetAmmoValue(IngameItem.ItType type)
        {
            return itemValues[type];
        }

        public IngameItem GetRandomAmmo() {
            var ammo = new List<IngameItem>();
            foreach (var item in this.items)
                if (IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo)
                    ammo.Add(item);

            // Needs at least one ammo item. The integer Range excludes its upper bound, so every
            // index it returns is valid.
            return ammo[UnityEngine.Random.Range(0, ammo.Count)];
        }

        public IngameItem GetItemByAmmoType(IngameItem.AmmoType ammoType) {
            // Returns the first ammo match in row order, or null when none fits.
            foreach (var item in items) {
                if (IngameItem.GetItemKind(item.Type) == IngameItem.ItKind.Ammo &&
                    item.GetAmmoType() == ammoType) {
                    return item;
                }
            }
            return null;
        }

        public IngameItem GetRandomItem(bool forExploration) {
            var itemPairs = new List<Pair<float, IngameItem>>();
            foreach (var item in items) {
                itemPairs.Add(new Pair<float, IngameItem>(forExploration ? item.ExplorationDropChance : item.VictoryDropChance, item));
            }
            return DropManager<IngameItem>.GenerateDrop(itemPairs);
        }
    }
}
