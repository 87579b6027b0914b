using UnityEngine;
using AlvoRo.BusinessLogic;
using System;

namespace AlvoRo.BusinessLogic {
	/// <summary>
	/// Holds named global values read as name/value rows from the "globalparams" table.
	/// </summary>
	public class GlobalParamsManager : Singleton< GlobalParamsManager >, IConfigParser {
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AlvoRo.BusinessLogic.GlobalParamsManager"/> class.
		/// </summary>
		public GlobalParamsManager() {
			// The key is set here in the constructor, unlike DifficultyManager, which sets it in
			// Init.
			InitTableKey( "globalparams" );
		}

		/// <summary>
		/// Gets the table key.
		/// </summary>
		/// <value>The table key.</value>
		public string TableKey { get; set; }

		/// <summary>
		/// Gets the heal terminal cost.
		/// </summary>
		/// <value>The heal terminal cost.</value>
		public int HealTerminalCost { get; private set; } 

		/// <summary>
		/// Inits the table key.
		/// </summary>
		/// <param name="key">Key.</param>
		public void InitTableKey(string key) {
			TableKey = key;
		}

		/// <summary>
		/// Parses the line.
		/// </summary>
		/// <param name="parsed">Parsed.</param>
		/// <param name="currentHeader">Current header.</param>
		public void ParseLine(string[] parsed, string currentHeader) {
			
			string 	param 		= parsed[0];
			// The value is converted before the name is checked, so any row with a non-integer
			// second column throws even if its name is unknown.
			int 	paramValue  = Convert.ToInt32( parsed[1] );

			// Unknown names are ignored; HealTerminalCost stays 0 until its row is read, and a
			// repeated row overwrites the earlier value.
			if ( param == "HealTerminalCost" ) {
				HealTerminalCost = paramValue;
			}
		}
		
	}
}
