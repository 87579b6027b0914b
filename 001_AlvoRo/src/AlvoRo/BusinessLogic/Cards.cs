using System;
using System.Collections.Generic;

namespace AlvoRo.BusinessLogic
{
	/// <summary>
	/// One gold box card entry. Id is parsed according to Type when drawn.
	/// </summary>
	public class CardInfo
	{
		public CardInfo(string id, int dropChance, string type)
		{
			Id = id;
			DropChance = dropChance;
			Type = type;
		}

		/// <summary>
		/// Return's monster type, merc type or location index. This value is the same as in DataTables
		/// </summary>
		public string Id { get; private set; }

		public int DropChance { get; private set; }
		
		/// <summary>
		/// Return's card type. Card types can be "monster", "mercenarie", "location" or "weapon"
		/// </summary>
		public string Type { get; private set; }
	}
	
	public class Cards : Singleton<Cards>, IConfigParser
	{
		public Cards()
		{
			InitTableKey("goldboxcards");
			CommonCards = new List<CardInfo>();
			RareCards = new List<CardInfo>();
		}
		
		public string TableKey { get; set; }
		
		/// <summary>
		/// List of common cards which contains CardInfo class object
		/// </summary>
		public List<CardInfo> CommonCards { get; private set; }
		
		/// <summary>
		/// List of rare cards which contains CardInfo class object
		/// </summary>
		public List<CardInfo> RareCards { get; private set; }

		public void InitTableKey(string key)
		{
			TableKey = key;
		}
		
		public bool IsRareWeapon(Weapon.WpType weapon)
		{
			string key = weapon.ToString();
			foreach (CardInfo rareCard in RareCards)
			{
				if (rareCard.Id == key)
				{
					return true;
				}
			}
			
			return false;
		}
		
        /// <summary>
        /// Return count of all monster cards in a cards database  
        /// </summary>
		public int GetMonstersCount()
		{
			int counter = 0;
			
			foreach (CardInfo rareCard in RareCards)
			{
				if (rareCard.Type == "monster")
				{
					counter++;
				}
			}
			
			foreach (CardInfo commonCard in CommonCards)
			{
				if (commonCard.Type == "monster")
				{
					counter++;
				}
			}

			return counter;
		}
		
		
		/// <summary>
		/// if "isRare" parametr equals false return random card from common cards, in other case from rare  
		/// </summary>
		public CardInfo GetRandomCard(bool isRare)
		{
			List<Pair<float, CardInfo>> pairs = new List<Pair<float, CardInfo>>();
			
			List<CardInfo> table = isRare ? RareCards : CommonCards;
			foreach (CardInfo card in table)
			{
				// A mercenarie card is offered only when that merc is locked or can level up now.
				if (card.Type == "mercenarie" && !IsValidMercCard((Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), card.Id)))
				{
					continue;
				}
				
				// A location card is offered only while that location is locked, and a monster
				// card only while that monster is locked. The Id must parse as a location index or
				// a monster type name respectively.
				if (card.Type == "location" && !Singleton<Locations>.Instance.IsLocationLocked(Convert.ToInt32(card.Id)))
				{
					continue;
				}
				
				if (card.Type == "monster" && !Singleton<Monsters>.Instance.IsMonsterLocked((Monster.MnType)Enum.Parse(typeof(Monster.MnType), card.Id)))
				{
					continue;
				}
				
				pairs.Add(new Pair<float, CardInfo>(card.DropChance, card));
			}

			// The weighted draw is over only the cards that passed the filters, using DropChance
			// as the weight. If every card is filtered out, the list is empty.
			return DropManager<CardInfo>.GenerateDrop(pairs);
		}
		
		public void ParseLine(string[] parsed, string currentHeader)
		{
			string strId = parsed[0];
			int dropChance = Convert.ToInt32(parsed[1]);
			string strRarity = parsed[2];
			string cardType = parsed[3];

			// Rarity must be exactly "Rare" or "Common", and lines with any other value are
			// dropped.
			if (strRarity == "Rare")
			{
				RareCards.Add(new CardInfo(strId, dropChance, cardType));
			}

			if (strRarity == "Common")
			{
				CommonCards.Add(new CardInfo(strId, dropChance, cardType));
			}
		}
		
		/// <summary>
		///  Valid cards are locked mercenaries and unlocked mercs which can be upgraded. We shouldn't give locked mercenarie card for locked merc and for unlocked merc if it can't be upgraded now.
		/// </summary>
		private bool IsValidMercCard(Mercenarie.MercType mercType)
		{
			return Singleton<Mercenaries>.Instance.IsMercenarieLocked(mercType) || Singleton<Mercenaries>.Instance.CanLevelUpMerc(mercType);
		}
	}
}
