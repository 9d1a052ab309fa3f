/*
 * Base for enemies that hunt the player by sight. Each physics step it checks line of sight and
 * records where the player was last seen; when the player is hidden, it steers toward that spot.
 * Start takes the player and the current level from singletons, rolls a speed and scales stats
 * once. Deaths and hits arrive through the Damagable events it subscribes to in OnEnable.
 * Subclasses extend FixedUpdate and reuse CanSeePlayer and MoveToPosition.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class BaseEnemy : Damagable
{
    [SerializeField] protected float maxSpeed = 4f;
    [SerializeField] protected float minSpeed = 2f;
    [SerializeField] protected float damage = 30f;
    [SerializeField] protected float visionRange = 10f;
    [SerializeField] protected LayerMask obstacleMask;
    [SerializeField] protected LayerMask visionMask;
    [SerializeField] protected FrameAnimationController frameAnimator;
    [SerializeField] protected AudioSource audioSource;

    protected Player player;
    protected Transform target;
    protected Vector3 lastSeenPosition;
    protected Rigidbody2D rb;
    protected float moveSpeed;
    GameManager gameManager;
    MutationLevels.LevelData levelData;

    protected bool isDeath;

    protected void Start()
    {
        gameManager = GameManager.Instance;
        player = Player.Instance;
        target = player.transform;

        rb = GetComponent<Rigidbody2D>();

        lastSeenPosition = transform.position;
        // Each enemy gets its own speed in [minSpeed, maxSpeed], 2 to 4 with the defaults.
        moveSpeed = Random.Range(minSpeed, maxSpeed);

        // Damage, health and max health are scaled once, at Start. Enemies already alive keep their
        // values when the level changes.
        levelData = gameManager.GetCurrentLevel();
        if (levelData != null)
        {
            damage *= levelData.damageMultiplier;
            maxHealth *= levelData.maxHealthMultiplier;
            // Damagable.Awake has already copied healthPoints into maxHealth, so scaling both by
            // the same factor keeps the enemy at full health; e.g. damage 30 with damageMultiplier
            // 1.5 becomes 45.
            healthPoints *= levelData.maxHealthMultiplier;
        }

        StartCoroutine(PlayElectricitySound());
    }

    protected bool CanSeePlayer()
    {
        if (!target || isDeath)
            return false;

        Vector2 directionToTarget = target.position - transform.position;

        // A cheap distance check rejects far targets before any raycast is made.
        if (directionToTarget.magnitude > visionRange)
            return false;

        RaycastHit2D hit = Physics2D.Raycast(
            transform.position,
            directionToTarget.normalized,
            visionRange,
            visionMask
        );

        if (!hit.collider)
            return false;

        // Sight needs the first collider on visionMask along the ray to carry Player, so any other
        // collider on that mask in between blocks it.
        return hit.collider.TryGetComponent<Player>(out Player _);
    }

    protected void MoveToPosition(Vector3 targetPosition)
    {
        if (isDeath)
            return;

        // Velocity is only written while the enemy is more than 1 unit from lastSeenPosition;
        // closer than that the previous velocity is left unchanged.
        if (Vector3.Distance(transform.position, lastSeenPosition) > 1f)
        {
            var direction = (targetPosition - transform.position).normalized;
            rb.linearVelocity = direction * moveSpeed;
        }
    }

    protected void FixedUpdate()
    {
        if (!target || isDeath)
            return;

        // While the player is visible only the position is recorded; moving toward them is left to
        // subclasses.
        if (CanSeePlayer())
        {
            lastSeenPosition = target.position;
        }
        else
        {
            MoveToPosition(lastSeenPosition);
        }

        // The sprite is mirrored so the enemy faces the player's side.
        spriteRenderer.flipX = target.position.x < transform.position.x;
    }

    private void OnEnable()
    {
        OnDied += HandleDeath;
        OnChanged += HandleDamage;
    }

    protected virtual void HandleDeath()
    {
        isDeath = true;
        // Turning off simulation and the collider stops further movement and hits during the 1.5 s
        // before the object is destroyed, while the death clip and sound play.
        rb.simulated = false;

        if (TryGetComponent<Collider2D>(out var collider))
        {
            collider.enabled = false;
        }

        if (frameAnimator)
        {
            if (frameAnimator.Exists("Death"))
            {
                frameAnimator.PlayAnimation("Death");
            }
            else
            {
                spriteRenderer.enabled = false;
            }
        }

        if (AudioManager.Instanse != null)
        {
            AudioManager.Instanse.Play(Sound.RobotDeath, audioSource);
        }

        Destroy(gameObject, 1.5f);
    }

    private void HandleDamage(ChangePayload payload)
    {
        if (AudioManager.Instanse != null)
        {
            AudioManager.Instanse.Play(Sound.RobotDamage, audioSource);
        }
    }

    private void OnDisable()
    {
        OnDied -= HandleDeath;
        OnChanged -= HandleDamage;
    }

    /// <summary>
    /// Plays a single time, after a random delay of 1 to 4 s.
    /// </summary>
    IEnumerator PlayElectricitySound()
    {
        yield return new WaitForSeconds(Random.Range(1f, 4f));
        if (AudioManager.Instanse)
        {
            AudioManager.Instanse.Play(Sound.RobotWalk, audioSource);
        }
    }
}
