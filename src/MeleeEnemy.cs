/*
 * Enemy that chases the player while it sees them and hits them on a timer whenever a short ray
 * reaches them.
 */
using UnityEngine;
using DG.Tweening;

public class MeleeEnemy : BaseEnemy
{
    /// <summary>
    /// Holds the time after which the next hit may land, not a duration; at 1 the first hit waits
    /// until 1 s of game time.
    /// </summary>
    [SerializeField] protected float reloadTime = 1f;
    [SerializeField] protected float attackRange = 0.5f;
    [SerializeField] protected float fireRate = 1f;

    protected new void FixedUpdate()
    {
        base.FixedUpdate();

        if (CanSeePlayer())
        {
            MoveToPosition(target.position);
        }

        if (CanAttackPlayer())
        {
            TryAttack();
        }
    }

    private void TryAttack()
    {
        if (Time.time >= reloadTime && !isDeath)
        {
            player.Damage(damage);
            // fireRate 1 allows one hit per second.
            reloadTime = Time.time + 1f / fireRate;
        }
    }

    private bool CanAttackPlayer()
    {
        if (!target || isDeath)
            return false;

        Vector2 directionToTarget = target.position - transform.position;
        // The ray reaches only attackRange, and its first collider on visionMask must be the
        // player, so anything else in between prevents the hit.
        RaycastHit2D hit = Physics2D.Raycast(
            transform.position,
            directionToTarget.normalized,
            attackRange,
            visionMask
        );

        if (hit.collider != null && hit.collider.TryGetComponent<Player>(out _))
            return true;

        return false;
    }
}
