/*
 * Builds the seven game locations with their content, item and monster tables. It then restores
 * which location ids are unlocked from an encrypted PlayerPrefs string. Init must run before Load
 * because Load appends into the unlockedLocations list that Init creates. Unlock adds an id and
 * rewrites the whole saved string. The query methods compare the full location list against the
 * unlocked ids.
 */
using System.Collections.Generic;
using System.Linq;
using DS.Utils;
using UnityEngine;

namespace DS.Model {
    public class Locations : Singleton<Locations> {
        /// <summary>
        /// Used by Load when nothing is saved, so a fresh game starts with location 1 unlocked.
        /// </summary>
        private const int DefaultUnlockedLocation = 1;
        /// <summary>
        /// Passed to both AES.Encrypt in Save and AES.Decrypt in Load. Load can read back only what
        /// Save wrote with this same value.
        /// </summary>
        private const string EncriptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        private List<Location> locations;
        /// <summary>
        /// Unlocked location ids in the order they were added. These ids are not checked against
        /// the locations list.
        /// </summary>
        private List<int> unlockedLocations;

        public Locations() {
            // Order matters: Init creates unlockedLocations, and Load then fills it.
            this.Init();

            this.Load();
        }

        /// <summary>
        /// A duplicate id is ignored and triggers no save. A new id is appended, and the full list
        /// is re-saved immediately.
        /// </summary>
        public void Unlock(int locationId) {
            if (!this.unlockedLocations.Contains(locationId)) {
                this.unlockedLocations.Add(locationId);
                this.Save();
            }
        }

        /// <summary>
        /// True when at least one location id is missing from unlockedLocations.
        /// </summary>
        public bool IsExistLockedLocation() {
            return (this.locations.FirstOrDefault(l => !this.unlockedLocations.Contains(l.Id)) != null);
        }

        public IEnumerable<Location> GetAll() {
            return this.locations;
        }

        /// <summary>
        /// The integer Random.Range excludes its upper bound, so with unlocked ids [1, 3], Range(0,
        /// 2) picks index 0 or 1.
        /// </summary>
        public int GetRandomUnlockedLocationId() {
            return this.unlockedLocations[Random.Range(0, this.unlockedLocations.Count)];
        }

        /// <summary>
        /// FirstOrDefault returns null when no location has this id.
        /// </summary>
        public Location GetLocationById(int id) {
            return this.locations.FirstOrDefault(l => l.Id == id);
        }

        /// <summary>
        /// The Where query is deferred, so it is evaluated when enumerated and reflects unlocks
        /// made after this call.
        /// </summary>
        public IEnumerable<Location> GetAllLocked() {
            return this.locations.Where(l => !this.unlockedLocations.Contains(l.Id));
        }

        private void Init()  {
            this.unlockedLocations = new List<int>();

            // Constructor arguments are rarity, weight, id, stars, min rooms, max rooms and
            // goldbox chance. Locations 3 and 4 share 3 stars, 20 to 26 rooms and 8, and locations
            // 6 and 7 share 5 stars, 32 to 40 rooms and 15.
            this.locations = new List<Location>() {
                new Location(Droppable.Rarity.Rare, 1, 1, 1, 12, 16, 5),
                new Location(Droppable.Rarity.Rare, 1, 2, 2, 14, 20, 6),
                new Location(Droppable.Rarity.Rare, 1, 3, 3, 20, 26, 8),
                new Location(Droppable.Rarity.Rare, 1, 4, 3, 20, 26, 8),
                new Location(Droppable.Rarity.Rare, 1, 5, 4, 26, 32, 12),
                new Location(Droppable.Rarity.Rare, 1, 6, 5, 32, 40, 15),
                new Location(Droppable.Rarity.Rare, 1, 7, 5, 32, 40, 15),
            };

            // Each InitLocationN looks up its location with First, which throws if the id is
            // absent. The ids passed here must therefore match those in the list above.
            this.InitLocation1(1);
            this.InitLocation2(2);
            this.InitLocation3(3);
            this.InitLocation4(4);
            this.InitLocation5(5);
            this.InitLocation6(6);
            this.InitLocation7(7);
        }

