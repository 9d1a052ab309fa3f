/*
 * Apply passes Value, 150 by default, to Player.Instance.SetMaxHealth.
 */
using UnityEngine;

/// <summary>
/// Новое максимальное здоровье игрока
/// </summary>
[CreateAssetMenu(fileName = "MaxHealthMutator", menuName = "Scriptable Objects/Mutators/MaxHealthMutator")]
public class MaxHealthMutator : MutatorBase
{
    [field: SerializeField] public float Value { get; set; } = 150f;

    public override void Apply()
    {
        Player.Instance.SetMaxHealth(Value);
    }
}
