/*
 * Loads per-level perk values and costs from a config table, one row per level, and answers
 * lookups for the three perk types. The constructor creates an empty list per type, and ParseLine
 * appends one value and one cost per type for each row. Row order becomes the level index.
 */
using System.Collections.Generic;
using System;

namespace AlvoRo
{
    public class Perks : Singleton<Perks>, IConfigParser
    {
        public enum PerkType
        {
            Health,
            WeaponBonus,
            SkillCooldown
        }

        public readonly Dictionary<PerkType, List<float>> Values;
        public readonly Dictionary<PerkType, List<int>> Costs;

        public Perks()
        {
            Values = new Dictionary<PerkType, List<float>>();
            Costs = new Dictionary<PerkType, List<int>>();
            foreach (PerkType item in Enum.GetValues(typeof(PerkType)))
            {
                Values.Add(item, new List<float>());
                Costs.Add(item, new List<int>());
            }
            InitTableKey("perks");
        }

        public string TableKey { get; set; }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }

        /// <summary>
        /// Empty, so parsed rows are never dropped and a second load appends after the first.
        /// </summary>
        public void Clear()
        {

        }

        public void ParseLine(string[] parsed, string currentHeader)
        {
            // Each perk reads its value and cost from a fixed column pair; column 0 is not read.
            Dictionary<PerkType, KeyValuePair<int, int>> dictionaryParsers = 
                new Dictionary<PerkType, KeyValuePair<int, int>>()
                {
                    {PerkType.Health, new KeyValuePair<int, int>(1, 2)},
                    {PerkType.WeaponBonus, new KeyValuePair<int, int>(3, 4)},
                    {PerkType.SkillCooldown, new KeyValuePair<int, int>(5, 6)}
                };
            foreach (KeyValuePair<PerkType, KeyValuePair<int, int>> item in dictionaryParsers)
            {
                // Convert.ToSingle uses the current culture's decimal separator.
                Values[item.Key].Add(Convert.ToSingle(parsed[item.Value.Key]));
                Costs[item.Key].Add(Convert.ToInt32(parsed[item.Value.Value]));
            }
        }

        /// <summary>
        /// Returns the value for current perk level
        /// </summary>
        public float GetActualValue(PerkType perk, int currentLevel)
        {
            // Returns the step from the previous level, not the running total. With values 0, 10
            // and 25, level 2 gives 25 - 10 = 15, and level 0 gives its own value.
            float result = Values[perk][currentLevel];
            float minus = currentLevel == 0 ? 0: Values[perk][currentLevel-1];                        
            return result - minus;
        }

        public int GetPerkMaxLevel(PerkType perkType)
        {
            // Returns -1 when no rows have been parsed.
            return Values[perkType].Count - 1;
        }
    }
}
