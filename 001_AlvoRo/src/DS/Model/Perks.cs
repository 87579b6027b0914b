/*
 * Keeps two matching ten-entry integer tables per perk type, one of values and one of costs,
 * filled once in the constructor. An index means the same entry in both tables.
 */
using System.Collections.Generic;

namespace DS.Model
{
    public class Perks : Singleton<Perks>
    {
        public enum PerkType
        {
            Health, Damage, WeaponBonus, SkillCooldown
        }

        public readonly Dictionary<PerkType, List<int>> Values;
        public readonly Dictionary<PerkType, List<int>> Costs;

        public Perks()
        {
            Values = new Dictionary<PerkType, List<int>>();
            Costs = new Dictionary<PerkType, List<int>>();

            // Every type gets identical lists: Values[i] equals i, and Costs rises from 0 to
            // 100000, so index 3 pairs value 3 with cost 1000. Both lists must keep the same
            // length.
            Values.Add(PerkType.Health, new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            Values.Add(PerkType.Damage, new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            Values.Add(PerkType.WeaponBonus, new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
            Values.Add(PerkType.SkillCooldown, new List<int>() { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });

            Costs.Add(PerkType.Health, new List<int>() { 0, 250, 500, 1000, 2000, 4000, 10000, 25000, 50000, 100000 });
            Costs.Add(PerkType.Damage, new List<int>() { 0, 250, 500, 1000, 2000, 4000, 10000, 25000, 50000, 100000 });
            Costs.Add(PerkType.WeaponBonus, new List<int>() { 0, 250, 500, 1000, 2000, 4000, 10000, 25000, 50000, 100000 });
            Costs.Add(PerkType.SkillCooldown, new List<int>() { 0, 250, 500, 1000, 2000, 4000, 10000, 25000, 50000, 100000 });

        }

    }
}
