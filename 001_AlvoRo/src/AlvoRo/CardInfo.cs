/*
 * Holds the gold-box card table and draws random cards from it. Cards is a singleton config
 * parser. Each ParseLine call receives one table row and files the card into AllCards and into the
 * Common or Rare list, chosen by the range column. Clear must run before parsing, because the
 * lists start null. GetRandomCard and GetRandomMercenarie filter AllCards against the current raid
 * and against unlock state held by the Locations, Monsters and Mercenaries singletons. They then
 * hand the surviving cards, weighted by DropChance, to DropManager.
 */
using System;

namespace AlvoRo
{
	/// <summary>
	/// One row of the card table. How Id is read depends on Type: mercenary and monster ids are
	/// parsed as enum names, location ids as integers. MinLevel is compared against the current
	/// raid id.
	/// </summary>
	public class CardInfo
	{
		public CardInfo(string id, int dropChance, string type, int minLevel = 1)
		{
			Id = id;
			DropChance = dropChance;
			Type = type;
			MinLevel = minLevel;
		}
		
		public string Id { get; private set; }
		public int DropChance { get; private set; }
		public string Type { get; private set; }
		public int MinLevel { get; private set; }
	}
	
	public class Cards : Singleton<Cards>, IConfigParser
	{
		public Cards()
		{
			InitTableKey("goldboxcards");
		}		

		public void Clear()
		{			
			CommonCards = new System.Collections.Generic.List<CardInfo>();
			RareCards = new System.Collections.Generic.List<CardInfo>();
			AllCards = new System.Collections.Generic.List<CardInfo>();
		}
		
		public string TableKey { get; set; }
			
		public System.Collections.Generic.List<CardInfo> CommonCards { get; private set; }
		public System.Collections.Generic.List<CardInfo> RareCards { get; private set; }
		public System.Collections.Generic.List<CardInfo> AllCards { get; private set; }		
		
		public void InitTableKey(string key)
		{
			TableKey = key;
		}
		
		/// <summary>
		/// Matches by enum name, so a rare card with Id "Pistol1" makes WpType.Pistol1 rare. Only
		/// RareCards is searched.
		/// </summary>
		public bool IsRareWeapon(Weapon.WpType weapon)
		{
			string name = weapon.ToString();
			foreach (var item in RareCards)
			{
				if (item.Id == name)
					return true;
			}
			return false;
		}
				
		/// <summary>
		/// Counts only monster cards in the Rare and Common lists. A card with any other range sits
		/// in AllCards but is not counted here.
		/// </summary>
		public int GetMonstersCount()
		{
			int count = 0;
			foreach (var item in RareCards)
			{
				if (item.Type == "monster")
					count += 1;
			}
			foreach (var item in CommonCards)
			{
				if (item.Type == "monster")
					count += 1;
			}
			return count;
		}

		/// <summary>
		/// A card is kept only if its MinLevel does not exceed the current raid id (unless
		/// ignoreMinLevel is set) and, by type, its mercenary is valid or its location or monster
		/// is still locked. Other types pass unchecked. Enum.Parse and Convert.ToInt32 throw if an
		/// Id does not fit its type.
		/// </summary>
		public CardInfo GetRandomCard(bool isRare, bool ignoreMinLevel = false)
		{
			var cards = AllCards;
			System.Collections.Generic.List<Pair<float, CardInfo>> validWeapons = new System.Collections.Generic.List<Pair<float, CardInfo>>();
			foreach (CardInfo cardInfo in cards)
			{
				if (!ignoreMinLevel && cardInfo.MinLevel > Singleton<PlayerProgressManager>.Instance.CurrentRaidId)
					continue;
				if ((cardInfo.Type == "mercenarie") && !IsValidMercCard((Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), cardInfo.Id)))
					continue;
				if ((cardInfo.Type == "location") && !Singleton<Locations>.Instance.IsLocationLocked(Convert.ToInt32(cardInfo.Id)))
					continue;
				if ((cardInfo.Type == "monster") && !Singleton<Monsters>.Instance.IsMonsterLocked((Monster.MnType)Enum.Parse(typeof(Monster.MnType), cardInfo.Id)))
					continue;
				validWeapons.Add(new Pair<float, CardInfo>(cardInfo.DropChance, cardInfo));
			}
			return DropManager<CardInfo>.GenerateDrop(validWeapons);
		}

        /// <summary>
        /// Draws by weight among the valid mercenary cards; returns null if none is valid.
        /// </summary>
        public CardInfo GetRandomMercenarie(bool isRare)
        { 
            var mercCards = new System.Collections.Generic.List<Pair<float, CardInfo>>();
            foreach (CardInfo cardInfo in AllCards)
            {
                if (cardInfo.MinLevel > Singleton<PlayerProgressManager>.Instance.CurrentRaidId)
                    continue;
                if ((cardInfo.Type == "mercenarie") && IsValidMercCard((Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), cardInfo.Id)))
                    mercCards.Add(new Pair<float, CardInfo>(cardInfo.DropChance, cardInfo));
            }
            if (mercCards.Count == 0)
                return null;
            return DropManager<CardInfo>.GenerateDrop(mercCards);
        }

        /// <summary>
        /// Returns the first valid mercenary card whose Id parses to mType. Otherwise it looks up
        /// Trooper once; the Trooper check stops further recursion.
        /// </summary>
        public CardInfo GetMercenarieCardInfoByType(Mercenarie.MercType mType)
        {
            foreach (CardInfo cardInfo in AllCards)
            {
                if ((cardInfo.Type == "mercenarie") && IsValidMercCard((Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), cardInfo.Id)) 
					&& (Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), cardInfo.Id) == mType)
                    return cardInfo;
            }
            // Falls back to the Trooper card; returns null if Trooper is not a valid card
            // either.
            if (mType == Mercenarie.MercType.Trooper)
                return null;
            return GetMercenarieCardInfoByType(Mercenarie.MercType.Trooper);
        }
				
		/// <summary>
		/// Expects at least five columns: id, weight, range, type and min level. Convert.ToInt32
		/// throws on a non-numeric weight or level. A range other than "Rare" or "Common" still
		/// adds the card to AllCards, so it can drop but is skipped by IsRareWeapon and
		/// GetMonstersCount.
		/// </summary>
		public void ParseLine(string[] parsed, string currentHeader)
		{
			string id = parsed[0];
			int dropChance = Convert.ToInt32(parsed[1]);
			string cardRange = parsed[2];
			string type = parsed[3];
			int minLevel = Convert.ToInt32(parsed[4]);
			
			var card = new CardInfo(id, dropChance, type, minLevel);
			
			if (cardRange == "Rare")
			{
				RareCards.Add(card);
			}
			if (cardRange == "Common")
			{
				CommonCards.Add(card);
			}
			AllCards.Add(card);
		}
		
		/// <summary>
		/// A mercenary card stays in the draws while that mercenary is locked or can still level
		/// up. Otherwise every draw filters it out.
		/// </summary>
		bool IsValidMercCard(Mercenarie.MercType mercType)
		{
			return Singleton<Mercenaries>.Instance.IsMercenarieLocked(mercType) || Singleton<Mercenaries>.Instance.CanLevelUpMerc(mercType);
		}		
	}
}
