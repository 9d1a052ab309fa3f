using UnityEngine;

/// <summary>
/// Каждый выстрел толкает игрока назад с силой Force
/// </summary>
[CreateAssetMenu(fileName = "StrongRecoilMutator", menuName = "Scriptable Objects/Mutators/StrongRecoilMutator")]
public class StrongRecoilMutator : MutatorBase
{
    [field: SerializeField] public float Force { get; set; }

    public override void Apply()
    {
        GameManager.Instance.StrongRecoilMutator = this;
    }
}
