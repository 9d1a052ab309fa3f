/*
 * Twin-barrelled enemy weapon that each frame sits distanceFromUser from its enemy on the side
 * facing the player, turned toward them, and on Shoot fires one projectile from each of two fire
 * points.
 */
using UnityEngine;

public class BossWeapon : EnemyWeapon
{
    [Header("Fire Points")]
    [SerializeField] private Transform leftFirePoint;
    [SerializeField] private Transform rightFirePoint;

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
        // The weapon is placed on the enemy–player line and rotated so its x-axis points at the
        // player.
        transform.position = (Vector2)enemyTransform.position + direction * distanceFromUser;

        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    public override void Shoot()
    {
        ShootFromFirePoint(leftFirePoint);
        ShootFromFirePoint(rightFirePoint);
    }

    private void ShootFromFirePoint(Transform firePoint)
    {
        Debug.Log("ShootFromFirePoint");

        // Each shot is aimed from its own fire point, not the weapon centre, so both converge on
        // the player.
        Vector2 shootDirection = (targetTransform.position - firePoint.position).normalized;
        Projectile bullet = Instantiate(bulletPrefab, firePoint.position, Quaternion.identity);
        bullet.Fire(shootDirection, bulletSpeed);
    }
}
