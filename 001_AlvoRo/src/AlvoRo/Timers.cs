/*
 * Tracks per-mercenary death and unlock times, plus global speed-up and double-experience start
 * times, and persists them in PlayerPrefs as DateTime.ToBinary numbers. Init must run first,
 * because it creates the dictionaries and loads every stored value that the accessors read.
 * Respawn is judged by comparing the time since death with the mercenary's RespawnTime, and
 * cacheUpTimeNow pulls death times back while a speed-up runs, which brings respawns forward.
 * Unlock times drive a 24-hour "fresh" window. Values that were never stored load as
 * DateTime.MinValue, which several methods treat as "not set".
 */
using AlvoRo;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace AlvoRo
{
    public class Timers : Singleton<Timers>
    {
        /// <summary>
        /// Sets the length of the fresh window used by IsFreshlyUnlocked and timeLeftFresh;
        /// boostUpSeconds below is 14400 s, four hours, shared by speed-up and double experience.
        /// </summary>
        public static int specialOfferHours = 24;
        public static int boostUpSeconds = 4 * 60 * 60;

        /// <summary>
        /// A mercenary with no key here has no recorded death and counts as alive.
        /// </summary>
        private Dictionary<Mercenarie.MercType, DateTime> lastDeathTimes;
        private Dictionary<Mercenarie.MercType, DateTime> unlockTimes;
        private Dictionary<Mercenarie.MercType, DateTime> speedUpTimes;


        public DateTime speedUpTimeGlobal;
        public DateTime doubleExpTimeGlobal;
        public DateTime lastSpeedUpCacheTimeGlobal;
        public Timers()
        {
        }

        public void Init()
        {
            lastDeathTimes = new Dictionary<Mercenarie.MercType, DateTime>();
            unlockTimes = new Dictionary<Mercenarie.MercType, DateTime>();
            speedUpTimes = new Dictionary<Mercenarie.MercType, DateTime>();

            LoadLives();
            LoadUnlocks();
            LoadSpeedUpTime();
            LoadLastSpeedUpCacheTime();
            LoadDoubleExpTime();
        }


        public DateTime? lastDeathTime(Mercenarie.MercType type)
        {
            if (lastDeathTimes.ContainsKey(type))
                return lastDeathTimes[type];
            return null;
        }
        public void setLastDeathTime(Mercenarie.MercType type, DateTime time)
        {
            // Every write saves the whole dictionary to PlayerPrefs.
            lastDeathTimes[type] = time;
            SaveLives();
        }
        /// <summary>
        /// Unlike lastDeathTime, which returns null, this returns DateTime.MinValue when no death
        /// is stored.
        /// </summary>
        public DateTime getLastDeathTime(Mercenarie.MercType type)
        {
            if (lastDeathTimes.ContainsKey(type))
                return lastDeathTimes[type];
            return DateTime.MinValue;
        }


        public DateTime? unlockTime(Mercenarie.MercType type)
        {
            if (unlockTimes.ContainsKey(type))
                return unlockTimes[type];
            return null;
        }

        public void setUnlockTime(Mercenarie.MercType type, DateTime time)
        {
            Debug.Log(type + " setUnlockTime " + time);
            unlockTimes[type] = time;
            SaveUnlocks();
        }

        public void LoadLives () {
			LoadTemplate("Timers.deathTimes", lastDeathTimes);
		}

		public void SaveLives () {
			SaveTemplate("Timers.deathTimes",lastDeathTimes);
		}

		public void LoadUnlocks () {
			LoadTemplate("Timers.unlockTimes",unlockTimes);
		}

		public void SaveUnlocks () {
			SaveTemplate("Timers.unlockTimes",unlockTimes);
		}
        public void LoadSpeedUpTimes()
        {
            LoadTemplate("Timers.speedUpTimes", lastDeathTimes);
        }

        public void SaveSpeedUpTimes()
        {
            SaveTemplate("Timers.speedUpTimes", lastDeathTimes);
        }

        public void setDoubleExpStartTime(DateTime time)
        {
            doubleExpTimeGlobal = time;
            PlayerPrefs.SetString("Timers.doubleExpTime", time.ToBinary().ToString());
        }

        void LoadDoubleExpTime()
        {
            doubleExpTimeGlobal = loadTimePref("Timers.doubleExpTime");
        }

        /// <summary>
        /// Seconds left in the four-hour double-experience window, negative once it has ended; a
        /// start one hour ago gives 14400 - 3600 = 10800.
        /// </summary>
        public int doubleExpTimeLeft
        {
            get
            {
                var span = DateTime.Now - doubleExpTimeGlobal;
                return boostUpSeconds - (int)span.TotalSeconds;
            }
        }

        public void setSpeedUpStartTime(DateTime time)
        {
            speedUpTimeGlobal = time;
            PlayerPrefs.SetString("Timers.speedUpTime", time.ToBinary().ToString());
            // Also opens the cache window at the boost start, so cacheUpTimeNow only counts time
            // after it.
            setLastSpeedUpCacheTime(time);
        }
        public void setLastSpeedUpCacheTime(DateTime time)
        {
            lastSpeedUpCacheTimeGlobal = time;
            PlayerPrefs.SetString("Timers.lastSpeedUpCacheTime", time.ToBinary().ToString());
        }

        void LoadSpeedUpTime()
        {
            speedUpTimeGlobal = loadTimePref("Timers.speedUpTime");
        }

        void LoadLastSpeedUpCacheTime()
        {
            lastSpeedUpCacheTimeGlobal = loadTimePref("Timers.lastSpeedUpCacheTime");
            Debug.Log("Timers.lastSpeedUpCacheTime = " + lastSpeedUpCacheTimeGlobal);
        }



        public static DateTime loadTimePref(string key)
        {
            string lifes = PlayerPrefs.GetString(key, string.Empty);
            if (lifes.Equals(string.Empty))
            {
                return DateTime.MinValue;
            }
            else
            {
                var res = dateFromString(lifes);
                Debug.Log(key + " " + res);
                return res;
            }
        }

        /// <summary>
        /// The string holds a DateTime.ToBinary value rather than a count of seconds, and
        /// Convert.ToInt64 throws on non-numeric text.
        /// </summary>
        public static DateTime dateFromString(string dateString)
        {
            long seconds = Convert.ToInt64(dateString);
            DateTime lastDeath = DateTime.FromBinary(seconds);
            return lastDeath;
        }


        public int speedTimeLeft
        {
            get
            {
                var span = DateTime.Now - speedUpTimeGlobal;
                return boostUpSeconds - (int)span.TotalSeconds;
            }
        }

        /// <summary>
        /// Moves every death time back by the time spent since the last cache call, capped at the
        /// part of it that the boost covered, so respawns come sooner.
        /// </summary>
        public void cacheUpTimeNow()
        {
            var totalSpan = DateTime.Now - lastSpeedUpCacheTimeGlobal;

            double totalSeconds = totalSpan.TotalSeconds;

            var boostEnd = DateWithTimeSpan(speedUpTimeGlobal, TimeSpan.FromSeconds(boostUpSeconds));
            // A speed-up that was never started leaves speedUpTimeGlobal at MinValue and the limit
            // at 0, so nothing moves.
            var limitedSpanSeconds = speedUpTimeGlobal == DateTime.MinValue ? 0 : (boostEnd - lastSpeedUpCacheTimeGlobal).TotalSeconds;
            // Example: 300 s since last cache but the boost ended 120 s after it moves deaths back
            // only 120 s.
            if (totalSeconds > limitedSpanSeconds)
            {
                totalSeconds = limitedSpanSeconds;
            }
            if (totalSeconds <= 0)
                return;
            if(totalSeconds > 10)
                Debug.Log("<color=white>cacheUpTimeNow " + totalSeconds + "</color>  lastDeathTimes.Keys  "+ lastDeathTimes.Keys.Count);

            // The snapshot lets setLastDeathTime write into the dictionary while the loop runs.
            var keys = lastDeathTimes.ToArray();

            foreach (var deathTime in keys)
            {
                var type = deathTime.Key;

                var time = lastDeathTimes[type];
                // MinValue entries are skipped, since they mean no real death time.
                if (time != DateTime.MinValue)
                {
                    time = DateWithTimeSpan(time, TimeSpan.FromSeconds(-totalSeconds));
                    setLastDeathTime(type, time);
                }
            }
            // Resets the window, so the next call counts only time from now.
            setLastSpeedUpCacheTime(DateTime.Now);
            SaveLives();
        }

        public bool isMercAlive(Mercenarie.MercType type)
        {
            return secondsTillRespawn(type) <= 0;
        }

        public int secondsTillRespawn(Mercenarie.MercType type)
        {
            var deathTime = lastDeathTime(type);
            // With no recorded death this returns -1, which isMercAlive reads as alive.
            if (!deathTime.HasValue)
                return -1;
            var merc = Mercenaries.Instance.getCurrentMercenarieByType(type);

            var span = DateTime.Now - deathTime.Value;

            // With RespawnTime 600 and a death 200 s ago this gives 400; zero or below means the
            // mercenary has respawned.
            return merc.RespawnTime - (int)span.TotalSeconds;
        }

        public bool IsFreshlyUnlocked(Mercenarie.MercType type)
        {
            var time = unlockTime(type);
            if (!time.HasValue)
                return false;
            var ellapsedSpan = DateTime.Now - time.Value;
            // Math.Abs makes an unlock time up to 24 hours in the future count as fresh too.
            if (Math.Abs(ellapsedSpan.TotalHours) < specialOfferHours)
            {
                return true;
            }
            return false;
        }

        public TimeSpan timeElapsedSinceUnlock(Mercenarie.MercType type)
        {
            var time = unlockTime(type);
            if (time.HasValue)
            {
                var timeSpan = DateTime.Now - time.Value;
                return timeSpan;
            }
            // Returns -1 tick when no unlock is recorded, and timeLeftFresh then yields 24 hours
            // plus one tick.
            return new TimeSpan(-1);
        }

        public TimeSpan timeLeftFresh(Mercenarie.MercType type)
        {
            TimeSpan span = TimeSpan.FromHours(specialOfferHours) - timeElapsedSinceUnlock(type);
            return span;
        }

        #region SAVING LOADING VALUES
        public void LoadTemplate(string loadString, Dictionary<Mercenarie.MercType, DateTime> dic)
        {
            string lifes = PlayerPrefs.GetString(loadString, string.Empty);
            if (lifes.Equals(string.Empty))
            {
                return;
            }
            else
            {
                // Each stored entry is a type name, a colon, the ToBinary number and a slash, and
                // RemoveEmptyEntries drops the empty piece after the final slash.
                var perMercs = lifes.Split(new string[] { "/" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var s in perMercs)
                {
                    var perMerc = s.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

                    // Enum.Parse throws on a name that is not in MercType. Loaded entries
                    // overwrite matching keys, but keys absent from the string stay as they were.
                    Mercenarie.MercType type = (Mercenarie.MercType)Enum.Parse(typeof(Mercenarie.MercType), perMerc[0]);
                    long seconds = Convert.ToInt64(perMerc[1]);

                    DateTime time = DateTime.FromBinary(seconds);
                    Debug.Log (type + " " + time);
                    dic[type] = time;
                }
            }
        }

        public void SaveTemplate(string saveString, Dictionary<Mercenarie.MercType, DateTime> dic)
        {
            string valuesString = string.Empty;
            // Rebuilds the string from the whole dictionary, replacing the previously stored
            // value.
            foreach (var type in dic.Keys)
            {
                valuesString += type + ":" + (Convert.ToInt64(dic[type].ToBinary())) + "/";
            }
            PlayerPrefs.SetString(saveString, valuesString);
        }
        #endregion

        public static DateTime DateWithTimeSpan(DateTime source, TimeSpan value)
        {
            // Clamps to MaxValue or MinValue instead of letting DateTime addition throw when the
            // result is out of range.
            if (value.Ticks > 0)
            {
                var spanToMax = DateTime.MaxValue - source;
                if (value.Ticks > spanToMax.Ticks)
                    return DateTime.MaxValue;
            }
            else
            {
                var spanToMax = source - DateTime.MinValue;
                // Negating TimeSpan.MinValue would overflow, so MaxValue stands in for its size;
                // for example, 60 s subtracted from a source 10 s after MinValue gives MinValue.
                var negValue = (value == TimeSpan.MinValue) ? TimeSpan.MaxValue : -value;
                if (negValue.Ticks > spanToMax.Ticks)
                    return DateTime.MinValue;
            }
            return source + value;
        }


        public void StartCloningSpeedUp()
        {
            Timers.Instance.setSpeedUpStartTime(DateTime.Now);
            // Stops every coroutine on SharedPanel, not only an earlier speed-up check, then
            // starts checkSpeedUpTimer by name.
            SharedPanel.Instance.StopAllCoroutines();
            SharedPanel.Instance.StartCoroutine("checkSpeedUpTimer");
        }
    }
}
