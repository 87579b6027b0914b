/*
 * Holds the player's saved inventory: an encrypted gold-box count, stacked ammo and weapon counts,
 * and the weapon list of each mercenary type. Init must run before any other member, because it
 * creates the collections that Load then fills from PlayerPrefs. Every mutator writes its
 * collection back at once under its own key, with the text passed through B64X.Encrypt using the
 * class password, and the loaders read the same formats back. GetActualWeapon combines a
 * mercenary's list with the Weapons catalogue and the ammo counts to pick what that mercenary
 * should use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Random = UnityEngine.Random;

namespace AlvoRo.BusinessLogic {
    public class GlobalInventory : Singleton<GlobalInventory> {
        public event Action<int> OnGoldBoxesChanged = (a) => { };

        private const string EncriptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Ammo and weapon stock as type/count pairs; the adders update an existing pair, so each
        /// type has at most one pair.
        /// </summary>
        private List<Pair<IngameItem.AmmoType, int>> ammo;
        private List<Pair<Weapon.WpType, int>> weapons;
        /// <summary>
        /// Per-mercenary weapon lists; AddWeapon appends without checking, so duplicates can occur.
        /// </summary>
        private Dictionary<Mercenarie.MercType, List<Weapon.WpType>> mercWeapons;

        /// <summary>
        /// The gold-box count is kept only as encrypted text; every read decrypts it, and every
        /// write re-encrypts and saves it.
        /// </summary>
        private string goldBoxes;

        public GlobalInventory() : base() {
        }

        public void Init() {
            this.ammo = new List<Pair<IngameItem.AmmoType, int>>();
            this.weapons = new List<Pair<Weapon.WpType, int>>();
            this.mercWeapons = new Dictionary<Mercenarie.MercType, List<Weapon.WpType>>();

            this.Load();
        }

        public int GoldBoxes {
            get { return Convert.ToInt32(B64X.Decrypt(this.goldBoxes, GlobalInventory.EncriptionPassword)); }
            set {
                this.goldBoxes = B64X.Encrypt(value.ToString(), GlobalInventory.EncriptionPassword);

                // Listeners get the new value before it is saved.
                this.OnGoldBoxesChanged(value);
                this.SaveGoldboxes();
            }
        }

        public IEnumerable<Pair<Weapon.WpType, int>> GetWeapons() {
            return this.weapons;
        }

        public void AddWeapon(Mercenarie.MercType merc, Weapon.WpType weapon) {
            if (this.mercWeapons.ContainsKey(merc))
                this.mercWeapons[merc].Add(weapon);
            else
                this.mercWeapons.Add(merc, new List<Weapon.WpType> { weapon });

            this.SaveMercsData();
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter the inventory without being
        /// saved; an unknown mercenary gets a new empty list that is not stored.
        /// </summary>
        public List<Weapon.WpType> GetAllWeapons(Mercenarie.MercType merc) {
            if (this.mercWeapons.ContainsKey(merc))
                return this.mercWeapons[merc];
            else
                return new List<Weapon.WpType>();
        }

        public bool HaveWeapons(Mercenarie.MercType mercType) {
            // True when the shared weapon stock has any entry or the mercenary holds more than one
            // weapon.
            return this.GetWeapons().ToList().Count > 0 || GetAllWeapons(mercType).Count > 1;
        }

        /// <summary>
        /// Prefers the first weapon in list order that is not endless and has ammo above zero.
        /// Otherwise it falls back to an endless-ammo weapon, and if there are several the last one
        /// wins, because freeAmmoIndex is overwritten on each match.
        /// </summary>
        public Weapon GetActualWeapon(Mercenarie.MercType merc) {
            var list = new List<Weapon>();
            var mercWeapons = this.GetAllWeapons(merc);
            var ammoIndex = -1;
            var freeAmmoIndex = -1;
            foreach (var weaponType in mercWeapons) {
                // First throws if the catalogue has no weapon of that type.
                var weapon = Singleton<Weapons>.Instance.GetAll().First(w => w.Type == weaponType);
                var ammoCount = GetAmmo(weapon.AmmoType);
                list.Add(weapon);
                if (weapon.EndlessAmmo) {
                    freeAmmoIndex = list.IndexOf(weapon);
                }
                else if (ammoIndex == -1 && ammoCount > 0) {
                    ammoIndex = list.IndexOf(weapon);
                }
            }

            return list[ammoIndex != -1 ? ammoIndex : freeAmmoIndex];
        }

        public void AddAmmo(IngameItem.AmmoType ammoType, int count) {
            var am = this.ammo.FirstOrDefault(i => i.X == ammoType);
            if (am == null)
                this.ammo.Add(new Pair<IngameItem.AmmoType, int>(ammoType, count));
            else
                am.Y = am.Y + count;

            // The quest system is told the amount just gathered, not the new total.
            Singleton<Quests>.Instance.RegisterGatherAmmo(count, ammoType);

            this.SaveAmmo();
        }

        public int GetAmmo(IngameItem.AmmoType ammoType) {
            var am = this.ammo.FirstOrDefault(i => i.X == ammoType);
            if (am != null)
                return am.Y;
            return 0;
        }

        public void DecAmmo(IngameItem.AmmoType ammoType, int count) {
            var am = this.ammo.FirstOrDefault(i => i.X == ammoType);
            // The count is clamped at zero and the entry is kept; a missing type is ignored, but
            // the list is still saved.
            if (am != null)
                am.Y = Mathf.Max(am.Y - count, 0);
            this.SaveAmmo();
        }

        public void AddWeapon(Weapon.WpType weapon) {
            var am = this.weapons.FirstOrDefault(i => i.X == weapon);
            if (am == null) {
                this.weapons.Add(new Pair<Weapon.WpType, int>(weapon, 1));
            }
            else {
                am.Y = am.Y + 1;
            }

            this.SaveWeapon();
            Singleton<AchievManager>.Instance.RegisterNewWeapon();
        }

        public void RemoveWeapon(Weapon.WpType wpType) {
            var am = this.weapons.FirstOrDefault(i => i.X == wpType);
            if (am != null) {
                // A stack is dropped once its count reaches zero, so GetWeapons lists only weapons
                // that are held.
                am.Y = am.Y - 1;

                if (am.Y == 0)
                    this.weapons.Remove(am);
            }
            this.SaveWeapon();
        }

        public void RemoveWeapon(Mercenarie.MercType merc, Weapon.WpType weapon) {
            // The mercenary must already have a list, because the dictionary indexer throws for a
            // missing key.
            this.mercWeapons[merc].Remove(weapon);
            this.SaveMercsData();
        }

        private void SaveGoldboxes() {
            PlayerPrefs.SetString("GlobalInventory.data1", this.goldBoxes);
        }

        private void SaveAmmo() {
            // Each pair becomes type name, asterisk and count, and the pairs are joined by spaces,
            // so counts 5 and 2 give "<type>*5 <type>*2" before encryption; LoadAmmo splits on the
            // same separators.
            var array = from i in this.ammo
                        select i.X.ToString() + "*" + i.Y;

            PlayerPrefs.SetString("GlobalInventory.data2", B64X.Encrypt(string.Join(" ", array.ToArray()), GlobalInventory.EncriptionPassword));
        }

        private void SaveWeapon() {
            var array = from i in this.weapons
                        select i.X.ToString() + "*" + i.Y;

            PlayerPrefs.SetString("GlobalInventory.data3", B64X.Encrypt(string.Join(" ", array.ToArray()), GlobalInventory.EncriptionPassword));
        }

        private void SaveMercsData() {
            var mercList = new List<string>();
            // Each mercenary's weapons go under a key built from its lowercased type name, while
            // data4 lists the mercenary names so loading knows which keys to read.
            foreach (var data in this.mercWeapons) {
                mercList.Add(data.Key.ToString());
                var array = from w in data.Value
                            select w.ToString();

                PlayerPrefs.SetString("GlobalInventory." + data.Key.ToString().ToLower(), B64X.Encrypt(string.Join(" ", array.ToArray()), GlobalInventory.EncriptionPassword));
            }
            PlayerPrefs.SetString("GlobalInventory.data4", B64X.Encrypt(string.Join(" ", mercList.ToArray()), GlobalInventory.EncriptionPassword));
        }

        private void Load() {
            var goldBoxes = PlayerPrefs.GetString("GlobalInventory.data1", string.Empty);
            if (!string.IsNullOrEmpty(goldBoxes)) {
                this.goldBoxes = goldBoxes;
            }
            else {
                // With nothing saved, the count starts as an encrypted "0", so the getter returns
                // 0.
                this.goldBoxes = B64X.Encrypt("0", GlobalInventory.EncriptionPassword);
            }

            this.LoadAmmo();
            this.LoadWeapons();
            this.LoadMercsData();
        }

        private void LoadAmmo() {
            var dataAmmo = PlayerPrefs.GetString("GlobalInventory.data2", string.Empty);
            if (!string.IsNullOrEmpty(dataAmmo)) {
                var array = B64X.Decrypt(dataAmmo, GlobalInventory.EncriptionPassword).Split(' ');
                foreach (var a in array) {
                    var ss = a.Split('*');
                    // Enum.Parse and Convert.ToInt32 throw on text that is not in the saved
                    // format.
                    this.ammo.Add(new Pair<IngameItem.AmmoType, int>((IngameItem.AmmoType)Enum.Parse(typeof(IngameItem.AmmoType), ss[0]), Convert.ToInt32(ss[1])));
                }
            }
        }

        private void LoadMercsData() {
            var mercsData = PlayerPrefs.GetString("GlobalInventory.data4", string.Empty);
            if (!string.IsNullOrEmpty(mercsData)) {
                var array = B64X.Decrypt(mercsData, GlobalInventory.EncriptionPassword).Split(' ');
                // Adds empty lists first; LoadMercWeapons then fills each one from its own key.
                foreach (var a in array)
                    this.mercWeapons.Add((Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), a), new List<Weapon.WpType>());
            }
            foreach (var data in this.mercWeapons) {
                this.LoadMercWeapons(data.Key);
            }
        }

        private void LoadMercWeapons(Mercenarie.MercType merc) {
            var dataAmmo = PlayerPrefs.GetString("GlobalInventory." + merc.ToString().ToLower(), string.Empty);
            if (!string.IsNullOrEmpty(dataAmmo)) {
                var array = B64X.Decrypt(dataAmmo, GlobalInventory.EncriptionPassword).Split(' ');
                // Weapon names are separated by spaces here, with no counts.
                foreach (var a in array)
                    this.mercWeapons[merc].Add((Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), a));
            }
        }

        private void LoadWeapons() {
            var dataAmmo = PlayerPrefs.GetString("GlobalInventory.data3", string.Empty);
            if (!string.IsNullOrEmpty(dataAmmo)) {
                var array = B64X.Decrypt(dataAmmo, GlobalInventory.EncriptionPassword).Split(' ');
                foreach (var a in array) {
                    var ss = a.Split('*');
                    // Same type*count format as ammo, read into the shared weapon stock.
                    this.weapons.Add(new Pair<Weapon.WpType, int>((Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), ss[0]), Convert.ToInt32(ss[1])));
                }
            }
        }
    }
}
