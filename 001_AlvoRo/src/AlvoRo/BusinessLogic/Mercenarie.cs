using System;
using System.Collections.Generic;
using Perks = AlvoRo.BusinessLogic.Perks;
using Weapon = AlvoRo.BusinessLogic.Weapon;

namespace AlvoRo.BusinessLogic
{
	/// <summary>
	/// A hireable fighter. Health, axe damage, skill cooldown and damage bonus are derived from the
	/// level and the perk levels held here, looked up in the shared Perks tables.
	/// </summary>
	public class Mercenarie
	{
		/// <summary>
		/// This enum value is responsible for type of mercenarie.
		///  Mercenaries pursue different goals and they use different weapons. Each merc can be played on any location at start. User cannot select locked merc.
		/// </summary>
		public enum MercType
		{
			Commandos = 0,
			Trooper = 1,
			HellStriker = 2,
			Deltasquad = 3,
			DeltaScout = 4,
			Scout = 5,
			Medic = 6,
			Sniper = 7,
		}
		
		public const int BasePerkCooldown = 20;
		public const int MinLevel = 1;
		public const int MaxLevel = 4;

		private List<int> mercLevelHealth;
		private List<int> mercLevelAxeDamage;
		
		public Mercenarie(MercType type, int health, List<int> levelHealth, List<int> levelAxeDamage)
		{
			Type = type;
			BaseHealth = health;
			mercLevelHealth = levelHealth;
			mercLevelAxeDamage = levelAxeDamage;
			// Every merc starts at MinLevel with all four perks at level 0, so the getters below
			// index the first entry of each table.
			Level = 1;
			PerkLevels = new Dictionary<Perks.PerkType, int>();
			PerkLevels.Add(Perks.PerkType.Health, 0);
			PerkLevels.Add(Perks.PerkType.Damage, 0);
			PerkLevels.Add(Perks.PerkType.WeaponBonus, 0);
			PerkLevels.Add(Perks.PerkType.SkillCooldown, 0);
		}
		
		/// <summary>
		/// This property has info about every merc perk current level.
		/// </summary>		
		public Dictionary<Perks.PerkType, int> PerkLevels { get; private set; }

		/// <summary>
		/// This property return mercenarie type.
		/// </summary>		
		public MercType Type { get; private set; }
		
		/// <summary>
		/// This property determines whether the mercenaire is blocked or not
		/// User cannot select locked merc.
		/// </summary>		
		public bool IsUnlocked { get; private set; }

		/// <summary>
		/// This property determines mercenaire level.
		/// </summary>			
		public int Level { get; private set; }

		/// <summary>
		/// Base merc health. Each mercenarie has his own health in the begining.
		/// User can raise his health while playing.
		/// </summary>		
		public int BaseHealth { get; private set; }
		
		/// <summary>
		/// Mercenarie heath including Health perk which raises merc health + health bonus from levels
		/// </summary>	
		public int Health 
		{
			// Sum of three parts, for example base 100, Health perk table value 20 and level table
			// value 15 give 165. The Health perk level must be a valid index into Perks.Values,
			// and Level must be 1..MaxLevel so that Level-1 indexes mercLevelHealth.
			get { return BaseHealth + Singleton<Perks>.Instance.Values[Perks.PerkType.Health][PerkLevels[Perks.PerkType.Health]] + mercLevelHealth[Level-1]; }
		}
		
		/// <summary>
		/// Includes merc skill cooldown and skill cooldown perk
		/// </summary>	
		public int SkillCooldown
		{
			// The perk value is subtracted from the fixed base of 20. For example, a table value
			// of 5 gives a cooldown of 15. Nothing here keeps the result from reaching zero or
			// below.
			get { return BasePerkCooldown - Singleton<Perks>.Instance.Values[Perks.PerkType.SkillCooldown][PerkLevels[Perks.PerkType.SkillCooldown]]; }
		}
		
		/// <summary>
		/// Mercenarie common damage bonus which raises damage ALL weapons including axe
		/// </summary>	
		public int BonusDamage
		{
			get { return Singleton<Perks>.Instance.Values[Perks.PerkType.WeaponBonus][PerkLevels[Perks.PerkType.WeaponBonus]]; }
		}
		
		/// <summary>
		/// Mercenarie axe base damage
		/// </summary>	
		public int AxeDamage
		{
			// Level is 1-based, so level 1 reads entry 0. The list needs at least MaxLevel
			// entries.
			get { return mercLevelAxeDamage[Level-1]; }
		}
		
		/// <summary>
		/// Mercenarie axe damage in 1 level
		/// </summary>	
		public int AxeDamageDiff
		{ 
			// The gain from the previous level. At MinLevel it is the whole first entry. For
			// example, entries 10, 14 give 4 at level 2.
			get { return Level == Mercenarie.MinLevel ? mercLevelAxeDamage[Level-1] : mercLevelAxeDamage[Level-1] - mercLevelAxeDamage[Level-2]; }
		}
		
