using UnityEngine;

/// <summary>
/// Урон пуль CumulativeDamage и прибавка к их размеру CumulativeBulletScale
/// </summary>
[CreateAssetMenu(fileName = "IncreaseDamageMutator", menuName = "Scriptable Objects/Mutators/IncreaseDamageMutator")]
public class IncreaseDamageMutator : MutatorBase
{
    [field: SerializeField] public float CumulativeDamage { get; set; }
    [field: SerializeField] public float CumulativeBulletScale { get; set; }

    public override void Apply()
    {
        GameManager.Instance.IncreaseDamageMutator = this;
    }
}