        private void InitLocation1(int id) {
            Location loc = this.locations.First(l => l.Id == id);
            // Weighted content categories keyed by string. Here the weights sum to 125, not 100.
            loc.InitContent(new List<Pair<float, string>>() {
                new Pair<float, string>(70, "monsters"),
                new Pair<float, string>(25, "items"),
                new Pair<float, string>(25, "corpses"),
                new Pair<float, string>(5, "boxes"),
            });
            // Item weights for this location. Location 1 lists no RocketSingle or CreditsLargePack
            // entry.
            loc.InitItems(new List<Pair<float, IngameItem.ItType>>() {
                new Pair<float, IngameItem.ItType>(0.6f, IngameItem.ItType.Stimulator),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.Medpack),
                new Pair<float, IngameItem.ItType>(0.7f, IngameItem.ItType.CreditsSmallPack),
                new Pair<float, IngameItem.ItType>(0.5f, IngameItem.ItType.BulletCage),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.ShellBox),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.FuelBalloon),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.CreditsMediumPack),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.SuperBulletPack),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.PlasmaBattery),
            });
            // Three monster rate values, and the per-room monster count range of 1 to 3 set on the
            // next line.
            loc.InitMonsterRate(new int[] { 40, 30, 20 });
            loc.InitMonstersCount(1, 3);
        }

        private void InitLocation2(int id) {
            Location loc = this.locations.First(l => l.Id == id);
            loc.InitContent(new List<Pair<float, string>>() {
                new Pair<float, string>(85, "monsters"),
                new Pair<float, string>(5, "items"),
                new Pair<float, string>(35, "corpses"),
                new Pair<float, string>(5, "boxes"),
            });
            // Compared with location 1, this list adds RocketSingle and CreditsLargePack, giving
            // eleven entries.
            loc.InitItems(new List<Pair<float, IngameItem.ItType>>() {
                new Pair<float, IngameItem.ItType>(0.5f, IngameItem.ItType.Stimulator),
                new Pair<float, IngameItem.ItType>(0.15f, IngameItem.ItType.Medpack),
                new Pair<float, IngameItem.ItType>(0.7f, IngameItem.ItType.CreditsSmallPack),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.BulletCage),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.ShellBox),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.FuelBalloon),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.CreditsMediumPack),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.RocketSingle),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.SuperBulletPack),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.CreditsLargePack),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.PlasmaBattery),
            });
            // Uses the same monster rates as location 1, but the minimum monsters per room rises
            // from 1 to 2.
            loc.InitMonsterRate(new int[] { 40, 30, 20 });
            loc.InitMonstersCount(2, 3);
        }

        private void InitLocation3(int id) {
            Location loc = this.locations.First(l => l.Id == id);
            loc.InitContent(new List<Pair<float, string>>() {
                new Pair<float, string>(85, "monsters"),
                new Pair<float, string>(25, "items"),
                new Pair<float, string>(5, "corpses"),
                new Pair<float, string>(15, "boxes"),
            });
            loc.InitItems(new List<Pair<float, IngameItem.ItType>>() {
                new Pair<float, IngameItem.ItType>(0.5f, IngameItem.ItType.Stimulator),
                new Pair<float, IngameItem.ItType>(0.15f, IngameItem.ItType.Medpack),
                new Pair<float, IngameItem.ItType>(0.7f, IngameItem.ItType.CreditsSmallPack),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.BulletCage),
                new Pair<float, IngameItem.ItType>(0.4f, IngameItem.ItType.ShellBox),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.FuelBalloon),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.CreditsMediumPack),
                new Pair<float, IngameItem.ItType>(0.15f, IngameItem.ItType.RocketSingle),
                new Pair<float, IngameItem.ItType>(0.15f, IngameItem.ItType.SuperBulletPack),
                new Pair<float, IngameItem.ItType>(0.15f, IngameItem.ItType.CreditsLargePack),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.PlasmaBattery),
            });
            loc.InitMonsterRate(new int[] { 40, 30, 20 });
            loc.InitMonstersCount(2, 4);
        }

        private void InitLocation4(int id) {
            Location loc = this.locations.First(l => l.Id == id);
            loc.InitContent(new List<Pair<float, string>>() {
                new Pair<float, string>(85, "monsters"),
                new Pair<float, string>(5, "items"),
                new Pair<float, string>(35, "corpses"),
                new Pair<float, string>(5, "boxes"),
            });
            loc.InitItems(new List<Pair<float, IngameItem.ItType>>() {
                new Pair<float, IngameItem.ItType>(0.4f, IngameItem.ItType.Stimulator),
                new Pair<float, IngameItem.ItType>(0.25f, IngameItem.ItType.Medpack),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.CreditsSmallPack),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.BulletCage),
                new Pair<float, IngameItem.ItType>(0.4f, IngameItem.ItType.ShellBox),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.FuelBalloon),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.CreditsMediumPack),
                new Pair<float, IngameItem.ItType>(0.25f, IngameItem.ItType.RocketSingle),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.SuperBulletPack),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.CreditsLargePack),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.PlasmaBattery),
            });
            loc.InitMonsterRate(new int[] { 30, 30, 20 });
            loc.InitMonstersCount(2, 4);
        }

        private void InitLocation5(int id) {
            Location loc = this.locations.First(l => l.Id == id);
            loc.InitContent(new List<Pair<float, string>>() {
                new Pair<float, string>(95, "monsters"),
                new Pair<float, string>(20, "items"),
                new Pair<float, string>(20, "corpses"),
                new Pair<float, string>(15, "boxes"),
            });
            // Location 5 drops CreditsSmallPack, and its CreditsLargePack weight of 0.4 exceeds
            // CreditsMediumPack's 0.3.
            loc.InitItems(new List<Pair<float, IngameItem.ItType>>() {
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.Stimulator),
                new Pair<float, IngameItem.ItType>(0.4f, IngameItem.ItType.Medpack),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.BulletCage),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.ShellBox),
                new Pair<float, IngameItem.ItType>(0.32f, IngameItem.ItType.FuelBalloon),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.CreditsMediumPack),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.RocketSingle),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.SuperBulletPack),
                new Pair<float, IngameItem.ItType>(0.4f, IngameItem.ItType.CreditsLargePack),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.PlasmaBattery),
            });
            // Equal rates of 30 for all three entries, with 2 to 5 monsters per room.
            loc.InitMonsterRate(new int[] { 30, 30, 30 });
            loc.InitMonstersCount(2, 5);
        }

        private void InitLocation6(int id) {
            Location loc = this.locations.First(l => l.Id == id);
            loc.InitContent(new List<Pair<float, string>>() {
                new Pair<float, string>(85, "monsters"),
                new Pair<float, string>(5, "items"),
                new Pair<float, string>(5, "corpses"),
                new Pair<float, string>(25, "boxes"),
            });
            // Stimulator, BulletCage and CreditsSmallPack are absent here, and Medpack has the
            // highest weight at 0.6.
            loc.InitItems(new List<Pair<float, IngameItem.ItType>>() {
                new Pair<float, IngameItem.ItType>(0.6f, IngameItem.ItType.Medpack),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.ShellBox),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.FuelBalloon),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.CreditsMediumPack),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.RocketSingle),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.SuperBulletPack),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.CreditsLargePack),
                new Pair<float, IngameItem.ItType>(0.3f, IngameItem.ItType.PlasmaBattery),
            });
            // The rates reverse location 1's 40, 30, 20 order to 20, 30, 40.
            loc.InitMonsterRate(new int[] { 20, 30, 40 });
            loc.InitMonstersCount(3, 5);
        }

        private void InitLocation7(int id) {
            Location loc = this.locations.First(l => l.Id == id);
            loc.InitContent(new List<Pair<float, string>>() {
                new Pair<float, string>(85, "monsters"),
                new Pair<float, string>(15, "items"),
                new Pair<float, string>(5, "corpses"),
                new Pair<float, string>(15, "boxes"),
            });
            // Same eight item types as location 6, with SuperBulletPack and PlasmaBattery raised
            // to 0.5.
            loc.InitItems(new List<Pair<float, IngameItem.ItType>>() {
                new Pair<float, IngameItem.ItType>(0.5f, IngameItem.ItType.Medpack),
                new Pair<float, IngameItem.ItType>(0.15f, IngameItem.ItType.ShellBox),
                new Pair<float, IngameItem.ItType>(0.15f, IngameItem.ItType.FuelBalloon),
                new Pair<float, IngameItem.ItType>(0.05f, IngameItem.ItType.CreditsMediumPack),
                new Pair<float, IngameItem.ItType>(0.1f, IngameItem.ItType.RocketSingle),
                new Pair<float, IngameItem.ItType>(0.5f, IngameItem.ItType.SuperBulletPack),
                new Pair<float, IngameItem.ItType>(0.2f, IngameItem.ItType.CreditsLargePack),
                new Pair<float, IngameItem.ItType>(0.5f, IngameItem.ItType.PlasmaBattery),
            });
            loc.InitMonsterRate(new int[] { 20, 30, 40 });
            loc.InitMonstersCount(3, 5);
        }

        /// <summary>
        /// Joins the ids with single spaces, so [1, 3] becomes "1 3". It then encrypts that text
        /// and stores it under the key "Locations.data", replacing any earlier value.
        /// </summary>
        private void Save() {
            PlayerPrefs.SetString("Locations.data", AES.Encrypt(string.Join(" ", 
                this.unlockedLocations.Select(l => l.ToString()).ToArray()), EncriptionPassword));
        }

        /// <summary>
        /// A missing or empty key unlocks only the default location. That default is not written
        /// back until a later Unlock calls Save.
        /// </summary>
        private void Load() {
            string parts = PlayerPrefs.GetString("Locations.data", string.Empty);
            if (string.IsNullOrEmpty(parts)) {
                this.unlockedLocations.Add(DefaultUnlockedLocation);
                return;
            }

            // Decrypts, splits on single spaces and converts each token, so "1 3" yields [1, 3].
            // Convert.ToInt32 throws on any token that is not a number.
            parts = AES.Decrypt(parts, EncriptionPassword);
            this.unlockedLocations.AddRange(parts.Split(' ').Select(l => System.Convert.ToInt32(l)).ToArray());
        }
    }
}
