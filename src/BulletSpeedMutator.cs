/*
 * Apply adds Value, 5 by default, to the bullet speed through PlayerWeapon.AddBulletSpeed.
 */
using UnityEngine;

/// <summary>
/// Увеличивает скорость снарядов
/// </summary>
[CreateAssetMenu(fileName = "BulletSpeedMutator", menuName = "Scriptable Objects/Mutators/BulletSpeedMutator")]
public class BulletSpeedMutator : MutatorBase
{
    [field: SerializeField] public float Value { get; set; } = 5f;

    public override void Apply()
    {
        PlayerWeapon.AddBulletSpeed(Value);
    }
}
