/*
 * Jams the player's weapon on a cycle: via Repeat, every Interval seconds IsBroken turns true,
 * then Duration seconds later false, each step skipped while the player is inactive.
 */
using UnityEngine;

/// <summary>
/// Каждые Interval секунд оружие заклинивает на Duration секунд
/// </summary>
[CreateAssetMenu(fileName = "WeaponJamMutator", menuName = "Scriptable Objects/Mutators/WeaponJamMutator")]
public class WeaponJamMutator : MutatorBase
{
    [field: SerializeField] public float Interval { get; set; } = 8f;
    [field: SerializeField] public float Duration { get; set; } = 2f;

    public override void Apply()
    {
        Repeat(Interval, () => PlayerWeapon.IsBroken = true, Duration, () => PlayerWeapon.IsBroken = false);
    }
}
