/*
 * Holds the state of one raid: the location, the mercenary, the avatar, the weapons with their
 * loaded ammo, frozen weapons, the skill cooldown, and running counters for kills, rooms, money
 * and experience. The constructor rolls the map event before loading weapons, because
 * UpdateWeapons gives only the cyborg weapon under SuperArmor. The level is not stored; it is read
 * live from PlayerProgressManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

namespace AlvoRo
{
	public class RaidData
	{
		/// <summary>
		/// The avatar is created before UpdateWeapons switches its weapon. The cooldown starts
		/// full, so CanUsePerk stays false until DecreaseCoolDown has run SkillCooldown times.
		/// </summary>
		public RaidData(Location location, Mercenarie merc, List<Pair<float, Monster>> monsters, List<Monster> bosses = null)
		{
			CurrentLocation = location;

			Difficulty = 0;

			GenerateEvent();

			CurrentMerc = merc;
			CurrentAvatar = new PlayerAvatar(-1,CurrentMerc,this);

			CurrentAmmo = new SortedDictionary<Weapon.WpType, int>();
			FrozenWeapon = new List<Weapon.WpType>();
			
			Monsters = monsters;
			Bosses = bosses;
			
			CurrentSkillCooldown = MaxSkillCooldown;
			
			MonstersKilled = 0;
			MonstersCount = 0;
			RoomsCount = 0;
			RoomsExplored = 0;
			
			MoneyGathered = 0;
			MoneyMaxCanGather = 0;
			ExpGained = 0;

			UpdateWeapons();
		}
		
		public Location CurrentLocation { get; private set; }

		public List<Pair<float, Monster>> Monsters { get; private set; }
		public List<Monster> Bosses;
		public bool bossRoomEntered;

		public Mercenarie CurrentMerc { get; private set; }
		
		public PlayerAvatar CurrentAvatar { get; private set; }		
		
	    public List<Weapon> CurrentWeapons { get; private set; }
		public SortedDictionary<Weapon.WpType, int> CurrentAmmo { get; private set; }
		
		public List<Weapon.WpType> FrozenWeapon { get; private set; }
		public bool CanUsePerk { get { return CurrentSkillCooldown == 0; } }
		public int CurrentSkillCooldown { get; private set; }
		public int MaxSkillCooldown { get { return CurrentMerc.SkillCooldown; } }		
		
		public int MonstersKilled { get; private set; }		
		public int MonstersCount { get; private set; }
		
		public int RoomsCount { get; private set; }
		public int RoomsExplored { get; private set; }
		
		public int MoneyGathered { get; private set; }		
		public int ExpGained { get; set; }
		
		public int MoneyMaxCanGather { get; set; }

		public MapEvent CurrentMapEvent { get; private set; }
		
		public bool UsedVideoAdsReload { get; private set; }
		
		public bool usedSecondChance { get; private set; }
		
		public int LevelNumber
		{
			get
			{ 
				return Singleton<PlayerProgressManager>.Instance.CurrentRaidId;
			}
		}
		
		public int Difficulty { get; set; }

		public bool isBossPresented { get{ return this.Bosses != null && this.Bosses.Count > 0 ;} }

		/// <summary>
		/// Iterates Bosses directly, which may be null, so check isBossPresented first.
		/// </summary>
		public List<Monster.MnType> bossesTypes{ get{
			var types = new List<Monster.MnType> ();
			foreach(Monster boss in this.Bosses){
				types.Add (boss.Type);
			}
			return types;
		}}
		public MapEvent mapEvent 
		{ 
			get
			{
				return this.CurrentMapEvent;
			}set {
				this.CurrentMapEvent = value;
			}
			
		}

		/// <summary>
		/// Adds the sum of Health × Damage over the room's monsters to Difficulty, scaled by (count
		/// + 1) / 2. For example, monsters at 10×2 and 5×4 give 40 × 1.5 = 60. An empty list adds
		/// 0.
		/// </summary>
		public void CountMonsterDifficultyForRoom(List<Monster.MnType> monsters)
		{
			float difficulty = 0;
			foreach (var monsterType in monsters)
			{
				Monster monster = Singleton<Monsters>.Instance.GetMonsterByType(monsterType);
				float monDifficulty = monster.Health * monster.Damage;
				difficulty += monDifficulty;
			}
			difficulty *= (1.0f + monsters.Count)/2.0f;
			Difficulty += (int)difficulty;
		}
		
		/// <summary>
		/// Rebuilds both collections from scratch. The mercenary's axe always gets 999 ammo but is
		/// not added to CurrentWeapons. Under SuperArmor, only the cyborg weapon is listed, with 0
		/// ammo. Otherwise each inventory weapon loads the smaller of its capacity and the stock of
		/// its ammo type: capacity 12 with 30 in stock loads 12, and with 5 in stock loads 5.
		/// </summary>
		public void UpdateWeapons()
		{			
			var activeWeapon = Singleton<GlobalInventory>.Instance.GetActualWeaponNew(CurrentMerc);
			
			CurrentWeapons = new List<Weapon>();
			CurrentAmmo = new SortedDictionary<Weapon.WpType, int>();

			Weapon.WpType axeType = Singleton<Mercenaries>.Instance.getAxeForMercenarieType(CurrentMerc.Type);
			CurrentAmmo[axeType] = 999;

			if (CurrentMapEvent == MapEvent.SuperArmor)
			{
				var cyborg = Singleton<WeaponsNew>.Instance.GetCyborgWeapon();
				CurrentWeapons.Add(cyborg);
				CurrentAmmo[cyborg.Type] = 0;
				return;
			}

			var weapons = Singleton<GlobalInventory>.Instance.GetWeapons();
			foreach (var type in weapons)
			{
				var weapon = Singleton<WeaponsNew>.Instance.getWeaponCheckingLevel(type.Key);
				int ammoInInventory = Singleton<GlobalInventory>.Instance.GetAmmo(weapon.AmmoType);
				
				CurrentWeapons.Add(weapon);
				CurrentAmmo[weapon.Type] = ammoInInventory >= weapon.AmmoCapacity ? weapon.AmmoCapacity : ammoInInventory;
			}
			
			int weaponIndex = CurrentWeapons.IndexOf(activeWeapon);
			if (weaponIndex == -1 || activeWeapon != null && !activeWeapon.EndlessAmmo && Singleton<GlobalInventory>.Instance.GetAmmo(activeWeapon.AmmoType) <= 0)
			{
				Weapon defaultWeapon = Singleton<GlobalInventory>.Instance.GetActualWeaponNew(CurrentMerc);
				weaponIndex = Mathf.Max(0, CurrentWeapons.IndexOf(defaultWeapon));
			}
			
			CurrentAvatar.ChangeWeapon(activeWeapon);
		}
		
		public void UseVideoAdsForReload()
		{
			UsedVideoAdsReload = true;
		}
		
		public void UseSecondChance()
		{
			usedSecondChance = true;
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
			this.MonstersCount += value;
		}
		
		public void IncreaseRoomsExplored()
		{
			RoomsExplored++;
		}
		
		public void IncreaseRoomCount(int value)
		{
			RoomsCount += value;
		}
		
		public void FreezeWeapon(Weapon.WpType id)
		{
			FrozenWeapon.Add(id);
		}
		
		public void UnfreezeAllWeapons()
		{
			FrozenWeapon.Clear();
		}

		public void UnfreezeWeapon(Weapon.WpType id)
		{
			FrozenWeapon.Remove(id);
		}

		/// <summary>
		/// Compares by weapon type, so freezing applies to a type rather than to a Weapon instance.
		/// </summary>
		public bool IsFreezedCurrentWeapon()
		{
			return FrozenWeapon.Contains(CurrentAvatar.CurrentWeapon.Type);
		}
		
		public void RestoreCooldown()
		{
			CurrentSkillCooldown = MaxSkillCooldown;
		}
		
		public void DecreaseCoolDown()
		{
			// Floors at 0, so extra calls leave the perk usable.
			CurrentSkillCooldown = Mathf.Max(0, CurrentSkillCooldown - 1);
		}

		void GenerateEvent()
		{
			// Draws one event, weighted by the location's EventsOnMap pairs.
			CurrentMapEvent = DropManager<MapEvent>.GenerateDrop(CurrentLocation.EventsOnMap);
		}
	}
}
