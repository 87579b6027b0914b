/*
 * Loads purchasable offers from the "offers" config table and looks them up later. For each row,
 * ParseLine reads the id, mercenary type, in-app key and USD price. It then turns a
 * space-separated reward column into credits, experience, one ammo type with its count and a list
 * of weapon counts, and appends the finished OfferInfo to offerInfos. Clear must run before the
 * first ParseLine, because Clear is the only place offerInfos is created. Both lookups scan the
 * list in row order and return the first match, or a default OfferInfo whose weaponsCounts is
 * null.
 */
using System;
using System.Collections.Generic;
using AlvoRo;
using AlvoRo.BusinessLogic;
using UnityEngine;

namespace AlvoRo
{
    public class Offers : Singleton<Offers>, IConfigParser
    {
        /// <summary>
        /// This is a value type, so lookups hand back copies, and editing a returned offer leaves
        /// the entry in offerInfos unchanged.
        /// </summary>
        public struct OfferInfo
        {
            public int id;
            public Mercenarie.MercType mercType;
            public String inapp;

            public int credits;

            /// <summary>
            /// Only one ammo reward fits here; if a row lists several ammo names, the last one
            /// parsed wins.
            /// </summary>
            public IngameItem.AmmoType ammoType;
            public int ammoCount;

            public int exp;

            public List<Pair<Weapon.WpType, int>> weaponsCounts;

            public int USD;
        }

        public List<OfferInfo> offerInfos;

        public void Clear()
        {
            offerInfos = new List<OfferInfo>();
        }

        public Offers()
        {
            InitTableKey("offers");
        }

        public string TableKey { get; set; }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }


        public void ParseLine(string[] parsed, string currentHeader)
        {
            // Columns used are 0 id, 1 mercenary type, 2 in-app key, 4 USD and 5 rewards; column 3
            // is skipped. Convert.ToInt32 and Enum.Parse throw on text that is not a number or a
            // known MercType name.
            int id = Convert.ToInt32(parsed[0]);
            var mercType = (Mercenarie.MercType) Enum.Parse(typeof(Mercenarie.MercType), parsed[1]);
            var inapp = parsed[2];
            var USD = Convert.ToInt32(parsed[4]);

            var rewards = new List<Pair<int, String>>();
            string[] splitted = parsed[5].Split(' ');
            // Tokens are read as name/count pairs, so "Credits 500 Exp 20" gives (500, "Credits")
            // and (20, "Exp"). Stopping at Length - 1 drops a trailing name that has no count.
            for (int i = 0; i < splitted.Length - 1; i += 2)
            {
                Pair<int, String> rew = new Pair<int, string>(Convert.ToInt32(splitted[i + 1]), splitted[i]);
                rewards.Add(rew);
            }

            var offer = new OfferInfo();
            offer.id = id;
            offer.mercType = mercType;
            offer.mercType = mercType;
            offer.inapp = inapp;
            offer.USD = USD;

            offer.weaponsCounts = new List<Pair<Weapon.WpType, int>>();

            foreach (var reward in rewards)
            {

                // Credits and Exp need exact, case-sensitive names, and a repeated name overwrites
                // the earlier amount.
                if (reward.Y == "Credits")
                {
                    offer.credits = reward.X;
                    continue;
                }
                if (reward.Y == "Exp")
                {
                    offer.exp = reward.X;
                    continue;
                }

                // Ammo names are compared case-insensitively against every AmmoType value, and the
                // weapon check below still runs for the same name.
                foreach (var ammo in Enum.GetValues(typeof(IngameItem.AmmoType)))
                {
                    if (ammo.ToString().ToLower().Equals(reward.Y.ToLower()))
                    {
                        offer.ammoType = (IngameItem.AmmoType) ammo;
                        offer.ammoCount = reward.X;
                        continue;
                    }
                }

                // Weapon names must match a WpType name exactly, and each match adds its own
                // entry, so a weapon listed twice appears twice.
                if (Enum.IsDefined(typeof(Weapon.WpType), reward.Y))
                {
                    offer.weaponsCounts.Add(new Pair<Weapon.WpType, int>((Weapon.WpType) Enum.Parse(typeof(Weapon.WpType), reward.Y), reward.X));
                }
            }

            offerInfos.Add(offer);
        }


        public OfferInfo GetOfferInfoByMercType(Mercenarie.MercType type)
        {
            foreach (OfferInfo offer in offerInfos)
                if (type == offer.mercType)
                    return offer;
            return new OfferInfo();
        }

        /// <summary>
        /// False for empty or "n/a", and for any value without the "talrinix" substring.
        /// </summary>
        public static bool isPresented(string data)
        {
            if (data == string.Empty)
                return false;
            if (data == "n/a")
                return false;
            if (!(data.Contains("talrinix")))
                return false;
            return true;
        }

        public OfferInfo GetOfferByInapp(string inapp)
        {
            foreach (var offerInfo in offerInfos)
                if (inapp == offerInfo.inapp)
                    return offerInfo;
            return new OfferInfo();
        }
    }
}
