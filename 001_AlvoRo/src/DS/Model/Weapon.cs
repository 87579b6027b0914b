/*
 * Describes one weapon as a Droppable with a rarity and a weight. It adds fixed combat stats:
 * type, ammo kind, coverage, damage, magazine capacity, miss and crit chances, and crit
 * multiplier. These are set once in the constructor and have private setters. A static helper
 * sorts weapon types into the axe group by enum value.
 */
using System;
using UnityEngine;

namespace DS.Model
{
    public class Weapon : Droppable
    {
        public enum CoverType
        {
            Single,
            ThreeTargets,
            Area
        }

        public enum WpType
        {
            /// <summary>
            /// The explicit values put the eight axes at 0–7. Each later family takes a block of
            /// four starting at a multiple of 4, for example Shotgun3 = 16 + 2 = 18.
            /// </summary>
            ScoutAxe = 0, DeltaScoutAxe = 1, TrooperAxe = 2, CommandosAxe = 3, HellStrikerAxe = 4, MedicAxe = 5, SniperAxe = 6, DeltasquadAxe = 7,
            Chainsaw1 = 8, Chainsaw2 = 9, Chainsaw3 = 10, Chainsaw4 = 11,
            Pistol1 = 12, Pistol2 = 13, Pistol3 = 14, Pistol4 = 15,
            Shotgun1 = 16, Shotgun2 = 17, Shotgun3 = 18, Shotgun4 = 19,
            Rifle1 = 20, Rifle2 = 21, Rifle3 = 22, Rifle4 = 23,
            Plasmagun1 = 24, Plasmagun2 = 25, Plasmagun3 = 26, Plasmagun4 = 27,
            Chaingun1 = 28, Chaingun2 = 29, Chaingun3 = 30, Chaingun4 = 31,
            RocketLauncher1 = 32, RocketLauncher2 = 33, RocketLauncher3 = 34, RocketLauncher4 = 35,
            Bfg1 = 36, Bfg2 = 37, Bfg3 = 38, Bfg4 = 39,
            SniperRifle1 = 40, SniperRifle2 = 41, SniperRifle3 = 42, SniperRifle4 = 43
        }

        #region Constructors
        /// <summary>
        /// Order matters here: coverType comes before dmg. dmg, ammo, miss, crit and modifier map
        /// in turn to Damage, AmmoCapacity, MissChance, CritChance and CritModifier.
        /// </summary>
        public Weapon(Rarity rarity,
                      float weight,
                      WpType type,
                      IngameItem.AmmoType ammoType,
                      CoverType coverType,
                      int dmg,
                      int ammo,
                      int miss,
                      int crit,
                      float modifier) : base(rarity, weight)
        {
            Type = type;
            AmmoType = ammoType;
            Damage = dmg;
            AmmoCapacity = ammo;
            MissChance = miss;
            CritChance = crit;
            CritModifier = modifier;
            Cover = coverType;
        }
        #endregion

        #region Public Accessors
        public WpType Type { get; private set; }
        public IngameItem.AmmoType AmmoType { get; private set; }
        public CoverType Cover { get; private set; }
        public int Damage { get; private set; }
        public int AmmoCapacity { get; private set; }
        /// <summary>
        /// There is no backing field and no constructor argument for this; every instance returns
        /// true.
        /// </summary>
        public bool EndlessAmmo { get { return true; } }
        public int MissChance { get; private set; }
        public int CritChance { get; private set; }
        public float CritModifier { get; private set; }
        #endregion

        #region Static Functions
        /// <summary>
        /// Returns true only for the eight axe members (0–7). Chainsaws and all ranged types return
        /// false, and so would an out-of-range cast value.
        /// </summary>
        public static bool IsAxe(WpType type)
        {
            switch (type)
            {
                case WpType.ScoutAxe:
                case WpType.DeltaScoutAxe:
                case WpType.TrooperAxe:
                case WpType.CommandosAxe:
                case WpType.HellStrikerAxe:
                case WpType.MedicAxe:
                case WpType.SniperAxe:
                case WpType.DeltasquadAxe:
                    return true;

                default:
                    return false;
            }
        }
        #endregion
    }
}
