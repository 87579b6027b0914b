using UnityEngine;
using System;
using System.Collections.Generic;

namespace AlvoRo.BusinessLogic {
	
	/// <summary>
	/// Holds the per-raid difficulty curve, one row per bracket, in file order; the lookups assume
	/// rows sorted by ascending LevelNum.
	/// </summary>
	public class DifficultyManager : Singleton<DifficultyManager>, IConfigParser {
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AlvoRo.BusinessLogic.DifficultyManager"/> class.
		/// </summary>
		public DifficultyManager() {

		}

		/// <summary>
		/// Gets the table key.
		/// </summary>
		/// <value>The table key.</value>
		public string TableKey { get; set; }

		/// <summary>
		/// Init this instance.
		/// </summary>
		public void Init() {
			// Init replaces the list, so calling it again drops every row parsed so far.
			levelDifficulty = new List<LevelDifficultyInfo>();
			InitTableKey( "difficultycurve" );
		}
		
		/// <summary>
		/// Modifieds the damage.
		/// </summary>
		/// <returns>The damage.</returns>
		/// <param name="orig">Orig.</param>
		public int ModifiedDamage( int orig ) {
			// The modifier is a percentage: orig 40 with modifier 150 gives 60; the cast truncates
			// toward zero, so 7 at 50 gives 3.
			return (int)(orig * GetDamageModifier() / 100.0f);
		}

		/// <summary>
		/// Gets the damage modifier.
		/// </summary>
		/// <returns>The damage modifier.</returns>
		public int GetDamageModifier() {
			// Each row covers raids above the previous row's LevelNum up to its own; rows with
			// LevelNum 5 and 10 put raid 7 in the second bracket.
			int curRaidId = PlayerProgressManager.Instance.CurrentRaidId;
			for (int i = 0; i < levelDifficulty.Count; ++i ) {
				
				if ( i == 0 ) {
					// The first row also covers every raid at or below its own LevelNum, including
					// zero and negatives.
					if ( curRaidId <= levelDifficulty[i].LevelNum ) {
						return levelDifficulty[i].DamageModifier;
					}
				}

				if ( i > 0 ) {
					if ( curRaidId > levelDifficulty[i-1].LevelNum
					    && curRaidId <= levelDifficulty[i].LevelNum ) {
						return levelDifficulty[i].DamageModifier;
					}
				}
			}

			// A raid beyond the last row, or an empty table, yields 0, which scales every value to
			// zero.
			return 0;
		}

		/// <summary>
		/// Modifieds the health.
		/// </summary>
		/// <returns>The health.</returns>
		/// <param name="orig">Orig.</param>
		public int ModifiedHealth( int orig ) {
			return (int)(orig * GetHealthModifier () / 100.0f);
		}

		/// <summary>
		/// Gets the health modifier.
		/// </summary>
		/// <returns>The health modifier.</returns>
		public int GetHealthModifier() {
			// Same bracket search as GetDamageModifier; keep the two in step.
			int curRaidId = PlayerProgressManager.Instance.CurrentRaidId;
			for (int i = 0; i < levelDifficulty.Count; ++i ) {
				
				if ( i == 0 ) {
					if ( curRaidId <= levelDifficulty[i].LevelNum ) {
						return levelDifficulty[i].HealthModifier;
					}
				}
				
				if ( i > 0 ) {
					if ( curRaidId > levelDifficulty[i-1].LevelNum
					    && curRaidId <= levelDifficulty[i].LevelNum ) {
						return levelDifficulty[i].HealthModifier;
					}
				}
			}
			
			// Past the last bracket health scales to 0, as damage does.
			return 0;
		}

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
			
			// Columns are raid id, damage percent, health percent; Convert.ToInt32 throws on
			// non-numeric text and short rows throw IndexOutOfRangeException.
			int raidId 		  = Convert.ToInt32( parsed[0] );
			int damageModifier =  Convert.ToInt32( parsed[1] );
			int healthModifier = Convert.ToInt32(parsed[2]);
			
			//add to stash
			levelDifficulty.Add(new LevelDifficultyInfo(raidId, damageModifier, healthModifier));
			
		}

		/// <summary>
		/// The level difficulty.
		/// </summary>
		private List<LevelDifficultyInfo> 	levelDifficulty;
	}
}
