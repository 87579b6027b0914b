/*
 * Keeps the in-memory roster of mercenaries keyed by type, with per-type level and experience
 * caches, and persists it to PlayerPrefs as one encrypted string. Init creates the empty
 * dictionaries, ParseAll fills one entry per enum value from config rows read through
 * ConfigLoaderNew, and Load decodes the saved string, rebuilds entries in ParseMercs and unlocks
 * Trooper. Mutating methods (Unlock, LevelUpMerc, UpgradePerk, experience changes) write back
 * through Save. Unlocking raises OnUnlocked and equips an axe and start weapon through
 * GlobalInventory. ParseMercs also totals saved perk levels and their upgrade gold into static
 * fields.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

namespace AlvoRo
{
	public class Mercenaries : Singleton<Mercenaries>
	{
		public Mercenaries ()
		{
		}
	
		/// <summary>
		/// Key passed to B64X for this roster's save string; Save, Load and
		/// IsMercUnlockedInSaveFile must all use the same key.
		/// </summary>
		private const string EncriptionPassword = "MERCENARIES_SAVE_KEY_PLACEHOLDER";

		public const Mercenarie.MercType DefaultMercenarie = Mercenarie.MercType.Trooper;

		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check even
		/// when nothing has subscribed.
		/// </summary>
		public event Action<Mercenarie.MercType>
			OnUnlocked = (a) => {
		};
		public event Action<Mercenarie.MercType> OnLevelUp = (a) => {
		};


		public string TableKey { get; set; }

		//коллекции
		private Dictionary<Mercenarie.MercType, Mercenarie> mercenaries;

		/// <summary>
		/// Level cache per type; GetLevelForMercType falls back to 1 for a type with no entry.
		/// </summary>
		private Dictionary<Mercenarie.MercType, int> levelsPerMercType;
		/// <summary>
		/// Experience cache per type; GetExpCurrentForMercType falls back to 0 for a type with no
		/// entry.
		/// </summary>
		private Dictionary<Mercenarie.MercType, int> expPerMercType;

		/// <summary>
		/// Once set, Init without forced keeps the existing dictionaries, and Load returns at once
		/// while it is still false.
		/// </summary>
		private bool inited = false;

		/// <summary>
		/// Static gold total of all saved perk levels, reset to zero by every ParseMercs; a health
		/// perk at level 2 adds 300 + 1000 = 1300.
		/// </summary>
		public static int fullUpgradeGoldReward;

		/// <summary>
		/// список цен для перков.
		/// индекс 0 - цена за апгрейд перка 0->1
		/// индекс 1 - цена за апгрейд перка 1->2
		/// </summary>
		private int[] perksUpgradeCosts = 
			new int[] {300, 1000, 2000, 4000, 6000, 8000, 10000, 15000,
						30000, 45000, 60000, 75000, 90000, 105000, 120000,
						135000, 165000, 180000, 195000, 210000, 225000, 240000,
						255000, 270000, 285000, 300000, 315000, 330000, 345000, 
						360000};


		//функции инициализации

		public void Init (bool forced = false)
		{
			// With forced true, all three dictionaries are replaced by empty ones, so loaded
			// mercenaries are gone until ParseAll or Load refill them.
			if (inited && !forced)
				return;
			inited = true;
			Debug.Log("Mercenreies init");
			InitTableKey ("mercenaries");

			mercenaries = new Dictionary<Mercenarie.MercType, Mercenarie> ();
			levelsPerMercType = new Dictionary<Mercenarie.MercType, int> ();
			expPerMercType = new Dictionary<Mercenarie.MercType, int> ();
		}

		public void InitTableKey (string key)
		{
			this.TableKey = key;
		}

		//функции получения объектов

		public IEnumerable<Mercenarie> GetAll ()
		{
			// Dictionary.Values is a live view, so callers see later roster changes.
			return mercenaries.Values;
		}
		public int GetAllCount ()
		{
			return mercenaries.Count;
		}

		

		public IEnumerable<Mercenarie> GetAllUnlocked ()
		{
			return mercenaries.Values.Where (m => m.IsUnlocked);
		}

		public IEnumerable<Mercenarie> GetAllLocked ()
		{
			return mercenaries.Values.Where (m => !m.IsUnlocked);
		}

		public Mercenarie GetMerc (Mercenarie.MercType mercType)
		{
			// The indexer throws KeyNotFoundException for a type that ParseAll or ParseMercs never
			// added; the other indexer lookups below share this precondition.
			return mercenaries [mercType];
		}

		public bool IsMercenarieLocked (Mercenarie.MercType mercType)
		{
			return !mercenaries [mercType].IsUnlocked;
		}

		public bool IsExistLockedMercenarie ()
		{
			// True when at least one roster entry is still locked; Unlock and UnlockAll use it to
			// decide when to register the all-opened achievement.
			return mercenaries.Values.FirstOrDefault (m => !m.IsUnlocked) != null;
		}

		//Функции украпления

		public void ResetAllDebug ()
		{
			// Trooper is skipped because it is the default mercenary; the rest are relocked, and a
			// single Save runs after the loop.
			foreach (var merc in mercenaries.Values) {
				if (merc.Type == Mercenarie.MercType.Trooper)
					continue;

				merc.IsUnlocked = false;
				SetLevelForMercType (merc.Type, 1);
				SetExpCurrentForMercType (merc.Type, 0);
			}
			Save ();
		}

		public void IncreaseOneRandomLevelDebug ()
		{
			int merdId = UnityEngine.Random.Range (0, GetAllUnlocked ().Count () - 1);
			Debug.Log ("random Index " + merdId);
			int counter = 0;
			Mercenarie randomMercId = null;
			foreach (Mercenarie merc in mercenaries.Values) {
				if (!merc.IsUnlocked)
					continue;
				counter++;
				// counter is raised before the comparison, so a drawn index of 0 or 1 both pick
				// the first unlocked mercenary.
				if (counter >= merdId) {
					randomMercId = merc;
					break;
				}
			}
			// When the loop reaches no unlocked entry, the method calls itself to draw again.
			if (randomMercId == null) {
				IncreaseOneRandomLevelDebug ();
				return;
			}
			Debug.Log ("increasing for " + randomMercId.Type);
			IncreaseExpCurrentForMercType (randomMercId.Type, 20000);
		}

		//публичные функции изменения

		public void Unlock (Mercenarie.MercType mercType, bool saving = true)
		{
			// Before Init the dictionaries are created empty here, so TryGetValue finds nothing
			// and the call returns without effect.
			if (mercenaries == null && !inited) {
				Init ();
			}
			
			Mercenarie merc = null;
			// TryGetValue leaves merc null for unknown types, so unknown and already-unlocked
			// types return without events, weapons or saving.
			mercenaries.TryGetValue (mercType, out merc);

			if (merc == null) {
				return;
			}
			if (merc.IsUnlocked) {
				return;
			}
			// With saving false, as in Load and ParseMercs, neither the roster nor the equipped
			// weapons are written.
			merc.Unlock ();
			OnUnlocked (mercType);
			EquipStartWeapon (mercType, saving);

			if (saving)
				Save ();

			// The achievement is registered after every successful unlock that leaves no mercenary
			// locked.
			if (!IsExistLockedMercenarie ()) {
				AchievManager.Instance.RegisterAllMercsOpened ();
			}
		}

		public bool CanLevelUpMerc (Mercenarie.MercType mercType)
		{
			var merc = mercenaries [mercType];

			return merc.IsUnlocked && merc.Level < Mercenarie.MaxLevel;
		}

		public void LevelUpMerc (Mercenarie.MercType mercType)
		{
			if (!CanLevelUpMerc (mercType))
				return;

			var merc = mercenaries [mercType];
			merc.LevelUp ();

			OnLevelUp (mercType);

			Save ();
		}

			//debug
		public void UnlockAll ()
		{
			foreach (var merc in mercenaries.Values) {
				if (!merc.IsUnlocked) {
					merc.Unlock ();
					EquipStartWeapon (merc.Type, false);
					OnUnlocked (merc.Type);
				}
			}
			Save ();
			if (!IsExistLockedMercenarie ()) {
				AchievManager.Instance.RegisterAllMercsOpened ();
			}
		}


		public int GetPerkValue (Mercenarie.MercType mercType)
		{
			// Reads from a fresh object rebuilt from config at the cached level, not from the
			// roster entry.
			return getCurrentMercenarieByType (mercType).PerkValue;
		}

		public void UpgradePerk (Mercenarie.MercType mercType, Perks.PerkType perk)
		{
			var himself = mercenaries [mercType];
			// Only the roster entry's perk level rises; cachedPerkLevels and the static totals are
			// recomputed only by ParseMercs.
			himself.PerkLevels [perk]++;
			Save ();
		}

		public bool IsUnlocked (Mercenarie.MercType mercType)
		{
			return mercenaries[mercType].IsUnlocked;
		}

		public void EquipStartWeapon (Mercenarie.MercType mercType, bool saving = true)
		{
			// Every type gets its axe, including DeltaScout, which returns right after it and
			// receives no firearm.
			Weapon.WpType wpAxe = getAxeForMercenarieType (mercType);
			Singleton<GlobalInventory>.Instance.EquipWeapon (mercType, wpAxe, false);

			if (mercType == Mercenarie.MercType.DeltaScout)
				return;

			Weapon.WpType startWeaponType = GetDefaultWeaponTypeByMercType (mercType);

			// The start weapon is added only if it is not already owned. Ammo is granted only to
			// Trooper and only when the inventory holds none of that ammo type. First throws if
			// WeaponsNew lists no weapon of that type.
			if (!Singleton<GlobalInventory>.Instance.haveWeapon (startWeaponType)) {
				Singleton<GlobalInventory>.Instance.AddWeapon (startWeaponType, false);
				var ammo = Singleton<WeaponsNew>.Instance.GetAll ().First (w => w.Type == startWeaponType).AmmoType;
				if (Singleton<GlobalInventory>.Instance.GetAmmo (ammo) == 0) {
					if(mercType == Mercenarie.MercType.Trooper)
						Singleton<GlobalInventory>.Instance.AddAmmo (ammo, GetStartAmmoForMercType (mercType));

					Debug.Log ("<color=orange>добавляем оружие " 
						+ startWeaponType + "</color> и 200 патронов");
				}
			}

			// The start weapon is equipped whether it was just added or already owned; the
			// inventory is written only when saving is true.
			Singleton<GlobalInventory>.Instance.EquipWeapon (mercType, startWeaponType, false);
			if (saving)
				Singleton<GlobalInventory>.Instance.SaveWeapon ();
		}

		private int GetStartAmmoForMercType(Mercenarie.MercType mercType)
		{
			return 200;
		}




		public Weapon.WpType getAxeForMercenarieType (Mercenarie.MercType mercType)
		{

			// The axe enum name is built by appending "Axe" to the mercenary name, so Trooper
			// gives TrooperAxe; Enum.Parse throws ArgumentException when no such value exists.
			return (Weapon.WpType)Enum.Parse (typeof(Weapon.WpType), mercType.ToString () + "Axe");
		}

		public Weapon.WpType GetDefaultWeaponTypeByMerc (Mercenarie merc)
		{
			return GetDefaultWeaponTypeByMercType (merc.Type);
		}

		public Weapon.WpType GetDefaultWeaponTypeByMercType (Mercenarie.MercType type)
		{
			// Every mercenary type maps to Pistol1.
			return Weapon.WpType.Pistol1;
		}

		public void ParseAll ()
		{
			Debug.Log("PARSE ALL MERCENARIES - первоначальная загрузка типов");
			// Creates one entry per enum value at its cached level, 1 when uncached. If config is
			// not loaded, the builder returns null and null is stored.
			foreach (Mercenarie.MercType type in Enum.GetValues(typeof(Mercenarie.MercType))) {
				var merc = GetMercenarieByTypeAndLevel (type, GetLevelForMercType (type));
				mercenaries [type] = merc;
			}
		}

		//*********************************************************
		//	Выдача настроек по наемнику
		//*********************************************************

		/// <summary>
		/// Возвращает текущий левель наемника.
		/// Левель наемника кэшируется
		/// </summary>
		/// <returns>The level for merc type.</returns>
		/// <param name="mType">M type.</param>
		public int GetLevelForMercType (Mercenarie.MercType mType)
		{
			if (levelsPerMercType.ContainsKey (mType))
				return levelsPerMercType [mType];

			return 1;
		}
		public int GetExpCurrentForMercType (Mercenarie.MercType mType)
		{
			if (expPerMercType.ContainsKey (mType))
				return expPerMercType [mType];

			return 0;
		}

		//Установка параметров наемника


		public void SetLevelForMercType (Mercenarie.MercType mType, int level)
		{
			//необходимо защититься от level > max_level
			if(level > Mercenarie.MaxLevel)
				level = Mercenarie.MaxLevel;
 

			// The level is capped at MaxLevel and never set below the roster's current level; for
			// example, current 5 with a request of 3 stays 5.
			if(mercenaries.ContainsKey(mType))
			{
				int currLevel = mercenaries[mType].Level;
				if(currLevel > level)
					level = currLevel;
			}


			levelsPerMercType [mType] = level;

			// The cache is written before this indexer, which throws for a type missing from the
			// roster.
			mercenaries [mType].Level = level;
		}

		public void SetExpCurrentForMercType (Mercenarie.MercType mType, int exp)
		{
			// Sets an absolute value in both the cache and the roster object without saving;
			// IncreaseExpCurrentForMercType adds a delta and then saves.
			expPerMercType [mType] = exp;
			mercenaries [mType].ExpCurrent = exp;
		}

		public void IncreaseExpCurrentForMercType (Mercenarie.MercType mType, int deltaExp)
		{
			this.SetExpCurrentForMercType (mType, this.GetExpCurrentForMercType (mType) + deltaExp);
			Save ();
		}


			//------ config methods

		public Mercenarie GetMercenarieByTypeAndLevel (Mercenarie.MercType mType, int level)
		{
			// Config rows are zero-based per type, so level n reads row n-1 (level 3 reads index
			// 2), and level 0 yields null.
			if (level == 0)
				return null;
			
			var mercs = Singleton<ConfigLoaderNew>.Instance.jsonObjectsByMercType;


			if(mercs == null || mercs.Count == 0)
				return null;
			
			var lineData = mercs [mType] [level - 1];

			int health = Convert.ToInt32 (lineData.GetString ("health"));
			int perkValue = Convert.ToInt32 (lineData.GetString ("perk value"));
			int wpnBonus = Convert.ToInt32 (lineData.GetString ("weapon_bonus"));
			int axeDmgBonus = Convert.ToInt32 (lineData.GetString ("axe_dmg_bonus"));
			int skillCD = Convert.ToInt32 (lineData.GetString ("skill_cooldown"));
			// The config gives this threshold in thousands, so a value of 5 becomes 5000.
			int expToUpgrade = Convert.ToInt32 (lineData.GetString ("K_exp_to_upgrade")) * 1000;
			int upgradeCost = Convert.ToInt32 (lineData.GetString ("upgrade_cost"));
			int respawnSec = Convert.ToInt32 (lineData.GetString ("respawn_time_sec"));

			Mercenarie merc = new Mercenarie (mType, level, perkValue, health,
				wpnBonus, axeDmgBonus, skillCD, expToUpgrade, upgradeCost, respawnSec);

			return merc;
		}

		public Mercenarie getCurrentMercenarieByType (Mercenarie.MercType mType)
		{
			// Requires loaded config, because the object returned above is used directly.
			var merc = GetMercenarieByTypeAndLevel (mType, GetLevelForMercType (mType));
			merc.ExpCurrent = GetExpCurrentForMercType (mType);
			merc.IsUnlocked = mercenaries [mType].IsUnlocked;
			return merc;
		}



		public void Save ()
		{
			// Entries are joined with spaces and each is serialized with "&". ParseMercs reads
			// field 0 as the type, 1 as the unlocked flag, 2, 4 and 5 as perk levels, 6 as the
			// level and 7 as the experience.
			PlayerPrefs.SetString ("Mercenaries.data", 
				B64X.Encrypt (
					string.Join (" ",
						mercenaries.Values.Select (m => m.ToString ("&")).ToArray ()),
					EncriptionPassword));
		}

		public void Load ()
		{
			if (!inited)
				return;
			Debug.Log ("Mercenaries load save file");
			string mercUnlockInfoString = PlayerPrefs.GetString ("Mercenaries.data", string.Empty);
			ParseMercs (B64X.Decrypt (mercUnlockInfoString, EncriptionPassword));
			// Trooper is unlocked without saving whatever the save held, so a first run still has
			// the default mercenary once ParseAll has put it in the roster.
			Unlock (Mercenarie.MercType.Trooper, false);
			if (string.IsNullOrEmpty (mercUnlockInfoString))
				return;

		}

		/// <summary>
		/// Static, so it can be called without the instance or its roster. It reads only the type
		/// and unlocked fields, and counts Trooper as unlocked even when its flag is 0.
		/// </summary>
		public static bool IsMercUnlockedInSaveFile(Mercenarie.MercType mt)
		{
			string mercUnlockInfoString = PlayerPrefs.GetString ("Mercenaries.data", string.Empty);
			if ( mercUnlockInfoString == string.Empty)
				return false;

			mercUnlockInfoString = B64X.Decrypt (mercUnlockInfoString, EncriptionPassword);

			string[] splittedTypes = mercUnlockInfoString.Split (new char[] { ' ' },
				StringSplitOptions.RemoveEmptyEntries);
			if (splittedTypes == null || splittedTypes.Length == 0)
				return false;

			foreach (string unt in splittedTypes) {
				var savedMercLine = unt.Split (new char[] { '&' });

				Debug.Log ("parsing merc : " + unt + " " + savedMercLine [0]);
				var uType = (Mercenarie.MercType)Convert.ToInt32 (savedMercLine [0]);
				bool unlocked = Convert.ToBoolean (Convert.ToInt32 (savedMercLine [1]));

				if (!unlocked && uType == Mercenarie.MercType.Trooper)
					unlocked = true;

				if (mt == uType && unlocked)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Does the same as IncreaseExpCurrentForMercType, and also logs the sum before saving.
		/// </summary>
		public void increaseExpForMercType (Mercenarie.MercType mercType, int deltaExp)
		{
			int currExp = GetExpCurrentForMercType (mercType);
			expPerMercType [mercType] = currExp + deltaExp;
			mercenaries [mercType].ExpCurrent = expPerMercType [mercType];
			Debug.Log ("##############EXP: " + currExp + " + " + deltaExp + " = " + expPerMercType [mercType]);
			Save ();
		}


		//------ parsing functions

		public static int fullPerkLevelsCount = 0;

		/// <summary>
		/// Per-perk sums over all saved mercenaries, rebuilt by each ParseMercs.
		/// </summary>
		public Dictionary<Perks.PerkType, int> cachedPerkLevels{ get; private set; }

		private void ParseMercs (string temp)
		{
			if (!inited)
				Init ();
			
			// Totals are reset before parsing, so repeated loads do not accumulate.
			cachedPerkLevels = new Dictionary<Perks.PerkType, int> ();
			cachedPerkLevels [Perks.PerkType.Health] = 0;
			cachedPerkLevels [Perks.PerkType.WeaponBonus] = 0;
			cachedPerkLevels [Perks.PerkType.SkillCooldown] = 0;
			fullPerkLevelsCount = fullUpgradeGoldReward = 0;

			Debug.Log ("Parsing merks");
			string[] splittedTypes = temp.Split (new char[] { ' ' },
				                         StringSplitOptions.RemoveEmptyEntries);
			// An empty save leaves the roster unchanged after the totals reset.
			if (splittedTypes == null || splittedTypes.Length == 0)
				return;

			Debug.Log("(parsed merks length) = " + splittedTypes.Length);

			foreach (string unt in splittedTypes) {

				var savedMercLine = unt.Split (new char[] { '&' });

				var uType = (Mercenarie.MercType)Convert.ToInt32 (savedMercLine [0]);
				bool unlocked = Convert.ToBoolean (Convert.ToInt32 (savedMercLine [1]));

				if (!unlocked && uType == Mercenarie.MercType.Trooper)
					unlocked = true;

				int level = 1;
				// Entries with fewer than 7 fields load at level 1; a failed TryParse sets 0,
				// which is also raised to 1.
				if (savedMercLine.Length < 7) {
					level = 1;
				} else {
					int.TryParse(savedMercLine[6].ToString(),
							out level);

					if(level == 0)
						level = 1;
				}


				int exp = 0;
				if (savedMercLine.Length >= 8) {
					int.TryParse (savedMercLine [7], out exp);
				}

				// A saved level can only raise the cached level, never lower it.
				if (GetLevelForMercType (uType) < level) {
					SetLevelForMercType (uType, level);
				}
				// Experience, unlike level, is replaced unconditionally by the saved value.
				expPerMercType[uType] = exp;



				// Field 3 is not read; a missing or non-numeric perk field counts as 0 through
				// safeGetInt.
				int sHealthLevel = safeGetInt (savedMercLine, 2);
				int sWBLevel = safeGetInt (savedMercLine, 4);
				int sSkillCDLevel = safeGetInt (savedMercLine, 5);


				cachedPerkLevels [Perks.PerkType.Health] += sHealthLevel;
				cachedPerkLevels [Perks.PerkType.WeaponBonus] += sWBLevel;
				cachedPerkLevels [Perks.PerkType.SkillCooldown] += sSkillCDLevel;

				// Saved perks 2, 1 and 0 add 3 to the count and 1300 + 300 + 0 = 1600 gold.
				fullPerkLevelsCount += sHealthLevel + sWBLevel + sSkillCDLevel;

				//подсчитываем прок за все перки всех наемников
				fullUpgradeGoldReward += calculateUpgradeCostForLevel (sHealthLevel);
				fullUpgradeGoldReward += calculateUpgradeCostForLevel (sWBLevel);
				fullUpgradeGoldReward += calculateUpgradeCostForLevel (sSkillCDLevel);


				// Rebuilt from config at the resulting level; when this returns null, the existing
				// roster entry is kept.
				Mercenarie saved = GetMercenarieByTypeAndLevel (uType, GetLevelForMercType (uType));


				if (saved != null) {

					saved.PerkLevels [Perks.PerkType.Health] = sHealthLevel;
					saved.PerkLevels [Perks.PerkType.WeaponBonus] = sWBLevel;
					saved.PerkLevels [Perks.PerkType.SkillCooldown] = sSkillCDLevel;
					saved.ExpCurrent = exp;
					saved.IsUnlocked = unlocked;
					if (unlocked) {
						Debug.Log ("открыт " + uType + " level "
							+ level + " exp" + exp);
						// Unlock acts on the entry still in the roster before saved replaces it,
						// so OnUnlocked and the start weapon apply only when that earlier entry
						// was locked.
						Unlock (uType, false);
					}


					//полученное сохранение записывается в текущую структуру, если его уровень выше,
					//!! старый прогресс не затирается

					mercenaries [uType] = saved;
				}
			}

			Debug.Log("<color=white>fullPerkLevelsCount </color>" + fullPerkLevelsCount);
		}


		//подсчитайвается цена выйгрыша за апгрейды. нужно для моментальной прокачки при первом запуске в 
		//обновлении с деревом умений
		private int calculateUpgradeCostForLevel(int level)
		{
			int cost = 0;
			// Sums the first level prices; level 3 gives 300 + 1000 + 2000 = 3300.
			for(int i = 0; i <level; i++)
			{
				try
				{
					// Past the 30 listed prices, the index throws, the error is logged, and
					// nothing is added for that step.
					int cc = perksUpgradeCosts[i];
					cost += cc;	
				}
				catch(Exception e)
				{
					Debug.LogError(e.Message);
				}
			}
			return cost;
		}

		private int safeGetInt (string[] parsed, int index)
		{
			try {
				// A missing index or non-numeric text logs the exception and yields 0.
				return Convert.ToInt32 (parsed [index]);
			} catch (Exception e) {
				Debug.LogError (e.Message);
				return 0;
			}
		}


	}
}
