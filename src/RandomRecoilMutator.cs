using UnityEngine;

/// <summary>
/// С шансом ApplyingChange выстрел толкает игрока в случайную сторону с силой до RecoilForce
/// </summary>
[CreateAssetMenu(fileName = "RandomRecoilMutator", menuName = "Scriptable Objects/Mutators/RandomRecoilMutator")]
public class RandomRecoilMutator : MutatorBase
{
    [field: SerializeField] public float ApplyingChange { get; set; }
    [field: SerializeField] public float RecoilForce { get; set; }

    public override void Apply()
    {
        GameManager.Instance.RandomRecoilMutator = this;
    }
}
