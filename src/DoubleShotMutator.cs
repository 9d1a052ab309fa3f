using UnityEngine;

/// <summary>
/// Второй выстрел через 0.2 секунды после каждого
/// </summary>
[CreateAssetMenu(fileName = "DoubleShotMutator", menuName = "Scriptable Objects/Mutators/DoubleShotMutator")]
public class DoubleShotMutator : MutatorBase
{
    public override void Apply()
    {
        GameManager.Instance.DoubleShoot = true;
    }
}
