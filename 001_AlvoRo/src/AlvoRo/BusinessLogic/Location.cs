/*
 * Holds one location's generation settings: a room-count range, chances for gold boxes, ammo and
 * heal terminals and unknown monsters, and weighted lists for content, items and events. The
 * scalar chances come in through the constructor. The weighted lists and the monsters-per-room
 * range are set later by the Init methods, so they stay null or zero until those calls run. Each
 * list pairs a float weight with what it selects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	public class Location
	{
		public Location(int id, int starsCount, int minRooms, int maxRooms, int goldboxChance, int ammoTerminalChance, int healTerminalChance, int unknownMonsterChance)
		{
			Id = id;
			StarsCount = starsCount;
			MinRooms = minRooms;
			MaxRooms = maxRooms;
			GoldboxChance = goldboxChance;
			AmmoTerminalChance = ammoTerminalChance;
            HealTerminalChance = healTerminalChance;
			UnknownMonsterChance = unknownMonsterChance;
		}
		
		public int Id { get; private set; }
		public int StarsCount { get; private set; }
		public int MinRooms { get; private set; }
		public int MaxRooms { get; private set; }
		/// <summary>
		/// The constructor does not set these two; both stay 0 until InitMonstersCount.
		/// </summary>
		public int MinMonstersInRoom { get; private set; }
		public int MaxMonstersInRoom { get; private set; }
		public int GoldboxChance { get; private set; }
		public int AmmoTerminalChance { get; private set; }
		public int HealTerminalChance { get; private set; }
		public int UnknownMonsterChance { get; private set; }
		public List<Pair<float, string>> Content { get; private set; }
		public List<Pair<float, IngameItem.ItType>> ItemsOnMap { get; private set; }
		public List<Pair<float, IngameItem.ItType>> ItemsOnMonsters { get; private set; }
		public List<Pair<float, MapEvent>> EventsOnMap { get; private set; }

		public void InitContent(List<Pair<float, string>> content)
		{
			this.Content = content;
		}

		/// <summary>
		/// Keeps the caller's list objects rather than copies, so later edits to those lists show
		/// up here.
		/// </summary>
		public void InitItems(List<Pair<float, IngameItem.ItType>> items, List<Pair<float, IngameItem.ItType>> monsterItems)
		{
			ItemsOnMap = items;
			ItemsOnMonsters = monsterItems;
		}

		public void InitEvents(List<Pair<float, MapEvent>> events)
		{
			EventsOnMap = events;
		}

		public void InitMonstersCount(int min, int max)
		{
			MinMonstersInRoom = min;
			MaxMonstersInRoom = max;
		}
	}
}
