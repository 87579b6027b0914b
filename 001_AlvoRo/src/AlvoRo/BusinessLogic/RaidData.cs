using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	/// <summary>
	/// State of one mission: the chosen merc and its avatar, the weapons and loaded ammo, the skill
	/// cooldown, the frozen weapons, and the kill, room and money counters.
	/// </summary>
	public class RaidData
	{
		public RaidData(Location location, Mercenarie merc, List<Pair<float, Monster>> monsters)
		{
			CurrentLocation = location;
			// The event must be drawn before UpdateWeapons runs, because SuperArmor replaces the
			// whole loadout.
			GenerateEvent();
			CurrentMerc = merc;
			// The avatar must exist before UpdateWeapons, which calls ChangeWeapon on it.
			CurrentAvatar = new PlayerAvatar(-1, CurrentMerc, this);
			CurrentAmmo = new List<int>();
			FrozenWeapon = new List<int>();

			Monsters = monsters;
			
			// The skill starts on full cooldown, so it is not usable on the first turn.
			CurrentSkillCooldown = MaxSkillCooldown;
			
			
			MonstersKilled = 0;
			MonstersCount = 0;
			
			RoomsCount = 0;
			RoomsExplored = 0;
			
			MoneyGathered = 0;
			
			UpdateWeapons();
		}
		
		/// <summary>
		/// Location of this raid
		/// </summary>
		public Location CurrentLocation { get; private set; }
		
		public List<Pair<float, Monster>> Monsters { get; private set; }
		
		/// <summary>
		/// Current player type on this location
		/// </summary>
		public Mercenarie CurrentMerc { get; private set; }
		
		public PlayerAvatar CurrentAvatar { get; private set; }
		/// <summary>
		/// List of availiable guns  which the player can take on this location
		/// </summary>
		public List<Weapon> CurrentWeapons { get; private set; }
		
		/// <summary>
		/// List of the count of each ammo type, which the player took on this location
		/// </summary>
		public List<int> CurrentAmmo { get; private set; }
		
		/// <summary>
		/// Frozen weapon IDs. It can be automatically activated by mercenarie skill
		/// </summary>
		public List<int> FrozenWeapon { get; private set; }
		
		/// <summary>
		/// return "true" if the player can use his skill
		/// </summary>
		public bool CanUsePerk
		{
			get { return CurrentSkillCooldown == 0;  }
		}
		
		/// <summary>
		/// Current skill cooldown. User can make a move if its cooldown equals zero
		/// </summary>
		public int CurrentSkillCooldown { get; private set; }
		/// <summary>
		/// Max skill cooldown. CurrentCooldown must be in 0..MaxCooldown interval. Is is selected on merc selection page
		/// </summary>
		public int MaxSkillCooldown
		{
			get { return CurrentMerc.SkillCooldown; }
		}
		
		/// <summary>
		/// Amount of killed monsters which were spawned on this location at this session
		/// </summary>
		public int MonstersKilled { get; private set; }
		/// <summary>
		/// Amount of monsters spawned on this location at this session
		/// </summary>
		public int MonstersCount { get; private set; }

		/// <summary>
		/// Amount of rooms spawned on this location at this session
		/// </summary>
		public int RoomsCount { get; private set; }
		/// <summary>
		/// Amount of rooms explored (visited) on this location at this session
		/// </summary>
		public int RoomsExplored { get; private set; }

		/// <summary>
		/// Amount of money gatherd on this location at this session
		/// </summary>
		public int MoneyGathered { get; private set; }
		
		/// <summary>
		/// Random event generated in the begining of each raid.
		/// </summary>	
		public MapEvent CurrentMapEvent { get; private set; }

		
		public bool UsedVideoAdsReload { get; private set; }
		public bool UsedVideoAdsSecondChance { get; private set; }

		public void UpdateWeapons()
		{
			// Rebuilds both lists from scratch. CurrentAmmo[i] always pairs with
			// CurrentWeapons[i].
			CurrentWeapons = new List<Weapon>();
			CurrentAmmo = new List<int>();	

			// Works only for cyborg merc.
			if (CurrentMapEvent == MapEvent.SuperArmor)
			{
				// The cyborg weapon alone is given, with an ammo count of 0.
				CurrentAmmo.Add(0);
				CurrentWeapons.Add(Singleton<Weapons>.Instance.GetCyborgWeapon());
				return;
			}
			
			List<Weapon.WpType> weaponTypes = Singleton<GlobalInventory>.Instance.GetAllWeapons(CurrentMerc.Type);
		
			// id of the first not empty weapon
			int firstNotEmptyWeaponId = -1;
			int firstEndlessWeaponId = -1;
			
			foreach (Weapon.WpType weaponType in weaponTypes)
			{
				// First throws if the catalogue has no weapon of a type the inventory lists.
				Weapon currentWeapon = Singleton<Weapons>.Instance.GetAll().First(w => w.Type == weaponType);
                int currentAmmo = Singleton<GlobalInventory>.Instance.GetAmmo(currentWeapon.AmmoType);
				CurrentWeapons.Add(currentWeapon);
				// An endless weapon (capacity -1) records its own index, so when there are several
				// the last one wins. The first finite weapon with ammo is preferred.
				if (currentWeapon.EndlessAmmo)
				{
					firstEndlessWeaponId = CurrentWeapons.IndexOf(currentWeapon);
				}
				else if(firstNotEmptyWeaponId == -1 && currentAmmo > 0)
				{
					firstNotEmptyWeaponId = CurrentWeapons.IndexOf(currentWeapon);
				}
				// Loaded ammo is the stock capped at capacity. For example, 30 in stock with
				// capacity 12 loads 12. For endless weapons the stock is stored as is.
				CurrentAmmo.Add(currentAmmo >= currentWeapon.AmmoCapacity ? currentWeapon.AmmoCapacity : currentAmmo);
			}
			
			// Starts with the first finite weapon that has ammo, otherwise the endless one. If
			// neither exists, -1 is passed.
			CurrentAvatar.ChangeWeapon(firstNotEmptyWeaponId != -1 ? 
                                firstNotEmptyWeaponId : firstEndlessWeaponId);
			
		}

		
		/// <summary>
		/// Use this method when player chose "reload weapon" ads call
		/// </summary>
		public void UseVideoAdsForReload()
		{
			UsedVideoAdsReload = true;
		}
		
		public void UseVideoAdsSecondChance()
		{
			UsedVideoAdsSecondChance = true;
		}

		public void IncreaseMonsterKills()
		{
			MonstersKilled++;
		}

		public void DecreaseMonsterKills()
		{
			MonstersKilled--;
		}
		
		public void IncreaseMoneyGathered(int value)
		{
			MoneyGathered += value;
		}
		
		public void IncreaseMonsterCount(int value)
		{
			MonstersCount += value;
		}
		
		public void IncreaseRoomsExplored()
		{
			RoomsExplored++;
		}
		
		public void IncreaseRoomCount(int value)
		{
			RoomsCount += value;
		}
		
		/// <summary>
		/// Function of skill.
		/// add weapon's id in FrozenWeapon list
		/// </summary>		
		public void FreezeWeapon(int id)
		{
			FrozenWeapon.Add(id);
		}
		
		public void UnfreezeAllWeapons()
		{
			FrozenWeapon.Clear();
		}
		
		public void UnfreezeWeapon(int id)
		{
			FrozenWeapon.Remove(id);
		}
		
		public bool IsFreezedCurrentWeapon()
		{
			// Frozen entries are positions in CurrentWeapons, not weapon types.
			return FrozenWeapon.Contains(CurrentWeapons.IndexOf(CurrentAvatar.CurrentWeapon));
		}
		
		public void RestoreCooldown()
		{
			CurrentSkillCooldown = MaxSkillCooldown;
		}

		public void DecreaseCoolDown()
		{
			// Counts down one step and stays at 0, which is when CanUsePerk becomes true.
			CurrentSkillCooldown = Mathf.Max(0, CurrentSkillCooldown - 1);
		}

		/// <summary>
		/// Generates new random event based on raid's location.
		/// </summary>	
		private void GenerateEvent()
		{
			CurrentMapEvent = DropManager<MapEvent>.GenerateDrop(CurrentLocation.EventsOnMap);
		}

	}
}
