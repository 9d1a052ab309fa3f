/*
 * Enemy gun that each frame places itself around its owner at distanceFromUser, turned toward the
 * player. On Shoot it spawns a projectile at firePoint aimed at the player. The player is taken
 * from Player.Instance at Start, so it must exist by then.
 */
using DG.Tweening;
using UnityEngine;

public class EnemyWeapon : MonoBehaviour
{
    [SerializeField] protected Projectile bulletPrefab;
    [SerializeField] protected Transform firePoint;
    [SerializeField] protected float bulletSpeed = 10f;
    [SerializeField] protected Transform enemyTransform;
    [SerializeField] protected float distanceFromUser = 0.3f;

    protected Player player;
    protected Transform targetTransform;

    private void Start()
    {
        player = Player.Instance;
        targetTransform = player.transform;
    }

    private void Update()
    {
        RotateAndMove();
    }

    private void RotateAndMove()
    {
        Vector2 direction = ((Vector2)targetTransform.position - (Vector2)enemyTransform.position).normalized;
        // Kept on the enemy–player line so the gun always sits on the side facing the player.
        transform.position = (Vector2)enemyTransform.position + direction * distanceFromUser;

        // Atan2 gives the direction's angle from the +x axis, so the weapon's x-axis points at the
        // player.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    public virtual void Shoot()
    {
        Vector2 shootDirection = (targetTransform.position - firePoint.position).normalized;
        // The bullet spawns unrotated; its motion comes only from the velocity Fire sets.
        Projectile bullet = Instantiate(bulletPrefab, firePoint.position, Quaternion.identity);
        bullet.Fire(shootDirection, bulletSpeed);
    }
}
