/*
 * Holds settings that callers build through chained setters: usage limits and rates for each
 * Preset.Type, a min/max volume pair and two terminal flags. IsCorrectlyConfiguried recomputes
 * validity on every read, so it always reflects the latest setter calls.
 */
using System.Collections.Generic;
namespace AlvoRo
{
    public class Configuration
    {
        public readonly Dictionary<Preset.Type, int> presetUsageLimitations;
        public readonly Dictionary<Preset.Type, int> presetUsageRates;
        /// <summary>
        /// X holds the minimum and Y the maximum; both start at 0, which the validity check treats
        /// as unset.
        /// </summary>
        public Pair<int, int> volumeLimit;

        public Configuration()
        {
            presetUsageLimitations = new Dictionary<Preset.Type, int>();
            presetUsageRates = new Dictionary<Preset.Type, int>();
            volumeLimit = new Pair<int, int>(0, 0);
        }

        public bool NeedAmmoTerminal { get; private set; }
        public bool NeedHealTerminal { get; private set; }

        public bool IsCorrectlyConfiguried
        {
            get
            {
                return CheckIsConfigurationCorrect();
            }
        }

        /// <summary>
        /// Adds or overwrites the limit for one type and returns the same instance so calls can
        /// chain; SetUsageRate follows the same pattern.
        /// </summary>
        public Configuration SetUsageLimitation(Preset.Type type, int limit)
        {
            if (presetUsageLimitations.ContainsKey(type))
            {
                presetUsageLimitations[type] = limit;
            }
            else
            {
                presetUsageLimitations.Add(type, limit);
            }
            return this;
        }

        public Configuration SetUsageRate(Preset.Type type, int rate)
        {
            if (presetUsageRates.ContainsKey(type))
            {
                presetUsageRates[type] = rate;
            }
            else
            {
                presetUsageRates.Add(type, rate);
            }
            return this;
        }

        public Configuration SetVolumeLimit(int min, int max)
        {
            volumeLimit.X = min;
            volumeLimit.Y = max;
            return this;
        }

        /// <summary>
        /// Returns void, unlike the other setters, so it can only end a chain.
        /// </summary>
        public void SetTerminals(bool needAmmoTerminal, bool needHealTerminal)
        {
            NeedAmmoTerminal = needAmmoTerminal;
            NeedHealTerminal = needHealTerminal;
        }

        private bool CheckIsConfigurationCorrect()
        {
            // Valid only when each table holds exactly three entries and both volume bounds are
            // above zero; for example, SetVolumeLimit(0, 10) keeps it false.
            bool isUsageLimitationsTableFull = presetUsageLimitations.Count == 3;
            bool isUsageRatesTableFull = presetUsageRates.Count == 3;
            bool isVolumeLimitSet = volumeLimit.X > 0 && volumeLimit.Y > 0;

            return isUsageLimitationsTableFull && isUsageRatesTableFull && isVolumeLimitSet;
        }
    }
}
