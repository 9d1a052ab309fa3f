/*
 * Apply passes Repeat an interval and a callback. The callback damages Player.Instance by Damage
 * and then raises the static OnDamaged event, so listeners run after the health has already
 * dropped.
 */
using System;
using UnityEngine;

/// <summary>
/// Каждые Interval секунд наносит игроку Damage урона
/// </summary>
[CreateAssetMenu(fileName = "HealthDegradationMutator", menuName = "Scriptable Objects/Mutators/HealthDegradationMutator")]
public class HealthDegradationMutator : MutatorBase
{
    /// <summary>
    /// Scenes sets Interval to 5 and Damage to 3 through the backing fields, replacing the default
    /// of 5 for Damage.
    /// </summary>
    [field: SerializeField] public float Interval { get; set; } = 5f;
    [field: SerializeField] public float Damage { get; set; } = 5f;

    public static event Action OnDamaged;

    public override void Apply()
    {
        Repeat(Interval, () =>
        {
            Player.Instance.Damage(Damage);
            OnDamaged?.Invoke();
        });
    }
}
