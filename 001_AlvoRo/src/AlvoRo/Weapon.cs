/*
 * Defines a weapon's fixed stats and the list of weapon types, with static helpers that group
 * types into axes, chainguns and shotguns. The constructor sets every stat once; only Level can be
 * written afterwards.
 */
using System;

namespace AlvoRo
{
	public class Weapon
	{
		/// <summary>
		/// Config rows refer to these names as text, so renaming one breaks parsing. RaidData keys
		/// ammo by WpType in a SortedDictionary, so reordering values changes iteration order.
		/// </summary>
		public enum WpType
		{
			// Melee
			ScoutAxe,
			DeltaScoutAxe,
			TrooperAxe,
			CommandosAxe,
			HellStrikerAxe,
			MedicAxe,
			SniperAxe,
			DeltasquadAxe,
			// End Melee
			
			Chainsaw1,
			Pistol1,
			Rifle1,
			Shotgun1,
			Chaingun1,
			RocketLauncher1,
			SniperRifle1,
			Plasmagun1,
			Bfg1,
			
			Chainsaw2,
			Pistol2,
			Rifle2,
			Shotgun2,
			Chaingun2,
			RocketLauncher2,
			SniperRifle2,
			Plasmagun2,
			Bfg2,
			
			Chainsaw3,
			Pistol3,
			Rifle3,
			Shotgun3,
			Chaingun3,
			RocketLauncher3,
			SniperRifle3,
			Plasmagun3,
			Bfg3,
			
			Chainsaw4,
			Pistol4,
			Rifle4,
			Shotgun4,
			Chaingun4,
			RocketLauncher4,
			SniperRifle4,
			Plasmagun4,
			Bfg4,
			
			CyborgChaingun
		}

		public enum CoverType
		{
			Single = 1,
			TwoTargets = 2,
			ThreeTargets = 3, 
			Area = 4
		}
		
		/// <summary>
		/// BulletsPerShot is at least 1, so 0 or -2 become 1. CyborgChaingun always gets 4,
		/// whatever is passed.
		/// </summary>
		public Weapon(WpType type, IngameItem.AmmoType ammoType, CoverType coverType , int dmg, int ammo,
		              int miss, int crit, float modifier, int level = 1,
		              int bulletsPerShot = 1, int upgradeCardsQuantity = 10, int upgradePrice = 1000)
		{
			Type = type;
			AmmoType = ammoType;

			Damage = dmg;
			AmmoCapacity = ammo;
			
			MissChance = miss;
			CritChance = crit;
			CritModifier = modifier;

			Cover = coverType;
			Level = level;
			BulletsPerShot = Math.Max(1,bulletsPerShot);

			if (type == WpType.CyborgChaingun)
			{
				BulletsPerShot = 4;
			}
			
			UpgradeCardsQuantity = upgradeCardsQuantity;
			UpgradePrice = upgradePrice;
		}

		public WpType Type { get; private set;}
		public IngameItem.AmmoType AmmoType { get; private set; }

		public CoverType Cover { get; private set; }

       public int Damage { get; private set; }		
	   public int AmmoCapacity { get; private set; }
       /// <summary>
       /// A negative AmmoCapacity marks a weapon that never runs out. RaidData then skips its ammo
       /// check for the active weapon.
       /// </summary>
       public bool EndlessAmmo { get { return AmmoCapacity < 0; } }

       public int MissChance { get; private set; }		
	   public int CritChance { get; private set; }		
	   public float CritModifier { get; private set; }		

	    public int Level { get; set; }
		public int BulletsPerShot { get; private set;  }
		public int UpgradeCardsQuantity { get; private set; }
		public int UpgradePrice { get; private set; }
		
		/// <summary>
		/// Lists the eight melee types by hand, so a new axe added to the enum must be added here
		/// as well.
		/// </summary>
		public static bool IsAxe(WpType type)
		{
			return
				type == WpType.ScoutAxe ||
				type == WpType.DeltaScoutAxe ||
				type == WpType.TrooperAxe ||
				type == WpType.CommandosAxe ||
				type == WpType.HellStrikerAxe ||
				type == WpType.MedicAxe ||
				type == WpType.SniperAxe ||
				type == WpType.DeltasquadAxe;
		}
		
		public static bool IsChaingun(WpType type)
		{
			// Also counts CyborgChaingun as a chaingun.
			return type == WpType.Chaingun1 || type == WpType.Chaingun2 || type == WpType.Chaingun3 || type == WpType.Chaingun4 || type == WpType.CyborgChaingun;
		}
		
		public static bool IsShotgun(WpType type)
		{
			return type == WpType.Shotgun1 || type == WpType.Shotgun2 || type == WpType.Shotgun3 || type == WpType.Shotgun4;
		}	

	    /// <summary>
	    /// Joins every stat with single spaces, with enums shown by name. Cover comes after the
	    /// crit values, unlike in the constructor's parameter order.
	    /// </summary>
	    public override string ToString()
	    {
		    return this.Type + " " + 
		    			this.AmmoType + " " + 
		    			this.Damage + " " + 
		    			this.AmmoCapacity + " " + 
		    			this.MissChance + " " + 
		    			this.CritChance + " " + this.CritModifier + " " + 
		    			this.Cover + " " + this.Level + " " + 
		    			this.BulletsPerShot + " " + 
		    			this.UpgradeCardsQuantity + " " + 
		    			this.UpgradePrice;
	    }
	}
}
