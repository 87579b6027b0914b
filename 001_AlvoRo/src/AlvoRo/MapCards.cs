/*
 * Reads the map-card table into static per-level lookups. Each row's id is a level, and every
 * later column becomes a card, typed by matching it against known enum names or prefixes. A
 * bracketed column lists that level's bosses. Levels past lastNod reuse the table: GetMapCard
 * clamps to lastNod, GetCardsCnt reports three cards, and every third level beyond lastNod has
 * cards and a boss taken from an earlier level.
 */
using System.Collections.Generic;
	
namespace AlvoRo
{
	public class MapCardInfo
	{
		public MapCardInfo(MapCardType id, string type)
		{
			Id = id;
			Type = type;
		}
		
		public MapCardType Id { get; private set; }
		public string Type { get; private set ;}
	}

	public class MapCards : Singleton<MapCards>, IConfigParser
	{
		/// <summary>
		/// Static, so every instance shares these lookups. Clear must run before ParseLine, because
		/// both start null.
		/// </summary>
		static Dictionary<int, List<Pair<MapCardType, string>>> CommonMapCards;
		static Dictionary<int, List<Monster>> BossesPerLevel;
		
		public static int lastNod = 382;
		
		public MapCards()
		{
			InitTableKey("mapcards");
		}

		public void Clear()
		{
			CommonMapCards = new Dictionary<int, List<Pair<MapCardType, string>>>();
			BossesPerLevel = new Dictionary<int, List<Monster>>();
		}
		
		public string TableKey { get; set; }
		
		public void InitTableKey(string key)
		{
			TableKey = key;
		}
		
		public static int GetCardsCnt(int level)
		{
			if(level > lastNod)
				return 3;
			return CommonMapCards.ContainsKey(level) ? CommonMapCards[level].Count : 0;
		}
		
		/// <summary>
		/// Past lastNod, only levels a multiple of three beyond it are remapped. rand, from 0 to 9,
		/// gives level lastNod - 3 * rand, so rand 4 gives 370. Returns null when the level has no
		/// boss entry.
		/// </summary>
		public static List<Monster> GetBossesByLevel(int level)
		{
			if (level > lastNod && (level - lastNod) % 3 == 0)
			{
				UnityEngine.Debug.Log ("уровни закончились, но сейчас уровень с черепком. берем случайного босса");
				var rand = UnityEngine.Random.Range (0, 10);
				level = lastNod - (rand * 3);
				UnityEngine.Debug.Log ("получившийся уровень " + level);
			}
			List<Monster> bossList = null;
			BossesPerLevel.TryGetValue(level, out bossList);
			return bossList;
		}
		
		/// <summary>
		/// nom indexes the level's card list, so a value past its end throws. Levels at or above
		/// lastNod read lastNod's cards.
		/// </summary>
		public MapCardInfo GetMapCard(int level,int nom)
		{
			if(level >= lastNod)
				level=lastNod;
			if(CommonMapCards.ContainsKey(level))
			{
				Pair<MapCardType,string> t = CommonMapCards[level][nom];
				return new MapCardInfo(t.X,t.Y);
			}
			else
			{
				return null;
			}
		}

		public bool haveCardsOnLevel(int level) 
		{
			if(level > lastNod)
				return (level - lastNod)%3 == 0;
			return GetMapCard(level,0) !=null;
		}
		
		/// <summary>
		/// The checks run in order: "any", weapon names, monster names, the "Credits " prefix, the
		/// "room_" prefix, item names, then mercenary names. The two prefixed kinds keep only the
		/// text after the prefix, and a column matching none of these adds no card. A bracketed
		/// column is also split on spaces into bosses. A second bracketed column or a repeated
		/// level id makes Dictionary.Add throw.
		/// </summary>
		public void ParseLine(string[] parsed, string currentHeader)
		{			
			int id = System.Convert.ToInt32(parsed[0]);
			var cards = new List<Pair<MapCardType, string>>();
			
			for (int i = 1; i < parsed.Length; i++)
			{
				string type = parsed [i];
				if (type.Equals ("any"))
				{
					cards.Add(new Pair<MapCardType, string>(MapCardType.any, type));
				} else {
					if (System.Enum.IsDefined (typeof(Weapon.WpType), type)) {
						cards.Add(new Pair<MapCardType, string>(MapCardType.weapon, type));
					} else if (System.Enum.IsDefined(typeof(Monster.MnType), type)) {
						cards.Add(new Pair<MapCardType, string>(MapCardType.monster, type));
					
					} else if (type.StartsWith("Credits ")) {
						cards.Add(new Pair<MapCardType, string>(MapCardType.credits, type.Replace("Credits ", string.Empty)));
					} else if (type.StartsWith("room_")) {
						cards.Add (new Pair<MapCardType, string> (MapCardType.location, type.Replace ("room_", string.Empty)));
					} else if (System.Enum.IsDefined(typeof(IngameItem.ItType), type)) {
						cards.Add(new Pair<MapCardType, string>(MapCardType.item, type));
					
					} else if (System.Enum.IsDefined(typeof(Mercenarie.MercType), type)) {
						cards.Add (new Pair<MapCardType, string> (MapCardType.mercenarie, type));
					}
					
					if (type.StartsWith ("[") && type.EndsWith ("]")) {
							var cleanStr = type.Replace ("[", string.Empty).Replace ("]", string.Empty);
							var mons = cleanStr.Split (" ".ToCharArray ());
							if (mons.Length > 0) {
								var bosses = new List<Monster> ();
								foreach (var monsterName in mons) {
									var tp = Singleton<Monsters>.Instance.GetMonsterByString (monsterName);
									bosses.Add (tp);
								}
								BossesPerLevel.Add (id, bosses);
							}
					}
				}
			}
			CommonMapCards.Add(id, cards);
		}
	}
}
