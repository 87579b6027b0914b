/*
 * Tracks the player's gold boxes, ammo per ammo type, owned weapon counts and per-mercenary weapon
 * lists, and writes each to PlayerPrefs after every change. Each collection has its own save
 * method and key, and the constructor runs every loader once through Load. Gold boxes stay
 * B64X-encrypted in memory, and every saved string is AES-encrypted with the same password. Ammo
 * and weapon stacks are saved as space-joined "Name*count" items. Mercenary lists use one key per
 * mercenary plus an index key that names them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DS.Utils;
using UnityEngine;

namespace DS.Model
{
	public class GlobalInventory : Singleton<GlobalInventory>
	{
		public event Action<int> OnGoldBoxesChanged = (a) => { };
		
		private const string EncriptionPassword = "INVENTORY_ENCRYPTION_PASSWORD";
		
		/// <summary>
		/// Holds one entry per ammo type, because AddAmmo merges a new count into an existing entry
		/// instead of adding a second one.
		/// </summary>
		private List<Pair<IngameItem.AmmoType, int>> ammo;
		/// <summary>
		/// Holds the count of each owned weapon type; RemoveWeapon drops an entry when its count
		/// reaches zero.
		/// </summary>
		private List<Pair<Weapon.WpType, int>> weapons;
		
		/// <summary>
		/// Maps each mercenary type to the weapon types assigned to it. A list can hold the same
		/// type more than once, since AddWeapon does not check for duplicates.
		/// </summary>
		private Dictionary<Mercenarie.MercType, List<Weapon.WpType>> mercWeapons;

		private string goldBoxes;

		public GlobalInventory()
		{
			this.ammo = new List<Pair<IngameItem.AmmoType, int>>();
			this.weapons = new List<Pair<Weapon.WpType, int>>();
			this.mercWeapons = new Dictionary<Mercenarie.MercType, List<Weapon.WpType>>();
			
			this.Load();
		}

		public int GoldBoxes
		{
			get { return Convert.ToInt32(B64X.Decrypt(goldBoxes, EncriptionPassword)); } 
			set
			{
				goldBoxes = B64X.Encrypt(value.ToString(), EncriptionPassword);
				OnGoldBoxesChanged(value);
				this.SaveGoldboxes();
			}
		}
		
		public IEnumerable<Pair<Weapon.WpType, int>> GetWeapons()
		{
			return this.weapons;
		}

		/// <summary>
		/// Creates the list on the first weapon for a mercenary and otherwise appends, then
		/// rewrites every mercenary key.
		/// </summary>
		public void AddWeapon(Mercenarie.MercType merc, Weapon.WpType weapon)
		{
			if (mercWeapons.ContainsKey(merc))
				mercWeapons[merc].Add(weapon);
			else
				mercWeapons.Add(merc, new List<Weapon.WpType>{ weapon });

			this.SaveMercsData();
		}

		public List<Weapon.WpType> GetAllWeapons(Mercenarie.MercType merc)
		{
			// An unknown mercenary gets a fresh empty list that is not stored in the dictionary,
			// so adding to it leaves the inventory unchanged. A known mercenary gets the stored
			// list itself.
			return this.mercWeapons.ContainsKey(merc) ? this.mercWeapons[merc] : new List<Weapon.WpType>();
		}
		
		public void AddAmmo(IngameItem.AmmoType ammoType, int count)
		{
			var element = this.ammo.FirstOrDefault(i => i.X == ammoType);

			if (element == null)
				this.ammo.Add(new Pair<IngameItem.AmmoType, int>(ammoType, count));
			else
				element.Y += count;

			this.SaveAmmo();
		}

		public int GetAmmo(IngameItem.AmmoType ammoType)
		{
			var element = this.ammo.FirstOrDefault(i => i.X == ammoType);
			return element == null ? 0 : element.Y;
		}

		public void DecAmmo(IngameItem.AmmoType ammoType, int count)
		{
			var element = this.ammo.FirstOrDefault(i => i.X == ammoType);

			if(element != null)
				element.Y = Mathf.Max(element.Y - count, 0);
			
			this.SaveAmmo();
		}
		
		public void AddWeapon(Weapon.WpType weapon)
		{
			var element = this.weapons.FirstOrDefault(i => i.X == weapon);

			if (element == null)
				this.weapons.Add(new Pair<Weapon.WpType, int>(weapon, 1));
			else
				element.Y++;

			this.SaveWeapon();
		}

		public void RemoveWeapon(Weapon.WpType wpType)
		{
			var element = this.weapons.FirstOrDefault(i => i.X == wpType);

			if (element != null)
			{
				element.Y--;

				// Removing the last copy deletes the entry. An absent type leaves the list
				// unchanged, but the list is still saved.
				if (element.Y == 0)
					this.weapons.Remove(element);
			}

			this.SaveWeapon();
		}

		public void RemoveWeapon(Mercenarie.MercType merc, Weapon.WpType weapon)
		{
			// Removes one occurrence of the weapon. The mercenary must already have a list,
			// because the dictionary indexer throws for an unknown key.
			this.mercWeapons[merc].Remove(weapon);
			this.SaveMercsData();
		}

		private void SaveGoldboxes()
		{
			PlayerPrefs.SetString("GlobalInventory.data1", AES.Encrypt(goldBoxes, EncriptionPassword));
		}
		
		private void SaveAmmo()
		{
			// string.Concat writes the enum by name, so an item reads "Name*12"; LoadAmmo parses
			// that name back with Enum.Parse.
			PlayerPrefs.SetString("GlobalInventory.data2", AES.Encrypt(string.Join(" ", this.ammo.Select(i => string.Concat(i.X, "*", i.Y)).ToArray()), EncriptionPassword));
		}

		private void SaveWeapon()
		{
			PlayerPrefs.SetString("GlobalInventory.data3", AES.Encrypt(string.Join(" ", this.weapons.Select(i => string.Concat(i.X, "*", i.Y)).ToArray()), EncriptionPassword));
		}

		private void SaveMercsData()
		{
			var allKeys = new List<string>();
			
			foreach (KeyValuePair<Mercenarie.MercType, List<Weapon.WpType>> pair in this.mercWeapons)
			{
				allKeys.Add(pair.Key.ToString());

				// Each mercenary's weapons go under "GlobalInventory." plus its lowercased type
				// name, as space-separated weapon names.
				PlayerPrefs.SetString("GlobalInventory." + pair.Key.ToString().ToLower(),
					AES.Encrypt(string.Join(" ", pair.Value.Select(w => w.ToString()).ToArray()),
						EncriptionPassword));
			}
			
			// The index key lists every mercenary, so LoadMercsData knows which per-mercenary keys
			// to read back.
			PlayerPrefs.SetString("GlobalInventory.data4", AES.Encrypt(string.Join(" ", allKeys.ToArray()), EncriptionPassword));
		}

		private void Load()
		{
			var data1 = PlayerPrefs.GetString("GlobalInventory.data1", string.Empty);

			if (!string.IsNullOrEmpty(data1))
			{
				goldBoxes = AES.Decrypt(data1, EncriptionPassword);
			}
			else
			{
				// Assigning through the setter encrypts the zero, raises OnGoldBoxesChanged and
				// saves it.
				this.GoldBoxes = 0;
			}
			

			this.LoadAmmo();
			this.LoadWeapons();
			this.LoadMercsData();
		}

		private void LoadAmmo()
		{
			var data = PlayerPrefs.GetString("GlobalInventory.data2", string.Empty);

			if (!string.IsNullOrEmpty(data))
			{
				var ammoData = AES.Decrypt(data, EncriptionPassword).Split(' ');

				foreach (var ammoPair in ammoData)
				{
					var pair = ammoPair.Split('*');
					// Each item must be "Name*count": the name goes through Enum.Parse and the
					// count through Convert.ToInt32.
					ammo.Add(new Pair<IngameItem.AmmoType, int>((IngameItem.AmmoType)Enum.Parse(typeof(IngameItem.AmmoType), pair[0]), Convert.ToInt32(pair[1])));
				}
			}
		}

		private void LoadMercsData()
		{
			var data = PlayerPrefs.GetString("GlobalInventory.data4", string.Empty);

			if (!string.IsNullOrEmpty(data))
			{
				var mercData = AES.Decrypt(data, EncriptionPassword).Split(' ');

				foreach (var key in mercData)
				{
					// Mercenaries are registered here with empty lists, and the loop below fills
					// them. A mercenary named in the index but lacking its own key keeps an empty
					// list.
					this.mercWeapons.Add((Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), key), new List<Weapon.WpType>());
				}
			}

			foreach (var pair in this.mercWeapons)
			{
				this.LoadMercWeapons(pair.Key);
			}
		}

		private void LoadMercWeapons(Mercenarie.MercType merc)
		{
			var data = PlayerPrefs.GetString("GlobalInventory." + merc.ToString().ToLower(), string.Empty);
			
			if (!string.IsNullOrEmpty(data))
			{
				// RemoveEmptyEntries makes a mercenary whose saved list is empty load as zero
				// weapons.
				var weaponData = AES.Decrypt(data, EncriptionPassword).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

				foreach (var w in weaponData)
				{
					this.mercWeapons[merc].Add((Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), w));
				}
			}	
		}

		private void LoadWeapons()
		{
			var data = PlayerPrefs.GetString("GlobalInventory.data3", string.Empty);

			if (!string.IsNullOrEmpty(data))
			{
				var weaponData = AES.Decrypt(data, EncriptionPassword).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

				foreach (var w in weaponData)
				{
					var pair = w.Split('*');
					weapons.Add(new Pair<Weapon.WpType, int>((Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), pair[0]), Convert.ToInt32(pair[1])));
				}
			}
		}
	}
}
