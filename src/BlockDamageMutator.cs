using UnityEngine;

/// <summary>
/// Игрок блокирует удар с шансом BlockChance
/// </summary>
[CreateAssetMenu(fileName = "BlockDamageMutator", menuName = "Scriptable Objects/Mutators/BlockDamageMutator")]
public class BlockDamageMutator : MutatorBase
{
    [field: SerializeField] public float BlockChance { get; set; }

    public override void Apply()
    {
        GameManager.Instance.BlockDamageMutator = this;
    }
}
