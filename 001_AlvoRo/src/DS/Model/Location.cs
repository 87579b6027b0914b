/*
 * Holds one location's parameters as a Droppable with a rarity and weight.
 */
using System.Collections.Generic;

namespace DS.Model {
    public class Location : Droppable{
        public Location(Droppable.Rarity rarity, float weight, int id, int starsCount, int minRooms, int maxRooms, int goldboxChance) : base(rarity, weight){
            this.Id = id;
            this.StarsCount = starsCount;
            this.MinRooms = minRooms;
            this.MaxRooms = maxRooms;
            this.GoldboxChance = goldboxChance;
        }

        public int Id { get; private set; }
        public int StarsCount { get; private set; }
        public int MinRooms { get; private set; }
        public int MaxRooms { get; private set; }
        /// <summary>
        /// The constructor sets id, stars, room range and goldbox chance. MinMonstersInRoom,
        /// MaxMonstersInRoom, MonsterRate, Content and ItemsOnMap stay zero or null until the
        /// matching Init method runs.
        /// </summary>
        public int MinMonstersInRoom { get; private set; }
        public int MaxMonstersInRoom { get; private set; }
        public int GoldboxChance { get; private set; }
        public int[] MonsterRate { get; private set; }
        public List<Pair<float, string>> Content { get; private set; }
        public List<Pair<float, IngameItem.ItType>> ItemsOnMap { get; private set; }

        /// <summary>
        /// The Init methods store the passed reference as-is, so later changes to that list or
        /// array show through the location.
        /// </summary>
        public void InitContent(List<Pair<float, string>> content) {
            this.Content = content;
        }

        public void InitItems(List<Pair<float, IngameItem.ItType>> items) {
            this.ItemsOnMap = items;
        }

        public void InitMonsterRate(int[] monsterRate) {
            this.MonsterRate = monsterRate;
        }

        public void InitMonstersCount(int min, int max) {
            this.MinMonstersInRoom = min;
            this.MaxMonstersInRoom = max;
        }
    }
}
