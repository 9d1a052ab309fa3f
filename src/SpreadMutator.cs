/*
 * Apply sets PlayerWeapon.MaxSpread to Value, 0.2 by default, replacing any earlier value instead
 * of adding to it.
 */
using UnityEngine;

/// <summary>
/// Разброс пуль
/// </summary>
[CreateAssetMenu(fileName = "SpreadMutator", menuName = "Scriptable Objects/Mutators/SpreadMutator")]
public class SpreadMutator : MutatorBase
{
    [field: SerializeField] public float Value { get; set; } = 0.2f;

    public override void Apply()
    {
        PlayerWeapon.MaxSpread = Value;
    }
}
