/*
 * Holds one Weapon per WpType at the level GlobalInventory reports, built once in Init after
 * ConfigLoaderNew loads the weapon config. The list is a snapshot: Get, GetAll and getWeapons read
 * it, while getWeaponCheckingLevel asks the config again and so reflects level changes made after
 * Init.
 */
using System;
using System.Linq;
using AlvoRo;
using System.Collections.Generic;
using UnityEngine;

public class WeaponsNew : Singleton<WeaponsNew>
{
    private List<Weapon> weapons;

    public WeaponsNew()
    {
        
    }

    public void Init()
    {
        Debug.Log("<color=green>init weapons</color>");
        weapons = new List<Weapon>();
        ConfigLoaderNew.Instance.loadWeapons();
        Debug.Log("новый конфиг оружия готов");
        fillAllWeapons ();
    }

    private void fillAllWeapons(){
        // Adds one entry per enum value, in declaration order.
        foreach (Weapon.WpType type in Enum.GetValues(typeof(Weapon.WpType))){
            Weapon weap = ConfigLoaderNew.Instance.GetWeaponByTypeAndLevel(type, GlobalInventory.Instance.getCurrentLevelForWeaponType(type));
            weapons.Add (weap);
        }
        Debug.Log ("заполнено все оружие " + weapons.Count);
    }

    public IEnumerable<Weapon> GetAll()
    {
        return weapons;
    }

    public Weapon Get(Weapon.WpType weaponType)
    {
        // Single throws if no weapon, or more than one, has this type.
        return weapons.Single(w => w.Type == weaponType);
    }

    public Weapon getWeaponCheckingLevel(Weapon.WpType weaponType)
    {
        return ConfigLoaderNew.Instance.GetWeaponByTypeAndLevel(weaponType, GlobalInventory.Instance.getCurrentLevelForWeaponType(weaponType));
    }

    public Weapon GetCyborgWeapon()
    {
        // First throws if the list has no CyborgChaingun.
        return getWeapons().First(w => w.Type == Weapon.WpType.CyborgChaingun);
    }

    public List<Weapon> getWeapons()
    {
        return weapons;
    }

}
