/*
 * Base for ranged enemies. At Start it finds its EnemyWeapon among its children, and it keeps
 * itself within a distance band from the player. It tells whether the shot line is free of
 * obstacles, while subclasses decide when to fire.
 */
using DG.Tweening;
using UnityEngine;

public class ShootingEnemy : BaseEnemy
{
    [SerializeField] protected Transform firePoint;
    [SerializeField] protected float fireRate = 1f;
    [SerializeField] protected float reloadTime = 2f;
    [SerializeField] protected float stoppingDistance = 7f;
    [SerializeField] protected float shootDistance = 7f;

    protected EnemyWeapon weapon;

    /// <summary>
    /// Hides BaseEnemy.Start; base.Start runs first so the player, rigidbody and level scaling are
    /// in place.
    /// </summary>
    private void Start()
    {
        base.Start();
        weapon = GetComponentInChildren<EnemyWeapon>();
    }

    protected bool CanShootAtPlayer()
    {
        if (!target || isDeath)
            return false;

        Vector2 directionToTarget = target.position - transform.position;
        RaycastHit2D hit = Physics2D.Raycast(
            transform.position,
            directionToTarget.normalized,
            shootDistance,
            obstacleMask
        );

        // Shooting is allowed unless a non-player collider on obstacleMask is hit first within
        // shootDistance; hitting nothing counts as a clear shot.
        if (hit.collider != null && !hit.collider.TryGetComponent<Player>(out _))
            return false;

        return true;
    }

    protected void MoveToShootingPosition()
    {
        if (!target || isDeath)
            return;

        float distanceToPlayer = Vector2.Distance(rb.position, target.position);
        // Holds a direction, not a position; zero means stay put.
        Vector2 targetPosition = Vector2.zero;

        // With stoppingDistance 7 the enemy approaches beyond 7, retreats under 5 and stops in
        // between.
        if (distanceToPlayer > stoppingDistance)
        {
            targetPosition = (target.position - transform.position).normalized;
        }
        else if (distanceToPlayer < stoppingDistance - 2f)
        {
            targetPosition = (transform.position - target.position).normalized;
        }

        rb.linearVelocity = targetPosition * moveSpeed;

        // The Move clip is requested only while moving; repeated requests do not restart it.
        if (frameAnimator != null && targetPosition != Vector2.zero)
        {
            frameAnimator.PlayAnimation("Move");
        }
    }
}
