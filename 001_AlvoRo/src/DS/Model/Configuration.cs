using System.Collections.Generic;

namespace DS.Model {
    /// <summary>
    /// Game configuration with common parameters.
    /// </summary>
    public class Configuration {
        /// <summary>
        /// Preset usage rates on outage.
        /// </summary>
        public readonly Dictionary<Preset.Type, int> presetUsageRates;

        /// <summary>
        /// Preset usage limitations by time (amount of action when impossibe to use further).
        /// </summary>
        public readonly Dictionary<Preset.Type, int> presetUsageLimitations;

        /// <summary>
        /// Limitations on the amount using of presets to recover lost volume.
        /// </summary>
        public Pair<int, int> volumeLimit;

        /// <summary>
        /// Create configuration object.
        /// </summary>
        public Configuration() {
            // All three fields start empty or zero, so a fresh configuration reports
            // IsCorrectlyConfiguried as false until every setter has been used.
            this.presetUsageLimitations = new Dictionary<Preset.Type, int>();
            this.presetUsageRates = new Dictionary<Preset.Type, int>();
            this.volumeLimit = new Pair<int, int>(0, 0);
        }

        /// <summary>
        /// Whether the correct configuration file.
        /// </summary>
        public bool IsCorrectlyConfiguried {
            get { return this.CheckIsConfigurationCorrect(); }
        }

        /// <summary>
        /// Sets the usage limitations.
        /// </summary>
        /// <param name="type">Controller type.</param>
        /// <param name="limit">Limit usage value.</param>
        public Configuration SetUsageLimitation(Preset.Type type, int limit) {
            // Setting the same type twice overwrites the earlier value rather than adding a second
            // entry, which keeps the count check meaningful.
            if (this.presetUsageLimitations.ContainsKey(type)) {
                this.presetUsageLimitations[type] = limit;

            } else {
                this.presetUsageLimitations.Add(type, limit);
            }

            // Returns this so setters can be chained.
            return this;
        }

        /// <summary>
        /// Sets the usage rate for the controller type.
        /// </summary>
        /// <param name="type">Controller type</param>
        /// <param name="rate">Rate usage value.</param>
        public Configuration SetUsageRate(Preset.Type type, int rate) {
            if (this.presetUsageRates.ContainsKey(type)) {
                this.presetUsageRates[type] = rate;

            } else {
                this.presetUsageRates.Add(type, rate);
            }

            return this;
        }

        /// <summary>
        /// Sets the volume limitation (recovery) when using replacement preset.
        /// </summary>
        /// <param name="min">Minimal volume.</param>
        /// <param name="max">Maximal volume.</param>
        public Configuration SetVolumeLimit(int min, int max) {
            // The pair is changed in place; no check makes min at most max.
            this.volumeLimit.X = min;
            this.volumeLimit.Y = max;
            return this;
        }

        /// <summary>
        /// Checks if this configuration file is standart.
        /// </summary>
        /// <returns>True if all parameters are exist.</returns>
        private bool CheckIsConfigurationCorrect() {
            // Exactly three entries are expected in each dictionary; a configuration with more or
            // fewer types is reported as incorrect.
            bool isUsageLimitationChildrenExist = this.presetUsageLimitations.Count == 3;
            bool isUsageRateChildrenExist = this.presetUsageRates.Count == 3;
            // Both bounds must be positive, so a volume limit of zero on either side counts as
            // unset.
            bool isVolumeLimitChildrenExist = (this.volumeLimit.X > 0 && this.volumeLimit.Y > 0);
            return isUsageLimitationChildrenExist && isUsageRateChildrenExist && isVolumeLimitChildrenExist;
        }
    }
}
