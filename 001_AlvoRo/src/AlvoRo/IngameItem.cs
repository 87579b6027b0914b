/*
 * Describes a droppable item: its type and two drop chances. Static switches group item types into
 * broad kinds and map ammo item types to the ammo they give. GetItemTypeByAmmoType reverses that
 * ammo mapping by scanning the ItType enum.
 */
using System;
namespace AlvoRo
{
  public class IngameItem
  {
    public enum ItKind
    {
      None,
      Ammo,
      Credits,
      Dna,
      Medkit
    }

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
      Dna1,
      Dna2,
      Goldbox,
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

    public IngameItem(ItType type, int expDropChance, int victoryDropChance)
    {
      Type = type;
      ExplorationDropChance = expDropChance;
      VictoryDropChance = victoryDropChance;
    }

    public ItType Type
    {
      get;
      private set;
    }

    public int ExplorationDropChance
    {
      get;
      private set;
    }

    public int VictoryDropChance
    {
      get;
      private set;
    }

    /// <summary>
    /// Any type not listed falls through to ItKind.None, for example None and Goldbox.
    /// ItType.Medkit and ItKind.Medkit are separate enums, so Stimulator, Medpack and Medkit items
    /// all map to kind Medkit.
    /// </summary>
    public static ItKind GetItemKind(ItType type)
    {
      switch (type)
      {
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

        case ItType.Dna1:
        case ItType.Dna2:
          return ItKind.Dna;

        case ItType.Stimulator:
        case ItType.Medpack:
        case ItType.Medkit:
          return ItKind.Medkit;
      }

      return ItKind.None;
    }

    /// <summary>
    /// Each of the six ammo item types maps to a distinct ammo type. AmmoType.Melee has no item, so
    /// no item type maps to it.
    /// </summary>
    public static AmmoType GetAmmoTypeByItType(ItType itType)
    {
      switch (itType)
      {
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

    public AmmoType GetAmmoType()
    {
      return GetAmmoTypeByItType(Type);
    }

    /// <summary>
    /// Scans ItType in declaration order and returns the first match. Rocket gives RocketSingle.
    /// AmmoType.None matches ItType.None at once, because None is declared first. Melee matches
    /// nothing, so the loop ends and the method returns ItType.None.
    /// </summary>
    public static ItType GetItemTypeByAmmoType(AmmoType ammoType)
    {
      foreach (ItType type in Enum.GetValues(typeof(ItType)))
      {
        if (ammoType == GetAmmoTypeByItType(type))
        {
          return type;
        }
      }

      return ItType.None;
    }
  }
}
