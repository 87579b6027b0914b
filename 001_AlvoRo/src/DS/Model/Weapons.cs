/*
 * Builds a fixed catalogue of 44 Weapon entries in the constructor and hands it out through
 * GetAll. There are ten families of four tiers, plus eight melee axes. Each entry passes a rarity,
 * a float, a weapon type, an ammo type, a cover type, four integers and a final float to the
 * Weapon constructor. The class never changes the list after Init, so the catalogue order is the
 * order of the Add calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DS.Model
{
    public class Weapons : Singleton<Weapons>
    {
        /// <summary>
        /// This is the only store of weapons. It stays null until Init runs, and the constructor
        /// runs Init before any other member can be called.
        /// </summary>
        private List<Weapon> weapons;

        public Weapons()
        {
            // Init has to run here because GetAll returns the field directly and would otherwise
            // return null.
            Init();
        }

        /// <summary>
        /// Returns the internal list itself, not a copy, so changes made through a cast to
        /// List&lt;Weapon&gt; are seen by every later caller. Entries come out in insertion order,
        /// Chainsaw1 first and SniperRifle4 last.
        /// </summary>
        public IEnumerable<Weapon> GetAll()
        {
            return weapons;
        }

        private void Init()
        {
            // A fresh list is assigned, so a second Init call would drop earlier entries rather
            // than append duplicates.
            weapons = new List<Weapon>();


            // In every tiered family, tiers 1 and 2 are Common and tiers 3 and 4 are Rare, and the
            // second argument falls as the tier rises. For chainsaws it goes 0.8, 0.5, 0.25, 0.05.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.8f, Weapon.WpType.Chainsaw1, IngameItem.AmmoType.Fuel, Weapon.CoverType.Single, 6, 6, 20, 10, 1.3f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.5f, Weapon.WpType.Chainsaw2, IngameItem.AmmoType.Fuel, Weapon.CoverType.Single, 7, 6, 20, 10, 1.4f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.25f, Weapon.WpType.Chainsaw3, IngameItem.AmmoType.Fuel, Weapon.CoverType.Single, 8, 7, 20, 15, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.05f, Weapon.WpType.Chainsaw4, IngameItem.AmmoType.Fuel, Weapon.CoverType.Single, 9, 7, 20, 15, 2f));

            // Pistol tiers differ only in rarity, the second argument and the first integer, which
            // runs from 5 to 8.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.8f, Weapon.WpType.Pistol1, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 5, 5, 15, 25, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.5f, Weapon.WpType.Pistol2, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 6, 5, 15, 25, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.25f, Weapon.WpType.Pistol3, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 7, 5, 15, 25, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.05f, Weapon.WpType.Pistol4, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 8, 5, 15, 25, 2.5f));

            // Rifles draw on the same PistolAmmo type as pistols.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.8f, Weapon.WpType.Rifle1, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 5, 10, 10, 10, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.5f, Weapon.WpType.Rifle2, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 6, 10, 10, 10, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.25f, Weapon.WpType.Rifle3, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 7, 10, 10, 10, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.1f, Weapon.WpType.Rifle4, IngameItem.AmmoType.PistolAmmo, Weapon.CoverType.Single, 8, 10, 10, 10, 1.5f));

            // Bfg and RocketLauncher pass CoverType.Area with first integers from 20 to 32, higher
            // than any Single or ThreeTargets entry.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.3f, Weapon.WpType.Bfg1, IngameItem.AmmoType.Plasma, Weapon.CoverType.Area, 25, 1, 1, 5, 1.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.2f, Weapon.WpType.Bfg2, IngameItem.AmmoType.Plasma, Weapon.CoverType.Area, 28, 1, 1, 5, 1.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.1f, Weapon.WpType.Bfg3, IngameItem.AmmoType.Plasma, Weapon.CoverType.Area, 30, 1, 1, 5, 1.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.05f, Weapon.WpType.Bfg4, IngameItem.AmmoType.Plasma, Weapon.CoverType.Area, 32, 1, 1, 5, 1.2f));

            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.3f, Weapon.WpType.RocketLauncher1, IngameItem.AmmoType.Rocket, Weapon.CoverType.Area, 20, 2, 1, 5, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.2f, Weapon.WpType.RocketLauncher2, IngameItem.AmmoType.Rocket, Weapon.CoverType.Area, 24, 2, 1, 5, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.1f, Weapon.WpType.RocketLauncher3, IngameItem.AmmoType.Rocket, Weapon.CoverType.Area, 28, 2, 1, 5, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.05f, Weapon.WpType.RocketLauncher4, IngameItem.AmmoType.Rocket, Weapon.CoverType.Area, 30, 2, 1, 5, 1.5f));

            // Chaingun's second integer, 14, is the largest in the catalogue. Only the first
            // integer (7 to 10), rarity and the second argument change across its tiers.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.6f, Weapon.WpType.Chaingun1, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 7, 14, 30, 15, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.4f, Weapon.WpType.Chaingun2, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 8, 14, 30, 15, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.25f, Weapon.WpType.Chaingun3, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 9, 14, 30, 15, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.1f, Weapon.WpType.Chaingun4, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 10, 14, 30, 15, 2.5f));

            // All eight axes pass 0f as the second argument, Melee ammo and -1 as the second
            // integer, unlike every ranged entry. DeltaScoutAxe (3) and DeltasquadAxe (2) break
            // the first integer of 1, and DeltaScoutAxe alone has a final float of 2.5 instead of
            // 2.2.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.ScoutAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 1, -1, 15, 25, 2.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.CommandosAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 1, -1, 15, 25, 2.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.MedicAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 1, -1, 15, 25, 2.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.TrooperAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 1, -1, 15, 25, 2.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.SniperAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 1, -1, 15, 25, 2.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.HellStrikerAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 1, -1, 15, 25, 2.2f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.DeltaScoutAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 3, -1, 15, 25, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0f, Weapon.WpType.DeltasquadAxe, IngameItem.AmmoType.Melee, Weapon.CoverType.Single, 2, -1, 15, 25, 2.2f));

            // Plasmagun shares Plasma ammo with Bfg but hits a Single target.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.5f, Weapon.WpType.Plasmagun1, IngameItem.AmmoType.Plasma, Weapon.CoverType.Single, 15, 5, 20, 5, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.4f, Weapon.WpType.Plasmagun2, IngameItem.AmmoType.Plasma, Weapon.CoverType.Single, 16, 5, 20, 5, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.2f, Weapon.WpType.Plasmagun3, IngameItem.AmmoType.Plasma, Weapon.CoverType.Single, 17, 5, 20, 5, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.1f, Weapon.WpType.Plasmagun4, IngameItem.AmmoType.Plasma, Weapon.CoverType.Single, 18, 5, 20, 5, 1.5f));

            // Shotguns are the only ThreeTargets family, and their final float climbs 0.1 per
            // tier, from 1.3 to 1.6.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.8f, Weapon.WpType.Shotgun1, IngameItem.AmmoType.Shrapnel, Weapon.CoverType.ThreeTargets, 6, 5, 15, 25, 1.3f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.5f, Weapon.WpType.Shotgun2, IngameItem.AmmoType.Shrapnel, Weapon.CoverType.ThreeTargets, 7, 5, 15, 25, 1.4f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.25f, Weapon.WpType.Shotgun3, IngameItem.AmmoType.Shrapnel, Weapon.CoverType.ThreeTargets, 8, 5, 15, 25, 1.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.1f, Weapon.WpType.Shotgun4, IngameItem.AmmoType.Shrapnel, Weapon.CoverType.ThreeTargets, 9, 5, 15, 25, 1.6f));

            // Sniper rifles share ChaingunAmmo with the chaingun family. Only tier 4 raises the
            // final float, from 2.5 to 3.5.
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.5f, Weapon.WpType.SniperRifle1, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 12, 3, 10, 45, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Common, 0.4f, Weapon.WpType.SniperRifle2, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 13, 3, 10, 45, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.2f, Weapon.WpType.SniperRifle3, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 14, 3, 10, 45, 2.5f));
            weapons.Add(new Weapon(Droppable.Rarity.Rare, 0.05f, Weapon.WpType.SniperRifle4, IngameItem.AmmoType.ChaingunAmmo, Weapon.CoverType.Single, 15, 3, 10, 45, 3.5f));

        }
    }
}
