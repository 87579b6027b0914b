/*
 * Loads weapon and mercenary definitions from JSON text resources and groups the entries by their
 * enum "Id", keeping file order within each group. loadWeapons must run before
 * GetWeaponByTypeAndLevel, which treats position in a group as level and builds a Weapon from that
 * entry's string fields. loadMercs fills the public mercenary table, which callers read directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Boomlagoon.JSON;

namespace AlvoRo
{
  [Serializable]
  public class ConfigLoaderNew : Singleton<ConfigLoaderNew>
  {
    public ConfigLoaderNew()
    {

    }

    void Start()
    {

    }

    void Update()
    {
      Debug.Log("update");
    }

    /// <summary>
    /// Returns 0 when the text is not a valid integer, so missing or malformed numeric fields
    /// become 0 instead of throwing.
    /// </summary>
    public int stringToInt(string str)
    {
      int num = 0;
      int.TryParse(str, out num);

      return num;
    }

    JSONObject weaponsJson;
    /// <summary>
    /// For each weapon type, the JSON entries in the order they appear in the file; index i holds
    /// level i + 1.
    /// </summary>
    SortedDictionary<Weapon.WpType, List<JSONObject>> jsonObjectsByWeaponType;

    JSONObject mercJson;
    public SortedDictionary<Mercenarie.MercType, List<JSONObject>> jsonObjectsByMercType;

    /// <summary>
    /// Returns null when no resource has that name; otherwise the whole text is parsed as one JSON
    /// object.
    /// </summary>
    public JSONObject loadAbstract(string assetName)
    {
			TextAsset abstractAsset = Resources.Load(assetName) as TextAsset;
      if (abstractAsset == null)
      {
        return null;
      }

      return JSONObject.Parse(abstractAsset.text);
    }

    public void loadWeapons()
    {
      weaponsJson = loadAbstract("Weapons");

      JSONArray weaponsArray = weaponsJson.GetArray("weapons");
      jsonObjectsByWeaponType = new SortedDictionary<Weapon.WpType, List<JSONObject>>();

      for (int i = 0; i < weaponsArray.Length; ++i)
      {
        JSONObject weaponJson = weaponsArray[i].Obj;
        // Enum.Parse throws if the Id is not a name in WpType, which stops the whole load.
        Weapon.WpType wpType = (Weapon.WpType)Enum.Parse(typeof(Weapon.WpType), weaponJson.GetString("Id"));

        if (!jsonObjectsByWeaponType.ContainsKey(wpType))
        {
          jsonObjectsByWeaponType[wpType] = new List<JSONObject>();
        }
        jsonObjectsByWeaponType[wpType].Add(weaponJson);
      }
    }

    public Weapon GetWeaponByTypeAndLevel(Weapon.WpType wpType, int level)
    {
      // Level 0 means no weapon; otherwise level 3 reads index 2, the third entry listed for that
      // type.
      if(level == 0) {
        return null;
      }

      JSONObject weaponJson = jsonObjectsByWeaponType[wpType][level - 1];

      // Both enum fields are parsed by name and throw on an unknown value, while the numeric
      // fields below fall back to 0.
      IngameItem.AmmoType ammoType = (IngameItem.AmmoType)Enum.Parse(typeof(IngameItem.AmmoType), weaponJson.GetString("AmmoType"));
      Weapon.CoverType coverType = (Weapon.CoverType)Enum.Parse(typeof(Weapon.CoverType), weaponJson.GetString("CoverType"));

      int damage = stringToInt( weaponJson.GetString("damage") );
      int ammoCapacity = stringToInt( weaponJson.GetString("ammoCapacity") );
      int missChance = stringToInt( weaponJson.GetString("missChance") );
      int critChance = stringToInt( weaponJson.GetString("critChance") );
      int critModifier = stringToInt( weaponJson.GetString("critModifier") );

      int bulletsPerShot = stringToInt( weaponJson.GetString("bullets_per_shot") );
      int upgradeQuantity = stringToInt( weaponJson.GetString("upgrade_cards_quantity") );
      int upgradePrice = stringToInt( weaponJson.GetString("upgrade_price") );

      Weapon wp = new Weapon(wpType, ammoType, coverType, damage, ammoCapacity, missChance, critChance, critModifier, level, bulletsPerShot, upgradeQuantity, upgradePrice);
      return wp;
    }

    public void loadMercs()
    {
      mercJson = loadAbstract("Mercenaries");

      JSONArray mercArray = mercJson.GetArray("mercenaries");
      Debug.Log("json mercenaries count = " + mercArray.Length);

      // The table is rebuilt on every call, so loading again replaces the earlier groups instead
      // of appending duplicates.
      jsonObjectsByMercType = new SortedDictionary<Mercenarie.MercType, List<JSONObject>>();

      for (int i = 0; i < mercArray.Length; ++i)
      {
        JSONObject mercJson = mercArray[i].Obj;
        Mercenarie.MercType mercType = (Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), mercJson.GetString("Id"));

        if (!jsonObjectsByMercType.ContainsKey(mercType))
        {
          jsonObjectsByMercType[mercType] = new List<JSONObject>();
        }
        jsonObjectsByMercType[mercType].Add(mercJson);
      }
    }
  }
}
