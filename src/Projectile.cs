/*
 * Bullet moved by its Rigidbody2D. Fire sets its velocity, and it damages and pushes back whatever
 * Damagable it hits. It is destroyed on its first collision or after lifeTime seconds.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    [SerializeField] private Rigidbody2D rb;

    [SerializeField] private float lifeTime = 3f;
    [SerializeField] private float damage = 10f;
    [SerializeField] private string targetTag = "Damagable"; 
    [SerializeField] private float impactForce = 100f;
    Vector2 _direction;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    public void Fire(Vector2 direction, float speed)
    {
        // The direction is kept for the knockback push on impact.
        _direction = direction;
        rb.linearVelocity = direction * speed;
    }

    /// <summary>
    /// Lets the shooter replace the damage before the bullet hits.
    /// </summary>
    public void SetDamage(float damage) => this.damage = damage;

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.TryGetComponent<Damagable>(out var damagable))
        {
            damagable.Damage(damage);

            if (collision.gameObject.TryGetComponent<Rigidbody2D>(out var otherRB))
                otherRB.AddForce(_direction * impactForce);
        }

        // Destroyed on any collision, whether or not the other object took damage.
        Destroy(gameObject);
    }

    private void Update()
    {
        
    }
}
