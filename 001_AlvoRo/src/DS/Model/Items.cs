/*
 * Holds a fixed database of item definitions that the constructor fills through Init. It hands out
 * the whole list, or picks a random ammo item by filtering with IngameItem.GetItemKind.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using IngameItemKind = DS.Model.IngameItem.ItKind;

namespace DS.Model {
    /// <summary>
    /// Items DB described here.
    /// </summary>
    public class Items : Singleton<Items> {
        /// <summary>
        /// List of items in DB.
        /// </summary>
        private List<IngameItem> items;

        /// <summary>
        /// Create items DB and initialize by items.
        /// </summary>
        public Items() {
            this.Init();
        }

        /// <summary>
        /// Get item DB.
        /// </summary>
        public IEnumerable<IngameItem> GetAll() {
            // Returns the internal list itself, not a copy.
            return this.items;
        }

        /// <summary>
        /// Get random ammo instance from DB.
        /// </summary>
        public IngameItem GetRandomAmmo() {
            // Collects the entries whose kind is Ammo; Init adds six of them. Unity's integer
            // Random.Range excludes its upper bound, so with six entries Range(0, 6) yields an
            // index from 0 to 5. This relies on Init having added at least one ammo item.
            List<IngameItem> ammo = new List<IngameItem>();
            foreach (IngameItem item in this.items) {
                if (IngameItem.GetItemKind(item.Type) == IngameItemKind.Ammo) {
                    ammo.Add(item);
                }
            }

            return ammo[Random.Range(0, ammo.Count)];
        }

        /// <summary>
        /// Initialize items database.
        /// </summary>
        private void Init() {
            // Each ItType except None and Goldbox is added exactly once, eleven entries in all.
            // Credit packs and healing items are given weight 0, while ammo weights range from 0.2
            // to 1.5.
            this.items = new List<IngameItem>();

            this.items.Add(new IngameItem(Droppable.Rarity.Common, 0.3f, IngameItem.ItType.FuelBalloon));
            this.items.Add(new IngameItem(Droppable.Rarity.Common, 0.8f, IngameItem.ItType.ShellBox));
            this.items.Add(new IngameItem(Droppable.Rarity.Common, 1f, IngameItem.ItType.SuperBulletPack));
            this.items.Add(new IngameItem(Droppable.Rarity.Common, 1.5f, IngameItem.ItType.BulletCage));

            this.items.Add(new IngameItem(Droppable.Rarity.Rare, 0.3f, IngameItem.ItType.PlasmaBattery));
            this.items.Add(new IngameItem(Droppable.Rarity.Rare, 0.2f, IngameItem.ItType.RocketSingle));

            this.items.Add(new IngameItem(Droppable.Rarity.Rare, 0, IngameItem.ItType.CreditsSmallPack));
            this.items.Add(new IngameItem(Droppable.Rarity.Rare, 0, IngameItem.ItType.CreditsMediumPack));
            this.items.Add(new IngameItem(Droppable.Rarity.Rare, 0, IngameItem.ItType.CreditsLargePack));

            this.items.Add(new IngameItem(Droppable.Rarity.Rare, 0, IngameItem.ItType.Stimulator));
            this.items.Add(new IngameItem(Droppable.Rarity.Rare, 0, IngameItem.ItType.Medpack));
        }
    }
}
