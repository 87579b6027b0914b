/*
 * Holds a level number with its health and damage modifiers; the values are set once in the
 * constructor and are read-only afterwards.
 */
namespace AlvoRo.BusinessLogic {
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
}
