/*
 * Describes a droppable item by its type and two drop weights, and maps item types onto broader
 * categories. GetItemKind sorts types into ammo, credits or healing kinds. GetAmmoType then maps
 * each ammo item onto the ammunition it supplies. Types that no switch case names fall back to the
 * None member of the returned enum.
 */
using System;

namespace AlvoRo.BusinessLogic
{
    public class IngameItem
    {
        /// <summary>
        /// Enum.Parse reads these member names from table text in Items and AmmoTerminalData, so
        /// renaming a member stops rows that spell the old name from parsing.
        /// </summary>
        public enum ItType
        {
            None,
            Stimulator,
            Medpack,
            ShellBox,
            FuelBalloon,
            RocketSingle,
            PlasmaBattery,
            BulletCage,
            SuperBulletPack,
            CreditsSmallPack,
            CreditsMediumPack,
            CreditsLargePack,
            Goldbox,
            Medkit
        }
        
        public enum ItKind
        {
            None,
            Ammo,
            Credits,
            Medkit
        }
        
        public enum AmmoType
        {
            None,
            Melee,
            Fuel,
            PistolAmmo,
            Shrapnel,
            ChaingunAmmo,
            Rocket,
            Plasma
        }

        /// <summary>
        /// The two chances are stored as given. Items.GetRandomItem later uses them as float
        /// weights, picking one of them depending on whether the drop is for exploration or for
        /// victory.
        /// </summary>
        public IngameItem (ItType type, int expDropChance, int victoryDropChance)
        {
            Type = type;
            ExplorationDropChance = expDropChance;
            VictoryDropChance = victoryDropChance;
        }

        public ItType Type { get; private set; }
        public int ExplorationDropChance { get; private set; }
        public int VictoryDropChance { get; private set; }
        
        /// <summary>
        /// Static, so it can classify a bare type without an item instance.
        /// </summary>
        public static ItKind GetItemKind (ItType type)
        {
            switch (type)
            {
                case ItType.ShellBox:
                case ItType.FuelBalloon:
                case ItType.RocketSingle:
                case ItType.PlasmaBattery:
                case ItType.BulletCage:
                case ItType.SuperBulletPack:
                {
                    return ItKind.Ammo;
                }
                case ItType.CreditsSmallPack:
                case ItType.CreditsMediumPack:
                case ItType.CreditsLargePack:
                {
                    return ItKind.Credits;
                }
                case ItType.Stimulator:
                case ItType.Medpack:
                case ItType.Medkit:
                {
                    return ItKind.Medkit;
                }
            }
			// Reached by None and by Goldbox, so a gold box counts as no kind at all.
			return ItKind.None;
        }
        
        /// <summary>
        /// Works from this item's own Type. Any non-ammo item, for example a Medpack, yields
        /// AmmoType.None, and no item type maps to Melee.
        /// </summary>
        public AmmoType GetAmmoType ()
        {
            switch (Type)
            {
                case ItType.ShellBox:
                {
                    return AmmoType.Shrapnel;
                }
                case ItType.FuelBalloon:
                {
                    return AmmoType.Fuel;
                }
                case ItType.RocketSingle:
                {
                    return AmmoType.Rocket;
                }
                case ItType.PlasmaBattery:
                {
                    return AmmoType.Plasma;
                }
                case ItType.BulletCage:
                {
                    return AmmoType.PistolAmmo;
                }
                case ItType.SuperBulletPack:
                {
                    return AmmoType.ChaingunAmmo;
                }
            }
            return AmmoType.None;
        }
    }
}
