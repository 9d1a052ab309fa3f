/*
 * Apply turns on the dash of the player held in Player.Instance.
 */
using UnityEngine;

/// <summary>
/// Открывает рывок игрока
/// </summary>
[CreateAssetMenu(fileName = "DashMutator", menuName = "Scriptable Objects/Mutators/DashMutator")]
public class DashMutator : MutatorBase
{
    public override void Apply()
    {
        Player.Instance.DashAvailable = true;
    }
}
