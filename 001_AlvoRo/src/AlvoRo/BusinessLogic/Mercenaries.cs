/*
 * Manages mercenary records read from config rows, plus each type's perk points, start ammo and
 * start weapon, held in dictionaries keyed by type. ParseLine must fill the table before Load,
 * because Load restores saved progress onto existing records by type. Unlocking grants starting
 * gear through GlobalInventory, raises OnUnlocked, saves, and reports to AchievManager once no
 * mercenary is left locked. Each unlock, level-up or perk change rewrites the whole save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	public class Mercenaries : Singleton<Mercenaries>, IConfigParser
	{
		/// <summary>
		/// Both events start with an empty delegate, so they can be raised with no subscribers and
		/// no null check.
		/// </summary>
		public event Action<Mercenarie.MercType> OnUnlocked = delegate {};

		public event Action<Mercenarie.MercType> OnLevelUp = delegate {};

		public Mercenaries()
		{
			InitTableKey("mercenaries");
			mercenaries = new List<Mercenarie>();
			mercPerkValues = new Dictionary<Mercenarie.MercType, int>();
			mercStartAmmo = new Dictionary<Mercenarie.MercType, int>();
			mercStartWeapon = new Dictionary<Mercenarie.MercType, Weapon.WpType>();
		}

		public string TableKey
		{
			get;
			set;
		}

		public void InitTableKey(string key)
		{
			TableKey = key;
		}

		public IEnumerable<Mercenarie> GetAll()
		{
			return mercenaries;
		}

		public int GetAllCount()
		{
			return mercenaries.Count;
		}

		public int GetAllUnlocked()
		{
			return mercenaries.Count((Mercenarie m) => m.IsUnlocked);
		}

		public IEnumerable<Mercenarie> GetAllLocked()
		{
			return mercenaries.Where((Mercenarie m) => !m.IsUnlocked);
		}

		public Mercenarie GetMerc(Mercenarie.MercType mercType)
		{
			// First throws InvalidOperationException when the type was never parsed, and most
			// lookups in this class rely on it the same way.
			return mercenaries.First((Mercenarie m) => m.Type == mercType);
		}

		public bool IsMercenarieLocked(Mercenarie.MercType mercType)
		{
			return !mercenaries.First((Mercenarie m) => m.Type == mercType).IsUnlocked;
		}

		public bool IsExistLockedMercenarie()
		{
			return mercenaries.FirstOrDefault((Mercenarie m) => !m.IsUnlocked) != null;
		}

		public void Unlock(Mercenarie.MercType mercType)
		{
			// Already-unlocked mercs are not checked here: a repeat call grants the start weapon
			// and ammo again and raises OnUnlocked again. Callers such as UnlockAll check
			// IsUnlocked first.
			Mercenarie mercenarie = mercenaries.First((Mercenarie m) => m.Type == mercType);
			mercenarie.Unlock();
			EquipStartWeapon(mercType);
			OnUnlocked(mercType);
			Save();
			if (!IsExistLockedMercenarie())
			{
				AchievManager.Instance.RegisterAllMercsOpened();
			}
		}

		public bool CanLevelUpMerc(Mercenarie.MercType mercType)
		{
			Mercenarie mercenarie = mercenaries.First((Mercenarie m) => m.Type == mercType);
			// With MaxMercLevel 4, a merc at level 3 can still level up and one at level 4 cannot.
			return mercenarie.IsUnlocked && mercenarie.Level < MaxMercLevel;
		}

		public void LevelUpMerc(Mercenarie.MercType mercType)
		{
			// Locked or maxed mercs make this return without raising OnLevelUp or saving.
			if (!CanLevelUpMerc(mercType))
			{
				return;
			}
			Mercenarie mercenarie = mercenaries.First((Mercenarie m) => m.Type == mercType);
			mercenarie.LevelUp();
			OnLevelUp(mercType);
			Save();
		}

		public void UnlockAll()
		{
			foreach (Mercenarie mercenarie in mercenaries)
			{
				if (!mercenarie.IsUnlocked)
				{
					mercenarie.Unlock();
					EquipStartWeapon(mercenarie.Type);
					OnUnlocked(mercenarie.Type);
				}
			}
			// Unlike Unlock, this saves once after the loop rather than once per merc.
			Save();
			if (!IsExistLockedMercenarie())
			{
				AchievManager.Instance.RegisterAllMercsOpened();
			}
		}

		public int GetPerkValue(Mercenarie.MercType mercType)
		{
			// The dictionary indexer throws KeyNotFoundException for a type that ParseLine never
			// added.
			return mercPerkValues[mercType];
		}

		public void UpgradePerk(Mercenarie.MercType mercType, Perks.PerkType perk)
		{
			Mercenarie mercenarie = mercenaries.First((Mercenarie m) => m.Type == mercType);
			// No cap or unlocked check is made here; the perk level simply goes up by one and is
			// saved.
			mercenarie.PerkLevels[perk]++;
			Save();
		}

		public bool IsUnlocked(Mercenarie.MercType mercType)
		{
			return mercenaries.First((Mercenarie m) => m.Type == mercType).IsUnlocked;
		}

		private void EquipStartWeapon(Mercenarie.MercType mercType)
		{
			// DeltaScout gets only its axe, with no table start weapon or ammo.
			if (mercType == Mercenarie.MercType.DeltaScout)
			{
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.DeltaScoutAxe);
				return;
			}
			GlobalInventory.Instance.AddWeapon(mercType, mercStartWeapon[mercType]);
			// The ammo amount comes from the table, and its type is that of the start weapon,
			// looked up in Weapons. First throws if that weapon type is missing there.
			GlobalInventory.Instance.AddAmmo(Weapons.Instance.GetAll().First((Weapon w) => w.Type == mercStartWeapon[mercType]).AmmoType, mercStartAmmo[mercType]);
			switch (mercType)
			{
			case Mercenarie.MercType.Commandos:
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.CommandosAxe);
				break;
			case Mercenarie.MercType.Deltasquad:
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.DeltasquadAxe);
				break;
			case Mercenarie.MercType.HellStriker:
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.HellStrikerAxe);
				break;
			case Mercenarie.MercType.Medic:
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.MedicAxe);
				break;
			case Mercenarie.MercType.Scout:
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.ScoutAxe);
				break;
			case Mercenarie.MercType.Sniper:
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.SniperAxe);
				break;
			case Mercenarie.MercType.Trooper:
				GlobalInventory.Instance.AddWeapon(mercType, Weapon.WpType.TrooperAxe);
				break;
			}
		}

		public void ParseLine(string[] parsed, string currentHeader)
		{
			// Columns: type name, entrance cost, perk points, start weapon or "none", start ammo,
			// space-separated unlock levels, space-separated crate costs.
			Mercenarie.MercType mercType = (Mercenarie.MercType)(int)Enum.Parse(typeof(Mercenarie.MercType), parsed[0]);
			int entranceCost = Convert.ToInt32(parsed[1]);
			int perkPoints = Convert.ToInt32(parsed[2]);
			// "none" maps to Rifle1.
			Weapon.WpType startWeapon = ((!(parsed[3] != "none")) ? Weapon.WpType.Rifle1 : ((Weapon.WpType)(int)Enum.Parse(typeof(Weapon.WpType), parsed[3])));
			int startAmmo = Convert.ToInt32(parsed[4]);
			List<int> unlockLevels = new List<int>();
			string[] levels = parsed[5].Split(' ');
			// No empty-entry removal is done, so an empty column or doubled space gives an empty
			// token and Convert.ToInt32 throws.
			foreach (string l in levels)
			{
				unlockLevels.Add(Convert.ToInt32(l));
			}
			List<int> cratesCost = new List<int>();
			string[] costs = parsed[6].Split(' ');
			foreach (string c in costs)
			{
				cratesCost.Add(Convert.ToInt32(c));
			}
			// The list entry is added before the dictionary entries, so a duplicate type row adds
			// a second list entry and then Dictionary.Add throws ArgumentException.
			mercenaries.Add(new Mercenarie(mercType, entranceCost, unlockLevels, cratesCost));
			mercPerkValues.Add(mercType, perkPoints);
			mercStartAmmo.Add(mercType, startAmmo);
			mercStartWeapon.Add(mercType, startWeapon);
		}

		private void Save()
		{
			// Each record is serialized with "&" between fields, and records are joined by spaces.
			// ParseMercs reads the first field back as the numeric type.
			PlayerPrefs.SetString(SavePath, B64X.Encrypt(string.Join(" ", mercenaries.Select((Mercenarie m) => m.ToString("&")).ToArray()), EncriptionPassword));
		}

		public void Load()
		{
			string encripted = PlayerPrefs.GetString(SavePath, string.Empty);
			if (!string.IsNullOrEmpty(encripted))
			{
				ParseMercs(B64X.Decrypt(encripted, EncriptionPassword));
			}
			else
			{
				// First run unlocks the Trooper, which also grants its gear and saves, so the next
				// Load takes the other branch.
				Unlock(Mercenarie.MercType.Trooper);
			}
		}

		private void ParseMercs(string temp)
		{
			// Empty entries are dropped, so extra spaces between records are tolerated.
			string[] mercs = temp.Split(new char[1]
			{
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			foreach (string merc in mercs)
			{
				string[] parsedMerc = merc.Split('&');
				Mercenarie.MercType mercType = (Mercenarie.MercType)Convert.ToInt32(parsedMerc[0]);
				// A saved type missing from the parsed table makes First throw. Mercs absent from
				// the save keep their parsed state.
				Mercenarie mercenarie = mercenaries.First((Mercenarie m) => m.Type == mercType);
				mercenarie.Init(parsedMerc);
			}
		}

		private const string SavePath = "Mercenaries.data";

		private const string EncriptionPassword = "MERCENARIES_ENCRYPTION_PASSWORD";

		private const int MaxMercLevel = 4;

		private const Mercenarie.MercType DefaultMercenarie = Mercenarie.MercType.Trooper;

		private List<Mercenarie> mercenaries;

		private Dictionary<Mercenarie.MercType, int> mercPerkValues;

		private Dictionary<Mercenarie.MercType, int> mercStartAmmo;

		private Dictionary<Mercenarie.MercType, Weapon.WpType> mercStartWeapon;
	}
}
