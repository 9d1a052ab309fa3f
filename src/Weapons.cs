/*
 * Asset listing weapon sprites by level; Get is 1-based and clamps to 1..count, so out-of-range
 * levels give the first or last sprite.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Weapons", menuName = "Scriptable Objects/Weapons")]
public class Weapons : ScriptableObject
{
    [SerializeField] Sprite[] weapons;

    public Sprite Get(int level)
    {
        level = Mathf.Clamp(level, 1, weapons.Length);
        return weapons[level - 1];
    }
}
