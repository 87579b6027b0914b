/*
 * Runs one-off data migration scripts in ascending DataVersion order and stores the last applied
 * version in PlayerPrefs, so each script runs once per install. Each Run call handles only one
 * priority. If two scripts share a DataVersion, the constructor logs an error and Run does
 * nothing.
 */
namespace AlvoRo {
    using System.Collections.Generic;
    using UnityEngine;
    using System.Linq;

    public class DataUpdateScriptsExecutor {
        bool isInit;

        const string DataVersionKey = "DataUpdateScriptsExecutor.DataVersion";

        public int DataVersion {
            get {
                // Defaults to 0 when nothing is stored, so every registered script with a higher
                // version is pending.
                return PlayerPrefs.GetInt (DataVersionKey, 0);
            }
            private set {
                PlayerPrefs.SetInt (DataVersionKey, value);
            }
        }

        List<IDataUpdateScript> baseDataUpdateScripts;

        public DataUpdateScriptsExecutor () {
            isInit = true;

            if (!FillAndCheckUpdateScripts ()) {
                Debug.LogError ("DataUpdateScriptsExecutor: invalid update scripts");
                isInit = false;
            }
        }

        public void Run (int priority) {
            if (!isInit) {
                return;
            }

            int dataVersion = DataVersion;

            // Only scripts newer than the stored version are kept, so a script with a lower
            // version than one already applied under another priority is skipped for good.
            IEnumerable<IDataUpdateScript> updateScripts = from script in baseDataUpdateScripts
                where script.DataVersion > dataVersion && script.Priority == priority
                orderby script.DataVersion
                select script;

            foreach (IDataUpdateScript updateScript in updateScripts) {
                updateScript.Run ();
                // Saving after each script keeps earlier progress if a later script throws; with
                // stored version 2 and scripts 3 and 4, the saved version goes to 3 and then 4.
                DataVersion = updateScript.DataVersion;
            }
        }

        bool FillAndCheckUpdateScripts () {
            baseDataUpdateScripts = new List<IDataUpdateScript>{
                new DataUpdateScripts._3SoundSettingsTransfer(),
                new DataUpdateScripts._4AchievementsFix(),
            };

            foreach (IDataUpdateScript script in baseDataUpdateScripts) {
                // Compares every pair, so any repeated version fails the check.
                IDataUpdateScript scriptWithSameVersion = baseDataUpdateScripts.FirstOrDefault (s => s != script && s.DataVersion == script.DataVersion);

                if (scriptWithSameVersion != null) {
                    Debug.LogErrorFormat ("DataUpdateScriptsExecutor: there are two update scripts with same DataVersion {0}: {1} and {2}", script.DataVersion, script, scriptWithSameVersion);
                    return false;
                }
            }

            return true;
        }
    }
}
