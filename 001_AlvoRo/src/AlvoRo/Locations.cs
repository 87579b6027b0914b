/*
 * Tracks which locations exist and which ones the player has unlocked. Init sets the table key and
 * creates both lists. ParseLine then builds one Location per config row, and Load fills the
 * unlocked ids from PlayerPrefs, stored B64X-encrypted as a space-separated list. Unlock saves on
 * every change, so the stored list follows unlockedLocations. The random pickers read only
 * unlocked ids. The weighted picker also needs a parsed Location for each unlocked id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public class Locations : Singleton<Locations>, IConfigParser
    {
        private const string EncriptionPassword = "<LOCATIONS_ENCRYPTION_KEY>";
        /// <summary>
        /// Ids granted on a first run with no saved data. The weighted picker also returns the
        /// first one as its fallback.
        /// </summary>
        private const int DefaultUnlockedLocation = 1;
		private const int DefaultUnlockedLocation2 = 2;
        private List<Location> locations;
        private List<int> unlockedLocations;

	    public string TableKey { get; set; }
	
	    public void Clear()
	    {
		    unlockedLocations = new List<int>();
		    locations = new List<Location>();
	    }
	
	    public void Init()
        {
			InitTableKey("locations");
			Clear();
        }
		
		public void InitTableKey(string key)
		{
			TableKey = key;
		}

        /// <summary>
        /// Ignores ids that are already unlocked, so this path adds no duplicates and Save runs
        /// only on a change.
        /// </summary>
        public void Unlock(int locationId)
        {
            if (unlockedLocations.Contains(locationId) == false)
            {
                unlockedLocations.Add(locationId);
                Save();
            }
        }

        public void UnlockAll()
        {
            foreach (var location in locations)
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
            return locations.Count(m => !IsLocationLocked(m.Id));
        }

        public bool IsLocationLocked(int id)
        {
            return unlockedLocations.Contains(id) == false;
        }

        public IEnumerable<Location> GetAll()
        {
            return locations;
        }

        /// <summary>
        /// Uniform pick. Integer Random.Range excludes its upper bound, and an empty list makes the
        /// index throw.
        /// </summary>
        public int GetRandomUnlockedLocationId()
        {
            return unlockedLocations[UnityEngine.Random.Range(0, unlockedLocations.Count)];
        }
		
		/// <summary>
		/// Builds running star totals over the unlocked ids, draws r in [0, total), and returns the
		/// first id whose running total is at least r. For example, stars 3, 5 and 2 give totals 3,
		/// 8 and 10; r = 6 returns the second id and r = 3 the first. First throws if an unlocked
		/// id has no parsed Location. The default is returned only when no ids are unlocked.
		/// </summary>
		public int GetRandomUnlockedLocationIdConsideringWeight()
		{
			int totalStarsOnLocaitons = 0;
			var starsArrayForLocations = new List<int> ();
			foreach (var locId in unlockedLocations)
			{
				Location loc = locations.First(l => l.Id == locId);
				totalStarsOnLocaitons+= loc.StarsCount;
				starsArrayForLocations.Add(totalStarsOnLocaitons);
			}
			
			var r = UnityEngine.Random.Range(0, totalStarsOnLocaitons);

			for(var i = 0 ; i < starsArrayForLocations.Count;i++)
			{
				if (starsArrayForLocations[i] >= r )
				{
					return unlockedLocations[i]; 
				}
			}
			return DefaultUnlockedLocation;
		}
		
        /// <summary>
        /// Expects at least fourteen columns. Columns 10 to 13 hold space-separated name/weight
        /// pairs, for example "A 2 B 1.5", which become (2, A) and (1.5, B). A trailing unpaired
        /// token is skipped by the Length - 1 bound. Enum.Parse and Convert throw on a bad name or
        /// number.
        /// </summary>
        public void ParseLine(string[] parsed, string currentHeader)
        {
            int id = System.Convert.ToInt32(parsed[0]);
            int dropChance = System.Convert.ToInt32(parsed[1]);
            int starCount = System.Convert.ToInt32(parsed[2]);
            int isSpecialMonsters = System.Convert.ToInt32(parsed[3]);
            int monstersInLocationCount = System.Convert.ToInt32(parsed[4]);
            int monstersInLocationCountDeviationMin = System.Convert.ToInt32(parsed[5]);
            int monstersInLocationCountDeviationMax = System.Convert.ToInt32(parsed[6]);
			int boxChance = System.Convert.ToInt32(parsed[7]);
			int boxEnd = System.Convert.ToInt32(parsed[8]);
			int creditsStart = System.Convert.ToInt32(parsed[9]);
            //parsed[10] - LocationContent
            var content = new List<Pair<float, string>>();
            //parsed[11] - Items
            var itemsOnMap = new List<Pair<float, IngameItem.ItType>>();
            var itemsInBag = new List<Pair<float, IngameItem.ItType>>();
            //parsed[13] - EventsOnMap
            var eventsOnMap = new List<Pair<float, MapEvent>>();

            string[] contentParsed = parsed[10].Split(new []{' '});
            for (int i = 0; i < contentParsed.Length - 1; i += 2)
            {
                content.Add(new Pair<float, string>(System.Convert.ToSingle(contentParsed[i + 1]), contentParsed[i]));
            }

            string[] itemsOnMapParsed = parsed[11].Split(new[] { ' ' });
            for (int i = 0; i < itemsOnMapParsed.Length - 1; i += 2)
            {
                itemsOnMap.Add(new Pair<float, IngameItem.ItType>(System.Convert.ToSingle(itemsOnMapParsed[i + 1]), (IngameItem.ItType) System.Enum.Parse(typeof (IngameItem.ItType), itemsOnMapParsed[i])));
            }

            string[] itemsInBagParsed = parsed[12].Split(new[] { ' ' });
            for (int i = 0; i < itemsInBagParsed.Length - 1; i += 2)
            {
                itemsInBag.Add(new Pair<float, IngameItem.ItType>(System.Convert.ToSingle(itemsInBagParsed[i + 1]), (IngameItem.ItType)System.Enum.Parse(typeof(IngameItem.ItType), itemsInBagParsed[i])));
            }

            string[] eventsOnMapParsed = parsed[13].Split(new[] { ' ' });
            for (int i = 0; i < eventsOnMapParsed.Length - 1; i += 2)
            {
                eventsOnMap.Add(new Pair<float, MapEvent>(System.Convert.ToSingle(eventsOnMapParsed[i + 1]), (MapEvent)System.Enum.Parse(typeof(MapEvent), eventsOnMapParsed[i])));
            }

            // The Location is fully initialised before it is added, so a row that throws earlier
            // leaves no partial entry in locations.
            var location = new Location(id, dropChance, starCount, isSpecialMonsters, monstersInLocationCount, boxChance, boxEnd, creditsStart);
            location.InitContent(content);
            location.InitItems(itemsOnMap, itemsInBag);
            location.InitEvents(eventsOnMap);
            location.InitMonstersCount(monstersInLocationCountDeviationMin, monstersInLocationCountDeviationMax);
            locations.Add(location);
        }
	

		/// <summary>
		/// Writes every unlocked id joined by spaces, so [1, 2, 5] becomes "1 2 5", then encrypts
		/// the text.
		/// </summary>
		private void Save()
        {
            string data = string.Join(" ", unlockedLocations.Select(l => l.ToString()).ToArray());
            PlayerPrefs.SetString("Locations.data", B64X.Encrypt(data, EncriptionPassword));
        }

        /// <summary>
        /// Appends without clearing and needs Init or Clear first, since unlockedLocations starts
        /// null. With no saved data, ids 1 and 2 are granted but not written until the next Unlock.
        /// </summary>
        public void Load()
        {
            string data = PlayerPrefs.GetString("Locations.data", string.Empty);
			string tmp  = data;
            if (string.IsNullOrEmpty(data))
            {
                unlockedLocations.Add(DefaultUnlockedLocation);
				unlockedLocations.Add(DefaultUnlockedLocation2);
                return;
            }

			data = B64X.Decrypt (tmp, EncriptionPassword);
            unlockedLocations.AddRange(data.Split(new[] { ' ' }).Select(s => System.Convert.ToInt32(s)));
        }
    }
}
