using System;
using System.Collections.Generic;
using Weapon = AlvoRo.BusinessLogic.Weapon;

namespace AlvoRo.BusinessLogic
{

	/// <summary>
	/// Per-perk tables loaded from the "perks" table. Each list is indexed by perk level 0..9, and
	/// Values holds cumulative totals, not per-level increments.
	/// </summary>
	public class Perks : Singleton<Perks>, IConfigParser
	{
		/// <summary>
		/// This enum value is responsible for perk type.
		///  Perks give mercenaries different abilities. 
		/// </summary>
		public enum PerkType
		{
			Health = 0,
			Damage = 1,
			WeaponBonus = 2,
			SkillCooldown = 3,
		}

		public readonly Dictionary<PerkType, List<int>> Values;

		public readonly Dictionary<PerkType, List<int>> Costs;

		public Perks()
		{
			Values = new Dictionary<PerkType, List<int>>();
			Costs = new Dictionary<PerkType, List<int>>();
			InitTableKey("perks");
		}
		
		public string TableKey { get; set; }
		
		public void InitTableKey(string key)
		{
			TableKey = key;
		}
		
		/// <summary>
		/// This Get values (health, damage, cooldown reduction, damage bonus) for current perk levels.
		/// </summary>	
		public int GetActualValue(PerkType perk, int currentLevel)
		{
			// Returns the increment over the previous level. For example, values 5, 12 at levels 0
			// and 1 give 7 for level 1. Level 0 returns its own value.
			int currentLevelValue = Values[perk][currentLevel];
			int prevLevelValue = currentLevel == 0 ? 0 : Values[perk][currentLevel - 1];

			return currentLevelValue - prevLevelValue;
		}
		
		public void ParseLine(string[] parsed, string currentHeader)
		{
			// The first column must be a PerkType name, otherwise Enum.Parse throws. A repeated
			// perk makes Dictionary.Add throw.
			PerkType perkType = (PerkType)Enum.Parse(typeof(PerkType), parsed[0]);
			List<int> values = new List<int>();
			List<int> costs = new List<int>();

			// Columns 1..10 are the ten level values and columns 11..20 are the ten costs. A line
			// needs at least 21 fields.
			for (int j = 1; j < 11; ++j)
			{
				values.Add(Convert.ToInt32(parsed[j]));
			}
			
			for (int j = 11; j < 21; ++j)
			{
				costs.Add(Convert.ToInt32(parsed[j]));
			}

			Values.Add(perkType, values);
			Costs.Add(perkType, costs);
		}
	}
}
