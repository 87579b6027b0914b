/*
 * Models a mercenary whose effective stats add per-perk bonuses to fixed base values. Each bonus
 * is looked up in the shared Perks singleton at the mercenary's current level in that perk. Init
 * restores unlock state and perk levels from a split save record, and ToString writes them back in
 * the same field order, so the two must stay aligned.
 */
using System.Collections.Generic;

namespace DS.Model
{
	public class Mercenarie : Droppable
	{
		public Dictionary<Perks.PerkType, int> PerkLevels { get; private set; }
		public MercType Type { get; private set; }
		public bool IsUnlocked { get; private set; }
		public int BaseHealth { get; private set; }
		public int BaseDamage { get; private set; }
		/// <summary>
		/// Adds the Perks table value at the current Health level to BaseHealth; base 100 at level
		/// 2 with a table value of 15 gives 115.
		/// </summary>
		public int Health { get { return BaseHealth + Singleton<Perks>.Instance.Values[Perks.PerkType.Health][PerkLevels[Perks.PerkType.Health]]; } }
		public int Damage { get { return BaseDamage + Singleton<Perks>.Instance.Values[Perks.PerkType.Damage][PerkLevels[Perks.PerkType.Damage]]; } }
		/// <summary>
		/// Subtracts the perk value from BasePerkCooldown, so a table value of 5 gives 20 - 5 = 15.
		/// </summary>
		public int SkillCooldown { get { return BasePerkCooldown - Singleton<Perks>.Instance.Values[Perks.PerkType.SkillCooldown][PerkLevels[Perks.PerkType.SkillCooldown]]; } }
		public int BonusDamage { get { return Singleton<Perks>.Instance.Values[Perks.PerkType.WeaponBonus][PerkLevels[Perks.PerkType.WeaponBonus]]; } }
		public const int BasePerkCooldown = 20;

		public enum MercType { Commandos, Trooper, HellStriker, Deltasquad, DeltaScout, Scout, Medic, Sniper }

		public Mercenarie(Rarity rarity, float weight, MercType type, int health, int damage) : base(rarity, weight)
		{
			Type = type;
			BaseHealth = health;
			BaseDamage = damage;

			// All four perk keys start at level 0 so the getters' dictionary lookups find every
			// key.
			PerkLevels = new Dictionary<Perks.PerkType, int>();
			PerkLevels.Add(Perks.PerkType.Health, 0);
			PerkLevels.Add(Perks.PerkType.Damage, 0);
			PerkLevels.Add(Perks.PerkType.WeaponBonus, 0);
			PerkLevels.Add(Perks.PerkType.SkillCooldown, 0);
		}

		/// <summary>
		/// Reads index 1 as a 0/1 unlock flag and indexes 2 to 5 as the four perk levels; index 0
		/// is not read here.
		/// </summary>
		public void Init(string[] parsed)
		{
			IsUnlocked = System.Convert.ToBoolean(System.Convert.ToInt32(parsed[1]));

			PerkLevels[Perks.PerkType.Health] = System.Convert.ToInt32(parsed[2]);
			PerkLevels[Perks.PerkType.Damage] = System.Convert.ToInt32(parsed[3]);
			PerkLevels[Perks.PerkType.WeaponBonus] = System.Convert.ToInt32(parsed[4]);
			PerkLevels[Perks.PerkType.SkillCooldown] = System.Convert.ToInt32(parsed[5]);
		}

		/// <summary>
		/// Each weapon family maps to exactly one mercenary type; any unlisted weapon type falls
		/// through to false.
		/// </summary>
		public bool IsFavoriteWeapon(Weapon.WpType weaponType)
		{
			switch (weaponType)
			{
				case Weapon.WpType.Chainsaw1:
				case Weapon.WpType.Chainsaw2:
				case Weapon.WpType.Chainsaw3:
				case Weapon.WpType.Chainsaw4: return Type == MercType.Medic;

				case Weapon.WpType.Pistol1:
				case Weapon.WpType.Pistol2:
				case Weapon.WpType.Pistol3:
				case Weapon.WpType.Pistol4: return Type == MercType.Scout;

				case Weapon.WpType.Shotgun1:
				case Weapon.WpType.Shotgun2:
				case Weapon.WpType.Shotgun3:
				case Weapon.WpType.Shotgun4: return Type == MercType.Commandos;

				case Weapon.WpType.Rifle1:
				case Weapon.WpType.Rifle2:
				case Weapon.WpType.Rifle3:
				case Weapon.WpType.Rifle4: return Type == MercType.Trooper;

				case Weapon.WpType.Plasmagun1:
				case Weapon.WpType.Plasmagun2:
				case Weapon.WpType.Plasmagun3:
				case Weapon.WpType.Plasmagun4: return Type == MercType.Deltasquad;

				case Weapon.WpType.Chaingun1:
				case Weapon.WpType.Chaingun2:
				case Weapon.WpType.Chaingun3:
				case Weapon.WpType.Chaingun4: return Type == MercType.HellStriker;

				case Weapon.WpType.SniperRifle1:
				case Weapon.WpType.SniperRifle2:
				case Weapon.WpType.SniperRifle3:
				case Weapon.WpType.SniperRifle4: return Type == MercType.Sniper;

				case Weapon.WpType.DeltaScoutAxe: return Type == MercType.DeltaScout;
			}

			return false;
		}

		public int GetAvailableUpgradeCount()
		{
			int count = 0;

			foreach (KeyValuePair<Perks.PerkType, int> perk in PerkLevels)
			{
				// Level 9 is treated as the cap and skipped, so Costs is never indexed at level
				// 10.
				if (perk.Value == 9)
					continue;

				// A perk counts when its next level's cost fits the current credits; at level 3
				// this checks Costs[key][4].
				if (Singleton<Perks>.Instance.Costs[perk.Key][perk.Value + 1] <= Singleton<Credits>.Instance.Value)
					count++;
			}

			return count;
		}

		/// <summary>
		/// Writes the type as its integer, unlock as 0 or 1, then the four perk levels, matching
		/// Init's indexes 0 to 5.
		/// </summary>
		public string ToString(string separator)
		{
			return (int)Type + separator + System.Convert.ToInt32(IsUnlocked) + separator + PerkLevels[Perks.PerkType.Health] + separator +
				PerkLevels[Perks.PerkType.Damage] + separator + PerkLevels[Perks.PerkType.WeaponBonus] + separator + PerkLevels[Perks.PerkType.SkillCooldown];
		}

		public void Unlock()
		{
			IsUnlocked = true;
		}
	}
}
