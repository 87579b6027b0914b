using System;
using UnityEngine;

namespace AlvoRo.BusinessLogic
{
	/// <summary>
	/// Weapon is a class which is represents a gun which player can use to shoot monsters. Each weapon has some parameters like cover, damage, ammo capacity, chance to hit and so on
	/// </summary>
	public class Weapon
	{
		public enum WpType
		{
			ScoutAxe,
			DeltaScoutAxe,
			TrooperAxe,
			CommandosAxe,
			HellStrikerAxe,
			MedicAxe,
			SniperAxe,
			DeltasquadAxe,
			Chainsaw1,
			Chainsaw2,
			Chainsaw3,
			Chainsaw4,
			Pistol1,
			Pistol2,
			Pistol3,
			Pistol4,
			Shotgun1,
			Shotgun2,
			Shotgun3,
			Shotgun4,
			Rifle1,
			Rifle2,
			Rifle3,
			Rifle4,
			Plasmagun1,
			Plasmagun2,
			Plasmagun3,
			Plasmagun4,
			Chaingun1,
			Chaingun2,
			Chaingun3,
			Chaingun4,
			RocketLauncher1,
			RocketLauncher2,
			RocketLauncher3,
			RocketLauncher4,
			Bfg1,
			Bfg2,
			Bfg3,
			Bfg4,
			SniperRifle1,
			SniperRifle2,
			SniperRifle3,
			SniperRifle4,
			CyborgChaingun
		}

		public enum CoverType
		{
			Single,
			ThreeTargets,
			Area,
			TwoTargets,
		}

		/// <summary>
		/// Init weapon with different parameters. 
		/// </summary>
		public Weapon(WpType type, IngameItem.AmmoType ammoType, CoverType coverType, int dmg, int ammo,
			int miss, int crit, float modifier, int sellPrice)
		{
			Type = type;
			AmmoType = ammoType;
			Damage = dmg;
			AmmoCapacity = ammo;
			MissChance = miss;
			
			CritChance = crit;
			CritModifier = modifier;
			Cover = coverType;
			SellPrice = sellPrice;
		}

		/// <summary>
		/// "true" if the weapon is axe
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
		/// <summary>
		/// "true" if weapon is Chaingun 
		/// </summary>
		public static bool IsChaingun(WpType type)
		{
			switch (type)
			{
			case WpType.Chaingun4:
			case WpType.Chaingun3:
			case WpType.Chaingun2:
			case WpType.Chaingun1:
			case WpType.CyborgChaingun:
				return true;
			default:
				return false;
			}
		}
		/// <summary>
		/// "true" if the weapon is ShotGun
		/// </summary>
		public static bool IsShotgun(WpType type)
		{
			switch (type)
			{
			case WpType.Shotgun4:
			case WpType.Shotgun3:
			case WpType.Shotgun2:
			case WpType.Shotgun1:
				return true;
			default:
				return false;
			}
		}
		
		/// <summary>
		/// Returns this weapons type
		/// </summary>
		public WpType Type { get; private set; }
		
		/// <summary>
		///  Returns ammunition type 
		/// </summary>
		public IngameItem.AmmoType AmmoType { get; private set; }
		
		/// <summary>
		///  Returns weapons's cover type. Weapons can have single cover like axes, three target cover, area cover used by shotguns, or two taget cover which weapons won't have, but can be used by player's skills.
		/// </summary>
		public CoverType Cover { get; private set; }
		
		/// <summary>
		///   Damage, is specifies how many hp weapon can take off from monster. It can be normal or critical.
		/// </summary>
		public int Damage { get; private set; }
		
		
		/// <summary>
		///   Ammo capacity specifies how many shots can player do with this weapon 
		/// </summary>
		public int AmmoCapacity { get; private set; }
		
		/// <summary>
		///  " true" if weapon has endless ammo
		/// </summary>
		public bool EndlessAmmo
		{
			get { return AmmoCapacity == -1; }
		}
		
		/// <summary>
		///  " Miss Chance" is a chance that the player will miss his shot.
		/// </summary>
		public int MissChance { get; private set; }
		
		/// <summary>
		///   " Crit Chance"  is a chance that weapon will take monster off more hp than normal hit.
		/// </summary>
		public int CritChance { get; private set; }
		
		/// <summary>
		/// " CritModifier" how many times weapon get more hp by critical hit
		/// </summary>
		public float CritModifier { get; private set; }
		
		/// <summary>
		/// Sell price is a price of weapon. When user take to much ammo during rise the are some additional ammo.Player can sell additonal ammo in shop for money.
		/// </summary>
		public int SellPrice { get; private set; }
	}
}
