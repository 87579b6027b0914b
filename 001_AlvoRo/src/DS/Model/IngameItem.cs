/*
 * Models an in-game item whose every property comes from its single ItType. Static and instance
 * switch tables map that type to a category, a money amount, a heal amount, an ammo type, an ammo
 * amount on use and an ammo amount for the store. Rarity and weight are handed to the Droppable
 * base, and Items builds its database from these objects.
 */
using System;
using UnityEngine;

namespace DS.Model {
    /// <summary>
    /// Model of item.
    /// </summary>
    public class IngameItem : Droppable {
        /// <summary>
        /// Common item types.
        /// </summary>
        public enum ItType {
            None = 0,
            Stimulator = 1,
            Medpack = 2,
            ShellBox = 3,
            FuelBalloon = 4,
            RocketSingle = 5,
            PlasmaBattery = 6,
            BulletCage = 7,
            SuperBulletPack = 8,
            CreditsSmallPack = 9,
            CreditsMediumPack = 10,
            CreditsLargePack = 11,
            /// <summary>
            /// Goldbox has no case in any switch below, so its category is None and every value
            /// getter returns 0 or None for it.
            /// </summary>
            Goldbox = 12,
        }

        /// <summary>
        /// Item information categories.
        /// </summary>
        public enum ItKind {
            None = 0,
            Ammo = 1,
            Credits = 2,
            Medkit = 3,
        }

        /// <summary>
        /// Ammo information types.
        /// </summary>
        public enum AmmoType {
            /// <summary>
            /// Melee is declared, but no ItType maps to it in GetAmmoType.
            /// </summary>
            None = 0,
            Melee = 1,
            Fuel = 2,
            PistolAmmo = 3,
            Shrapnel = 4,
            ChaingunAmmo = 5,
            Rocket = 6,
            Plasma = 7,
        }

        /// <summary>
        /// Item field initialization.
        /// </summary>
        /// <param name="rarity"></param>
        /// <param name="type"></param>
        public IngameItem(Droppable.Rarity rarity, float weight, IngameItem.ItType type)  : base(rarity, weight) {
            // Type has a private setter and is set only here, so an item's category and values
            // stay fixed for its lifetime.
            this.Type = type;
        }

        /// <summary>
        /// Common item type.
        /// </summary>
        public ItType Type { get; private set; }

        /// <summary>
        /// Return item information category.
        /// </summary>
        /// <param name="type">Item type.</param>
        /// <returns>Category.</returns>
        public static ItKind GetItemKind(ItType type) {
            // Static, so callers such as Items.GetRandomAmmo can classify a type without an
            // instance. Each type is listed under exactly one category, and None, Goldbox and any
            // unlisted value fall to the default None.
            switch (type) {
                case ItType.ShellBox:
                case ItType.FuelBalloon:
                case ItType.RocketSingle:
                case ItType.PlasmaBattery:
                case ItType.BulletCage:
                case ItType.SuperBulletPack:
                    return ItKind.Ammo;

                case ItType.CreditsSmallPack:
                case ItType.CreditsMediumPack:
                case ItType.CreditsLargePack:
                    return ItKind.Credits;

                case ItType.Medpack:
                case ItType.Stimulator:
                    return ItKind.Medkit;

                default:
                    return ItKind.None;
            }
        }

        /// <summary>
        /// Amount of money in item (item for money).
        /// </summary>
        public int GetMoneyValue() {
            // Only the three credit packs carry money: small 20, medium 50, large 125. Every other
            // type, including ammo and medkits, returns 0.
            switch (this.Type) {
                case ItType.CreditsSmallPack:
                    return 20;

                case ItType.CreditsMediumPack:
                    return 50;

                case ItType.CreditsLargePack:
                    return 125;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Type of ammo in item (for ammo).
        /// </summary>
        public AmmoType GetAmmoType() {
            // The ammo item names differ from the ammo they give: BulletCage maps to PistolAmmo,
            // SuperBulletPack to ChaingunAmmo and ShellBox to Shrapnel. Non-ammo types return
            // None.
            switch (this.Type) {
                case ItType.ShellBox:
                    return AmmoType.Shrapnel;

                case ItType.FuelBalloon:
                    return AmmoType.Fuel;

                case ItType.RocketSingle:
                    return AmmoType.Rocket;

                case ItType.PlasmaBattery:
                    return AmmoType.Plasma;

                case ItType.BulletCage:
                    return AmmoType.PistolAmmo;

                case ItType.SuperBulletPack:
                    return AmmoType.ChaingunAmmo;

                default:
                    return AmmoType.None;
            }
        }

        /// <summary>
        /// Amount of hp in item (for medkit).
        /// </summary>
        public int GetHealValue() {
            // Only Stimulator (10) and Medpack (15) heal. Every other type returns 0.
            switch (this.Type) {
                case ItType.Stimulator:
                    return 10;

                case ItType.Medpack:
                    return 15;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Amount of ammo in the item (for use).
        /// </summary>
        public int GetAmmoValue() {
            // Amount granted when the item is used. For every ammo type it is smaller than
            // GetAmmoCardValue, for example RocketSingle 1 against 3 and BulletCage 10 against 25.
            switch (this.Type) {
                case ItType.ShellBox:
                    return 8;

                case ItType.FuelBalloon:
                    return 8;

                case ItType.RocketSingle:
                    return 1;

                case ItType.PlasmaBattery:
                    return 5;

                case ItType.BulletCage:
                    return 10;

                case ItType.SuperBulletPack:
                    return 10;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Amount of ammo in the item (for store).
        /// </summary>
        public int GetAmmoCardValue() {
            // Amount for the store. It is larger than the use amount for each of the six ammo
            // types, for example ShellBox 16 against 8 and PlasmaBattery 15 against 5.
            switch (this.Type) {
                case ItType.ShellBox:
                    return 16;

                case ItType.FuelBalloon:
                    return 16;

                case ItType.RocketSingle:
                    return 3;

                case ItType.PlasmaBattery:
                    return 15;

                case ItType.BulletCage:
                    return 25;

                case ItType.SuperBulletPack:
                    return 25;

                default:
                    return 0;
            }
        }
    }
}
