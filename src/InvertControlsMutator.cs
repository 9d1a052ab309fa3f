/*
 * Apply passes Repeat an interval and a callback that sets the player's InvertControl and raises
 * OnInverted. It also passes Duration and a second callback that sets InvertControl back to false.
 * OnInverted is static, so it reports on every instance of this mutator.
 */
using System;
using UnityEngine;

/// <summary>
/// Каждые Interval секунд инвертирует управление игрока на Duration секунд
/// </summary>
[CreateAssetMenu(fileName = "InvertControlsMutator", menuName = "Scriptable Objects/Mutators/InvertControlsMutator")]
public class InvertControlsMutator : MutatorBase
{
    [field: SerializeField] public float Interval { get; set; } = 10f;
    [field: SerializeField] public float Duration { get; set; } = 3f;

    public static event Action OnInverted;

    public override void Apply()
    {
        Repeat(Interval, () =>
        {
            Player.Instance.InvertControl = true;
            OnInverted?.Invoke();
        }, Duration, () => Player.Instance.InvertControl = false);
    }
}
