/*
 * Stores an amount and a price for each item type from the "ammoterminal" table. ParseLine takes
 * one row per call: field 0 names an IngameItem.ItType, field 1 goes into AmmoValues and field 2
 * goes into AmmoCosts.
 */
using System;
using System.Collections.Generic;

namespace AlvoRo.BusinessLogic
{
	public class AmmoTerminalData : Singleton<AmmoTerminalData>, IConfigParser
	{
		public AmmoTerminalData()
		{
            this.AmmoValues = new Dictionary<IngameItem.ItType, int>();
            this.AmmoCosts = new Dictionary<IngameItem.ItType, int>();
			this.InitTableKey("ammoterminal");
		}
		
		#region IConfigParser implementation
		public string TableKey { get; set; }
        public Dictionary<IngameItem.ItType, int> AmmoValues { get; private set; }
        public Dictionary<IngameItem.ItType, int> AmmoCosts { get; private set; }

		public void InitTableKey (string key)
		{
			this.TableKey = key;
		}

		public void ParseLine (string[] parsed, string currentHeader)
		{
            var type = (IngameItem.ItType)Enum.Parse (typeof(IngameItem.ItType), parsed [0]);
            var value = Convert.ToInt32 (parsed [1]);
            var cost = Convert.ToInt32 (parsed [2]);

            // Dictionary.Add throws if a type appears in more than one row. An unknown type name
            // makes Enum.Parse throw before either dictionary is touched.
            this.AmmoValues.Add (type, value);
            this.AmmoCosts.Add (type, cost);
		}
		#endregion
	}
}
