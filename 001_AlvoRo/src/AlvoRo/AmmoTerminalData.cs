/*
 * Holds, for each item type, an ammo amount and a credit cost read from the "ammoterminal" config
 * table. A parser calls Clear to create both dictionaries, then calls ParseLine once per row.
 */
using System;
using System.Collections.Generic;

namespace AlvoRo
{
  public class AmmoTerminalData : Singleton<AmmoTerminalData>, IConfigParser
  {
    public AmmoTerminalData()
    {
      InitTableKey("ammoterminal");
    }

    public string TableKey
    {
      get;
      set;
    }

    public Dictionary<IngameItem.ItType, int> AmmoValues
    {
      get;
      private set;
    }

    public Dictionary<IngameItem.ItType, int> AmmoCosts
    {
      get;
      private set;
    }

    public void Clear()
    {
      AmmoValues = new Dictionary<IngameItem.ItType, int>();
      AmmoCosts = new Dictionary<IngameItem.ItType, int>();
    }

    public void InitTableKey(string key)
    {
      TableKey = key;
    }

    /// <summary>
    /// Needs Clear to have run first, because both dictionaries start out null. Columns are item
    /// type name, value and cost. A name that is not an ItType member makes Enum.Parse throw, and a
    /// type seen twice makes Add throw.
    /// </summary>
    public void ParseLine(string[] parsed, string currentHeader)
    {
      IngameItem.ItType type = (IngameItem.ItType)Enum.Parse(typeof(IngameItem.ItType), parsed[0]);

      int value = Convert.ToInt32(parsed[1]);
      int cost = Convert.ToInt32(parsed[2]);

      AmmoValues.Add(type, value);
      AmmoCosts.Add(type, cost);
    }
  }
}
