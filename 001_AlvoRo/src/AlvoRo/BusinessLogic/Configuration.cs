using System.Collections.Generic;

using System;

namespace AlvoRo.BusinessLogic {
	/// <summary>
	/// Configuration.
	/// </summary>
	public class Configuration {
		
		/// <summary>
		/// Both dictionaries are readonly references but their contents change through the setters
		/// below.
		/// </summary>
		public readonly Dictionary<Preset.Type, int> presetUsageLimitations;
		public readonly Dictionary<Preset.Type, int> presetUsageRates;
        /// <summary>
        /// X is the minimum and Y the maximum volume; (0, 0) counts as unset and fails the check.
        /// </summary>
        public Pair<int, int> volumeLimit;

		/// <summary>
		/// Initializes a new instance of the <see cref="AlvoRo.BusinessLogic.Configuration"/> class.
		/// </summary>
		public Configuration () {
			presetUsageLimitations = new Dictionary<Preset.Type, int>();
			presetUsageRates = new Dictionary<Preset.Type, int> ();
            volumeLimit = new Pair<int, int>(0, 0);
        }

		/// <summary>
		/// Gets a value indicating whether this <see cref="AlvoRo.BusinessLogic.Configuration"/> is correctly configuried.
		/// </summary>
		/// <value><c>true</c> if is correctly configuried; otherwise, <c>false</c>.</value>
		public bool IsCorrectlyConfiguried {
			get {
				return CheckIsConfigurationCorrect();
			}
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="AlvoRo.BusinessLogic.Configuration"/> need ammo terminal.
		/// </summary>
		/// <value><c>true</c> if need ammo terminal; otherwise, <c>false</c>.</value>
		public bool NeedAmmoTerminal { get; private set; }

		/// <summary>
		/// Gets a value indicating whether this <see cref="AlvoRo.BusinessLogic.Configuration"/> need heal terminal.
		/// </summary>
		/// <value><c>true</c> if need heal terminal; otherwise, <c>false</c>.</value>
		public bool NeedHealTerminal { get; private set; }
		
		/// <summary>
		/// Sets the usage limitation.
		/// </summary>
		/// <returns>The usage limitation.</returns>
		/// <param name="type">Type.</param>
		/// <param name="limit">Limit.</param>
		public Configuration SetUsageLimitation(Preset.Type type, int limit) {
			
			// Repeated calls for one type overwrite rather than throw, so the count only grows
			// with new types.
			if ( presetUsageLimitations.ContainsKey(type) ) {
				presetUsageLimitations[type] = limit;
			} else {
				presetUsageLimitations.Add( type, limit );
			}
			
			// Returns this so setters can be chained.
			return this;
		}
		
		/// <summary>
		/// Sets the usage rate.
		/// </summary>
		/// <returns>The usage rate.</returns>
		/// <param name="type">Type.</param>
		/// <param name="rate">Rate.</param>
		public Configuration SetUsageRate(Preset.Type type, int rate) {
			
			if ( presetUsageRates.ContainsKey(type) ) {
				presetUsageRates[type] = rate;
			} else {
				presetUsageRates.Add( type, rate );
			}
			
			return this;
		}
		
		/// <summary>
		/// Sets the volume limit.
		/// </summary>
		/// <returns>The volume limit.</returns>
		/// <param name="min">Minimum.</param>
		/// <param name="max">Max.</param>
		public Configuration SetVolumeLimit(int min, int max) {
			// min and max are stored as given; nothing checks min <= max.
			volumeLimit.X = min;
			volumeLimit.Y = max;
			return this;
		}
		
		/// <summary>
		/// Sets the terminals.
		/// </summary>
		/// <param name="needAmmoTerminal">If set to <c>true</c> need ammo terminal.</param>
		/// <param name="needHealTerminal">If set to <c>true</c> need heal terminal.</param>
		public void SetTerminals(bool needAmmoTerminal, bool needHealTerminal) {
			NeedAmmoTerminal = needAmmoTerminal;
			NeedHealTerminal = needHealTerminal;
		}
		
		/// <summary>
		/// Checks the is configuration correct.
		/// </summary>
		/// <returns><c>true</c>, if is configuration correct was checked, <c>false</c> otherwise.</returns>
		private bool CheckIsConfigurationCorrect () {
			// Exactly three entries are required, so a fourth type makes the configuration
			// invalid, not just a missing one.
			bool has3UsageLimitations 	= presetUsageLimitations.Count == 3;
			bool has3UsageRates 		= presetUsageRates.Count == 3;
			// Only positivity is checked, not the order of the two bounds.
			bool correctVolumeLimit		= volumeLimit.X > 0 && volumeLimit.Y > 0;
			
			return has3UsageLimitations && has3UsageRates && correctVolumeLimit;
		}
		
	}
	
}
