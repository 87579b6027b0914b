/*
 * Keeps the location definitions read from config rows and the set of unlocked location ids, which
 * is stored in PlayerPrefs. Init must run before ParseLine, Unlock or any query, because it
 * creates both lists; calling it again after parsing would drop the parsed locations. Init then
 * loads the saved ids. Each Unlock of a new id writes the whole id set back to storage at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	public class Locations : Singleton<Locations>, IConfigParser
	{
		public Locations()
		{
		}

		public string TableKey
		{
			get;
			set;
		}

		public void Init()
		{
			InitTableKey("locations");
			unlockedLocations = new List<int>();
			locations = new List<Location>();
			Load();
		}

		public void InitTableKey(string key)
		{
			TableKey = key;
		}

		public void Unlock(int locationId)
		{
			// Duplicate ids are ignored, so the stored set never repeats an id and nothing is
			// saved for a repeat call. Ids are not checked against the parsed locations.
			if (!unlockedLocations.Contains(locationId))
			{
				unlockedLocations.Add(locationId);
				Save();
			}
		}

		public void UnlockAll()
		{
			// Each newly unlocked id calls Save, so unlocking five locked locations writes
			// PlayerPrefs five times.
			foreach (Location location in locations)
			{
				if (IsLocationLocked(location.Id))
				{
					Unlock(location.Id);
				}
			}
		}

		public int GetAllCount()
		{
			return locations.Count;
		}

		public int GetAllUnlockedCount()
		{
			// Counts only parsed locations whose id is unlocked: with unlocked ids {1,2,7} and
			// locations 1..5, the result is 2.
			return locations.Count((Location m) => !IsLocationLocked(m.Id));
		}

		public bool IsLocationLocked(int id)
		{
			return !unlockedLocations.Contains(id);
		}

		public IEnumerable<Location> GetAll()
		{
			return locations;
		}

		public int GetRandomUnlockedLocationId()
		{
			// The integer Random.Range excludes its upper bound, so the index is always valid
			// while the list is non-empty. The id returned may have no parsed location, since
			// Unlock accepts any id.
			return unlockedLocations[UnityEngine.Random.Range(0, unlockedLocations.Count)];
		}

		/// <summary>
		/// Columns 0-9 are integers. Columns 10-13 hold space-separated "name weight" pairs, stored
		/// weight first, so "A 0.5 B 0.25" gives (0.5,"A") and (0.25,"B"). An empty column or an
		/// odd token count throws. Weights are parsed with the invariant culture.
		/// </summary>
		public void ParseLine(string[] parsed, string currentHeader)
		{
			int id = Convert.ToInt32(parsed[0]);
			int difuculty = Convert.ToInt32(parsed[1]);
			int playerMaxHealth = Convert.ToInt32(parsed[2]);
			int minMonstersSpawn = Convert.ToInt32(parsed[3]);
			int maxMonstersSpawn = Convert.ToInt32(parsed[4]);
			int minMonstersCount = Convert.ToInt32(parsed[5]);
			int maxMonstersCount = Convert.ToInt32(parsed[6]);
			int bossAppearence = Convert.ToInt32(parsed[7]);
			int allowFullAmmo = Convert.ToInt32(parsed[8]);
			int allowEvents = Convert.ToInt32(parsed[9]);
			List<Pair<float, string>> levelContent = new List<Pair<float, string>>();
			List<Pair<float, IngameItem.ItType>> standartItems = new List<Pair<float, IngameItem.ItType>>();
			List<Pair<float, IngameItem.ItType>> bossItems = new List<Pair<float, IngameItem.ItType>>();
			List<Pair<float, MapEvent>> events = new List<Pair<float, MapEvent>>();
			string[] content = parsed[10].Split(' ');
			for (int i = 0; i < content.Length; i += 2)
			{
				// Columns 11 to 13 also run their names through Enum.Parse, which throws on a name
				// the enum does not define.
				levelContent.Add(new Pair<float, string>(Convert.ToSingle(content[i + 1], CultureInfo.InvariantCulture), content[i]));
			}
			string[] standart = parsed[11].Split(' ');
			for (int j = 0; j < standart.Length; j += 2)
			{
				standartItems.Add(new Pair<float, IngameItem.ItType>(Convert.ToSingle(standart[j + 1], CultureInfo.InvariantCulture), (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType), standart[j])));
			}
			string[] boss = parsed[12].Split(' ');
			for (int k = 0; k < boss.Length; k += 2)
			{
				bossItems.Add(new Pair<float, IngameItem.ItType>(Convert.ToSingle(boss[k + 1], CultureInfo.InvariantCulture), (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType), boss[k])));
			}
			string[] line3 = parsed[13].Split(' ');
			for (int num = 0; num < line3.Length; num += 2)
			{
				events.Add(new Pair<float, MapEvent>(Convert.ToSingle(line3[num + 1], CultureInfo.InvariantCulture), (MapEvent)Enum.Parse(typeof(MapEvent), line3[num])));
			}

			Location location = new Location(id, difuculty, playerMaxHealth, minMonstersSpawn, maxMonstersSpawn, bossAppearence, allowFullAmmo, allowEvents);
			location.InitContent(levelContent);
			location.InitItems(standartItems, bossItems);
			location.InitEvents(events);
			// The monster count range goes through InitMonstersCount rather than the constructor,
			// so it is set only after the location is built.
			location.InitMonstersCount(minMonstersCount, maxMonstersCount);
			locations.Add(location);
		}

		private void Save()
		{
			// Ids are joined with single spaces before encryption, so [1,2,5] is stored as the
			// encrypted form of "1 2 5".
			PlayerPrefs.SetString(SavePath, B64X.Encrypt(string.Join(" ", unlockedLocations.Select((int l) => l.ToString()).ToArray()), EncriptionPassword));
		}

		private void Load()
		{
			string encripted = PlayerPrefs.GetString(SavePath, string.Empty);
			if (string.IsNullOrEmpty(encripted))
			{
				// On first run, when no value is stored, locations 1 and 2 start unlocked. They
				// are not saved until the first Unlock.
				unlockedLocations.Add(DefaultUnlockedLocation);
				unlockedLocations.Add(DefaultUnlockedLocation2);
			}
			else
			{
				string temp = B64X.Decrypt(encripted, EncriptionPassword);
				// This splits on single spaces with no empty-entry removal, so every token must
				// parse as an integer or Convert.ToInt32 throws.
				unlockedLocations.AddRange(temp.Split(' ').Select((string l) => Convert.ToInt32(l)).ToArray());
			}
		}

		private const string SavePath = "Locations.data";

		private const string EncriptionPassword = "LOCATIONS_ENCRYPTION_PASSWORD";

		private const int DefaultUnlockedLocation = 1;

		private const int DefaultUnlockedLocation2 = 2;

		private List<Location> locations;

		private List<int> unlockedLocations;
	}
}
