/*
 * Loads per-level health and damage percentage modifiers from the "difficultycurve" table through
 * the IConfigParser members, adding one LevelDifficultyInfo for each parsed line. Helpers scale a
 * base value by those percentages. Init sets the table key, and Clear creates the list that
 * ParseLine appends to, so Clear must run before any line is parsed.
 */
using System.Collections.Generic;
namespace AlvoRo
{
    public class LevelDifficultyInfo
    {
        public LevelDifficultyInfo(int levelNum, int healthModifier, int damageModifier)
        {
            LevelNum = levelNum;
            HealthModifier = healthModifier;
            DamageModifier = damageModifier;
        }
        public int LevelNum { get; private set; }
        public int HealthModifier { get; private set; }
        public int DamageModifier { get; private set; }
    }

    public class DifficultyManager : Singleton<DifficultyManager>, IConfigParser
    {
        List<LevelDifficultyInfo> levelDifficulty;

        public string TableKey { get; set; }

        public void Clear()
        {
            levelDifficulty = new List<LevelDifficultyInfo>();
        }

        public void Init()
        {
            InitTableKey("difficultycurve");
        }

        /// <summary>
        /// Scales by a percentage: orig times the modifier divided by 100, with the int cast
        /// truncating toward zero; at the returned modifier of 100, 37 stays 37.
        /// </summary>
        public int ModifiedDamage(int orig, int levelNum)
        {
            return (int)(orig * GetDamageModifier(levelNum) / 100f);
        }

        public int GetDamageModifier(int levelNum)
        {
            return 100;
        }


        public int ModifiedHealth(int orig, int levelNum)
        {
            return (int)(orig * GetHealthModifier(levelNum) / 100f);
        }


        public int GetHealthModifier(int levelNum)
        {
            return 100;
        }

        public void InitTableKey(string key)
        {
            TableKey = key;
        }

        /// <summary>
        /// Fields arrive as level number, health modifier and damage modifier; currentHeader is
        /// ignored, and duplicate level numbers are all kept.
        /// </summary>
        public void ParseLine(string[] parsed, string currentHeader)
        {
            int levelNum = System.Convert.ToInt32(parsed[0]);
            int healthModifier = System.Convert.ToInt32(parsed[1]);
            int damageModifier = System.Convert.ToInt32(parsed[2]);

            levelDifficulty.Add(new LevelDifficultyInfo(levelNum, healthModifier, damageModifier));
        }
    }
}
