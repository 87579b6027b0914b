using System.Collections.Generic;
using System.Linq;

namespace AlvoRo.BusinessLogic
{
	/// <summary>
	/// Holds every row of the "weapons" table; rows are added by ParseLine in file order and are
	/// never removed, so parsing the table twice would duplicate every weapon type.
	/// </summary>
	public class Weapons : Singleton<Weapons>, IConfigParser
	{
		// ==== Declarations =================================
		private List<Weapon> weapons;

		private Weapon cyborgWeapon = null;

		// ================================= Declarations ====

		// ==== Construction =================================

		public Weapons()
		{
			InitTableKey("weapons");            
            weapons = new List<Weapon>();
		}

		// ================================= Construction ====
		// ==== IConfigParser implementaion ==================

        public string TableKey { get; set; }

		#region Public methods

        public IEnumerable<Weapon> GetAll()
        {
            return weapons;
        }

        /// <summary>
        /// Returns weapon sell price by weapon type
        /// </summary>
        public int GetPriceByType(Weapon.WpType weaponType)
        {
            // Single throws if no row or more than one row has this type, so each weapon type must
            // appear exactly once in the table.
            return weapons.Single(w => w.Type == weaponType).SellPrice;
        }

        public Weapon Get(Weapon.WpType weaponType)
        {
            return weapons.Single(w => w.Type == weaponType);
        }
        #endregion


        /// <summary>
        /// Initializes the table key.
        /// </summary>
        /// <param name="key">Key.</param>
		public void InitTableKey(string key) { TableKey = key; }

        public Weapon GetCyborgWeapon() { return cyborgWeapon; }

		public void ParseLine(string[] parsed, string currentHeader)
		{
			// Columns are fixed by position: type, ammo type, cover type, damage, ammo capacity,
			// miss chance, crit chance, crit modifier, sell price. An unknown enum name or a
			// non-numeric cell throws here.
			Weapon.WpType type = (Weapon.WpType)System.Enum.Parse(typeof(Weapon.WpType), parsed[0]);
            IngameItem.AmmoType ammoType = (IngameItem.AmmoType)System.Enum.Parse(typeof(IngameItem.AmmoType), parsed[1]);
            Weapon.CoverType coverType = (Weapon.CoverType)System.Enum.Parse(typeof(Weapon.CoverType), parsed[2]);
            int damage = System.Convert.ToInt32(parsed[3]);
            int ammoCapacity = System.Convert.ToInt32(parsed[4]);
            int missChance = System.Convert.ToInt32(parsed[5]);
            int critChance = System.Convert.ToInt32(parsed[6]);
            // Commas become dots so that a value written as "1,5" still reads as 1.5, at least
            // when the current culture uses a dot as its decimal separator.
            float critModifier = System.Convert.ToSingle(parsed[7].Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);
            int sellPrice = System.Convert.ToInt32(parsed[8]);

            Weapon weapon = new Weapon(type, ammoType, coverType, 
                damage, ammoCapacity, missChance, critChance, critModifier, sellPrice);

            // If the table holds more than one CyborgChaingun row, the last one wins here, while
            // Get and GetPriceByType would then throw.
            if (type == Weapon.WpType.CyborgChaingun)
                cyborgWeapon = weapon;

			weapons.Add(weapon);
		}

		// ================================= ConfigLoader.IParser implementaion ====

	} // class Weapons
}
