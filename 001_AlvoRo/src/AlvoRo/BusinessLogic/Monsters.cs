/*
 * Holds the monster catalogue read from a config table, plus two player-progress lists of monster
 * types, unlocked and viewed, stored in PlayerPrefs. Init must run before anything else, ParseLine
 * included, because it creates every collection; it then loads both saved lists. ParseLine fills
 * the catalogue and the double-shell pairs one table row at a time. Unlock and MakeMonsterViewed
 * write their whole list back after a change, as space-separated enum integers encrypted through
 * B64X. The random pickers index these lists with Unity's integer Random.Range, whose upper bound
 * is exclusive.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace AlvoRo.BusinessLogic
{
    public class Monsters : Singleton<Monsters>, IConfigParser
    {
        public string TableKey { get; set; }
        /// <summary>
        /// Shared by both save and both load methods; it must match the key in use when existing
        /// saves were written.
        /// </summary>
        private const string EncriptionPassword = "ENCRYPTION_KEY_PLACEHOLDER";

        private List<Monster> monsters;
        /// <summary>
        /// Unlock only adds types not yet present; stored under "Monsters.data".
        /// </summary>
        private List<Monster.MnType> unlockedMonsters;
        /// <summary>
        /// Stored under "Monsters.data2".
        /// </summary>
        private List<Monster.MnType> viewedMonsters;

        /// <summary>
        /// Filled from rows whose header contains "doubleshell" and maps each listed type to its
        /// paired type.
        /// </summary>
        private Dictionary<Monster.MnType, Monster.MnType> doubleShellInfo;

        /// <summary>
        /// Load runs before LoadViewedMonsters, but each reads its own PlayerPrefs key.
        /// </summary>
        public void Init()
        {
            monsters = new List<Monster>();
            unlockedMonsters = new List<Monster.MnType>();
            viewedMonsters = new List<Monster.MnType>();
            doubleShellInfo = new Dictionary<Monster.MnType, Monster.MnType>();
            InitTableKey("monsters");
            Load();
            LoadViewedMonsters();
        }

        public IEnumerable<Monster> GetAll()
        {
            return monsters;
        }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }

        public bool IsMonsterViewed(Monster.MnType monster)
        {
            return viewedMonsters.Contains(monster);
        }

        /// <summary>
        /// The whole viewed list is written out after each addition.
        /// </summary>
        public void MakeMonsterViewed(Monster.MnType monster)
        {
            viewedMonsters.Add(monster);
            SaveViewedMonsters();
        }

        /// <summary>
        /// None is ignored, and a type that is already unlocked skips both the add and the
        /// PlayerPrefs write.
        /// </summary>
        public void Unlock(Monster.MnType monster)
        {
            if (monster == Monster.MnType.None) return;
            if (!unlockedMonsters.Contains(monster))
            {
                unlockedMonsters.Add(monster);
                Save();
            }
        }

        /// <summary>
        /// Each newly unlocked type saves on its own, so three locked monsters cause three writes.
        /// </summary>
        public void UnlockAll()
        {
            foreach (Monster monster in monsters)
                if (IsMonsterLocked(monster.Type))
                    Unlock(monster.Type);
        }

        public IEnumerable<Monster.MnType> GetAllUnlocked()
        {
            return unlockedMonsters;
        }

        public int GetAllUnlockedCount()
        {
            return unlockedMonsters.Count;
        }

        /// <summary>
        /// With 5 unlocked types the index falls in 0..4; an empty list makes the indexing throw.
        /// </summary>
        public Monster.MnType GetRandomUnlockedMonster()
        {
            return unlockedMonsters[Random.Range(0, unlockedMonsters.Count)];
        }

        public Monster.MnType GetRandomMonster()
        {
            return monsters[Random.Range(0, monsters.Count)].Type;
        }

        public bool IsMonsterLocked(Monster.MnType monster)
        {
            return !unlockedMonsters.Contains(monster);
        }

        /// <summary>
        /// At least one unlocked type must be missing from exept, or filtered stays empty and
        /// indexing it throws.
        /// </summary>
        public Monster.MnType GetRandomUnlockedMonsterWithout(List<Monster.MnType> exept)
        {
            var filtered = new List<Monster.MnType>();

            foreach (Monster.MnType monster in unlockedMonsters)
                if (!exept.Contains(monster)) filtered.Add(monster);

            return filtered[Random.Range(0, filtered.Count)];
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type that has no doubleshell row.
        /// </summary>
        public Monster.MnType GetDoubleShell(Monster.MnType monster)
        {
            return doubleShellInfo[monster];
        }

        public Monster.MnType GetRandomSlime()
        {
            var monsterList = new List<Monster.MnType>
            {
                Monster.MnType.SlimeBlue,
                Monster.MnType.SlimeGreen,
                Monster.MnType.SlimeRed,
            };

            return monsterList[Random.Range(0, monsterList.Count)];
        }

        /// <summary>
        /// Other rows are type, minHp, maxHp, minDmg, maxDmg, abilities. Enum.Parse throws on
        /// unknown names and Convert.ToInt32 throws on non-numeric text, so one bad row stops the
        /// parse.
        /// </summary>
        public void ParseLine(string[] parsed, string currentHeader)
        {
            if (currentHeader.Contains("doubleshell"))
            {
                var key = (Monster.MnType)System.Enum.Parse(typeof(Monster.MnType), parsed[0]);
                var val = (Monster.MnType)System.Enum.Parse(typeof(Monster.MnType), parsed[1]);
                // Dictionary.Add throws if the same key appears twice.
                doubleShellInfo.Add(key, val);
                return;
            }

            var type = (Monster.MnType)System.Enum.Parse(typeof(Monster.MnType), parsed[0]);
            var minHp = System.Convert.ToInt32(parsed[1]);
            var maxHp = System.Convert.ToInt32(parsed[2]);
            var minDmg = System.Convert.ToInt32(parsed[3]);
            var maxDmg = System.Convert.ToInt32(parsed[4]);
            var abilities = new List<Monster.AbilityType>();

            // "none" means no abilities; otherwise names are space-separated, so "A B" yields two
            // abilities.
            if (parsed[5] != "none")
            {
                var splitted = parsed[5].Split(' ');
                foreach (string s in splitted)
                {
                    abilities.Add((Monster.AbilityType)System.Enum.Parse(typeof(Monster.AbilityType), s));
                }
            }

            this.monsters.Add(new Monster(type, minHp, maxHp, minDmg, maxDmg, abilities));
        }


        private void Save()
        {
            // Types whose enum values are 3 and 7 become "3 7" before encryption.
            var monsterStr = string.Join(" ", unlockedMonsters.Select(l => ((int) l).ToString()).ToArray());
            PlayerPrefs.SetString("Monsters.data", B64X.Encrypt(monsterStr, EncriptionPassword));
        }

        private void SaveViewedMonsters()
        {
            var monsterStr = string.Join(" ", viewedMonsters.Select(l => ((int) l).ToString()).ToArray());
            PlayerPrefs.SetString("Monsters.data2", B64X.Encrypt(monsterStr, EncriptionPassword));
        }

        private void Load()
        {
            string saveStr = PlayerPrefs.GetString("Monsters.data", string.Empty);
            string encryptedSaveStr = saveStr;
            // With no save yet, the starting set is used without being written; it is first stored
            // at the next Unlock that changes the list.
            if (string.IsNullOrEmpty(saveStr))
            {
                unlockedMonsters.Add(Monster.MnType.Ghoul);
                unlockedMonsters.Add(Monster.MnType.Spider);
                unlockedMonsters.Add(Monster.MnType.Zombie);
                unlockedMonsters.Add(Monster.MnType.Spider);
                unlockedMonsters.Add(Monster.MnType.Ghost);
                unlockedMonsters.Add(Monster.MnType.Maggot);
                return;
            }
            saveStr = B64X.Decrypt(encryptedSaveStr, EncriptionPassword);
            // This reverses Save: split on spaces, parse each int, cast to the enum. The cast does
            // not check that the value is a defined member.
            unlockedMonsters.AddRange(saveStr.Split(' ').Select(l => (Monster.MnType)System.Convert.ToInt32(l)).ToArray());
        }

        private void LoadViewedMonsters()
        {
            string saveStr = PlayerPrefs.GetString("Monsters.data2", string.Empty);
            string encryptedSaveStr = saveStr;
            // No saved string means no monster has been viewed.
            if (string.IsNullOrEmpty(saveStr))
                return;
            saveStr = B64X.Decrypt(encryptedSaveStr, EncriptionPassword);
            viewedMonsters.AddRange(saveStr.Split(' ').Select(l => (Monster.MnType)System.Convert.ToInt32(l)).ToArray());
        }
    }
}