		/// <summary>
		/// Same rule as AxeDamageDiff, applied to the per-level health list.
		/// </summary>
		public int HealthDiff
		{
			get { return Level == Mercenarie.MinLevel ? mercLevelHealth[Level-1] : mercLevelHealth[Level-1] - mercLevelHealth[Level-2]; }
		}
		
		/// <summary>
		/// Reads one saved line in the layout written by ToString(separator). Field 0 is the type
		/// and is not read here, and the unlock flag is stored as 0 or 1. A non-numeric field makes
		/// Convert throw.
		/// </summary>
		public void Init(string[] parsed)
		{
			IsUnlocked = Convert.ToBoolean(Convert.ToInt32(parsed[1]));
			PerkLevels[Perks.PerkType.Health] = Convert.ToInt32(parsed[2]);
			PerkLevels[Perks.PerkType.Damage] = Convert.ToInt32(parsed[3]);
			PerkLevels[Perks.PerkType.WeaponBonus] = Convert.ToInt32(parsed[4]);
			PerkLevels[Perks.PerkType.SkillCooldown] = Convert.ToInt32(parsed[5]);
			// Check for old version
			if (parsed.Length < 7)
			{
				Level = 1;
			}
			else
			{
				Level = Convert.ToInt32(parsed[6]);
			}
		}
		
		/// <summary>
		/// True only when this merc's type matches the weapon family. Axes other than
		/// DeltaScoutAxe, rocket launchers and Bfg are no one's favourite.
		/// </summary>
		public bool IsFavoriteWeapon(Weapon.WpType weaponType)
		{
			switch(weaponType)
			{
			case Weapon.WpType.DeltaScoutAxe :
				return Type == MercType.DeltaScout;
			case Weapon.WpType.Chainsaw4 :
    		case Weapon.WpType.Chainsaw3 :
			case Weapon.WpType.Chainsaw2 :
			case Weapon.WpType.Chainsaw1 :
				return Type == MercType.Medic;
			case Weapon.WpType.Pistol4 :
			case Weapon.WpType.Pistol3 :
			case Weapon.WpType.Pistol2 :
			case Weapon.WpType.Pistol1 :
				return Type == MercType.Scout;
			case Weapon.WpType.Shotgun4 :
			case Weapon.WpType.Shotgun3 :
			case Weapon.WpType.Shotgun2 :
			case Weapon.WpType.Shotgun1 :
				return Type == MercType.Commandos;
			case Weapon.WpType.Rifle4 :
			case Weapon.WpType.Rifle3 :
			case Weapon.WpType.Rifle2 :		
			case Weapon.WpType.Rifle1 :
				return Type == MercType.Trooper;
			case Weapon.WpType.Plasmagun4 :
			case Weapon.WpType.Plasmagun3 :
			case Weapon.WpType.Plasmagun2 :
			case Weapon.WpType.Plasmagun1 :
				return Type == MercType.Deltasquad;
			// CyborgChaingun counts with the regular chaingun family.
			case Weapon.WpType.CyborgChaingun :
			case Weapon.WpType.Chaingun4 :
			case Weapon.WpType.Chaingun3 :
			case Weapon.WpType.Chaingun2 :
			case Weapon.WpType.Chaingun1 :
				return Type == MercType.HellStriker;
			case Weapon.WpType.SniperRifle4 :
			case Weapon.WpType.SniperRifle3 :
			case Weapon.WpType.SniperRifle2 :
			case Weapon.WpType.SniperRifle1 :
				return Type == MercType.Sniper;
			default :
				return false;
			}
		}
		
		/**
			Retrieves amount of available upgrades.
		*/
		public int GetAvailableUpgradeCount()
		{
			// Amount of upgradable Perks
			int ret = 0; 

			foreach (KeyValuePair<Perks.PerkType, int> kvp in PerkLevels)
			{
				// Perk is maxed 
				if (kvp.Value == 9 || kvp.Key == Perks.PerkType.Damage) 
				    continue;
				
				// Player cannot afford this upgrade
				if (Singleton<Perks>.Instance.Costs[kvp.Key][kvp.Value+1] > Singleton<Credits>.Instance.Value)
				    continue;
				
				// At least, one upgrade available
				ret++;
			}

			return ret;
		}
		
		/// <summary>
		/// Converts mercenarie to string view so that it can be saved in file
		/// </summary>		
		public string ToString(string separator)
		{
			// The field order must stay in step with Init: type, unlocked, Health, Damage,
			// WeaponBonus, SkillCooldown, level.
			return ((int)Type) + separator + Convert.ToInt32(IsUnlocked) + separator
			  + PerkLevels[Perks.PerkType.Health] + separator + PerkLevels[Perks.PerkType.Damage] + separator
			  + PerkLevels[Perks.PerkType.WeaponBonus] + separator + PerkLevels[Perks.PerkType.SkillCooldown] + separator + Level;
		}
		
		/// <summary>
		/// Sets IsUnlocked to true. User is free to select this merc 
		/// </summary>
		public void Unlock()
		{
			IsUnlocked = true;
		}
		
		/// <summary>
		/// Merc level up.
		/// </summary>
		public void LevelUp()
		{
			// Check if this can be done
			if (Level < MaxLevel)
			{
				Level++;
			}
		}
	}
}
