/*
 * Asset holding per-level settings: the enemy prefabs added, score needed, stat multipliers,
 * weapon size and spawn interval range.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MutationLevels", menuName = "Scriptable Objects/MutationLevels")]
public class MutationLevels : ScriptableObject
{
    [System.Serializable]
    public class LevelData
    {
        public int level;
        public BaseEnemy[] newEnemyPrefabs;
        public int scoreRequirements = 10;
        public float damageMultiplier = 1f;
        public float maxHealthMultiplier = 1f;
        public float weaponSizeMultiplier = 1f;
        public float minSpawnInterval = 2f;
        public float maxSpawnInterval = 3f;
    }
    
    [SerializeField] LevelData[] levels;

    public LevelData Get(int level)
    {
        // Levels are 1-based; values below 1 give the first entry and values above the count give
        // the last.
        level = Mathf.Clamp(level, 1, levels.Length);
        return levels[level - 1];
    }
}
