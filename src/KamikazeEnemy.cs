/*
 * Enemy that rushes straight at the player while it sees them and, on touching the player, deals
 * its damage and then kills itself through its own Damage call.
 */
using DG.Tweening;
using UnityEngine;

public class KamikazeEnemy : BaseEnemy
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (isDeath)
            return;

        if (other.TryGetComponent<Player>(out _))
        {
            player.Damage(damage);
            // The large self-damage goes through the normal damage and death path, so it has no
            // effect while this enemy is invulnerable.
            Damage(1000f);

            if (AudioManager.Instanse != null)
            {
                AudioManager.Instanse.Play(Sound.Explosion, audioSource);
            }
        }
    }

    /// <summary>
    /// Hides BaseEnemy.FixedUpdate; the base call still tracks the last seen position and moves
    /// there when the player is hidden.
    /// </summary>
    protected new void FixedUpdate()
    {
        base.FixedUpdate();
        if (CanSeePlayer())
        {
            MoveToPosition(target.position);
        }
    }
}
