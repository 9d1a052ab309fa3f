using UnityEngine;

/// <summary>
/// Убийство врага с шансом ApplyingChance лечит игрока на HealValue
/// </summary>
[CreateAssetMenu(fileName = "VampirismMutator", menuName = "Scriptable Objects/Mutators/VampirismMutator")]
public class VampirismMutator : MutatorBase
{
    [field: SerializeField] public float ApplyingChance { get; set; }
    [field: SerializeField] public float HealValue { get; set; }

    public override void Apply()
    {
        GameManager.Instance.VampirismMutator = this;
    }
}
