using UnityEngine;

/// <summary>
/// Каждые Interval секунд стреляет в ближайшего врага в радиусе Radius
/// </summary>
[CreateAssetMenu(fileName = "AutoShotMutator", menuName = "Scriptable Objects/Mutators/AutoShotMutator")]
public class AutoShotMutator : MutatorBase
{
    [field: SerializeField] public float Interval { get; set; } = 2f;
    [field: SerializeField] public float Radius { get; set; } = 8f;

    public override void Apply()
    {
        Repeat(Interval, () => PlayerWeapon.ShootNearestEnemy(Radius));
    }
}
