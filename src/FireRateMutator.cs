using UnityEngine;

/// <summary>
/// Меняет задержку между выстрелами: отрицательное значение стреляет чаще
/// </summary>
[CreateAssetMenu(fileName = "FireRateMutator", menuName = "Scriptable Objects/Mutators/FireRateMutator")]
public class FireRateMutator : MutatorBase
{
    [field: SerializeField] public float Value { get; set; } = -0.05f;

    public override void Apply()
    {
        PlayerWeapon.AddFireRate(Value);
    }
}
