/*
 * Health component for the player and enemies. It applies damage and healing, raises events for
 * changes, blocks and death, and grants an invulnerability window after each non-fatal hit. Hits
 * on the player may be blocked by a GameManager mutator and trigger camera shake, vignette and
 * sound. Enemy deaths heal the player and drop collectables, and BaseEnemy listens to OnDied and
 * OnChanged for its own death and hurt handling.
 */
using DG.Tweening;
using System;
using System.Collections;
using UnityEngine;

public class Damagable : MonoBehaviour
{
    const float ANIMATION_DURATION = 0.2f;

    public event Action OnDied;
    public event Action<ChangePayload> OnChanged;
    public event Action OnBlocked;

    [SerializeField] protected float healthPoints;
    [SerializeField] float invulnerabilityDuration;
    [SerializeField] float healDropChance = 0.15f;
    [SerializeField] protected SpriteRenderer spriteRenderer;

    protected float maxHealth;
    protected bool isInvulnerable;

    Tween damageTween;
    Coroutine cooldownCoroutine;

    protected virtual void Awake()
    {
        // The starting health from the inspector becomes the maximum, so code that scales health
        // later has to scale both.
        maxHealth = healthPoints;
    }

    public void SetMaxHealth(float value)
    {
        maxHealth = value;
        // Adding the new maximum to current health and clamping to it always leaves health exactly
        // at the new maximum.
        Heal(value);
    }    

    public void AddInvulnerabilityDuration(float value)
    {
        invulnerabilityDuration = invulnerabilityDuration + value;
    }

    public void Damage(float value)
    {
        // Damage is ignored while invulnerable and once the game has ended.
        if (isInvulnerable || (GameManager.Instance && GameManager.Instance.GameIsEnded))
            return;

        bool isPlayer = TryGetComponent<Player>(out _);

        if (isPlayer && GameManager.Instance != null)
        {
            var mutator = GameManager.Instance.BlockDamageMutator;

            // Only the player can block; with BlockChance 0.2 about one hit in five is blocked,
            // raising OnBlocked with no health change and no invulnerability.
            if (mutator != null && UnityEngine.Random.Range(0f, 1f) <= mutator.BlockChance)
            {
                OnBlocked?.Invoke();
                return;
            }
        }

        // Health never drops below 0.
        healthPoints = Mathf.Clamp(healthPoints - value, 0, float.MaxValue);

        OnChanged?.Invoke(new ChangePayload()
        {
            RemainHealth = healthPoints,
            MaxHealth = maxHealth,
        });

        if (isPlayer)
        {
            OnDamagePlayer();
        }

        // Any health at or below float.Epsilon counts as dead; the death branch starts no
        // invulnerability window.
        if (healthPoints <= float.Epsilon)
        {
            Die();
        }
        else
        {
            // Only the previous cooldown is cancelled, so the invulnerability window restarts from
            // this hit while the object's other coroutines go on.
            if (cooldownCoroutine != null)
                StopCoroutine(cooldownCoroutine);
            Animate();

            isInvulnerable = true;
            cooldownCoroutine = StartCoroutine(CooldownCoroutine());
        }
    }

    public void Die()
    {
        // Health is zeroed without raising OnChanged, so Die can also be called directly.
        healthPoints = 0f;

        // Enemy drops and the player heal happen before OnDied listeners run.
        if (TryGetComponent<BaseEnemy>(out _) || this is BaseEnemy)
        {
            OnDieEnemy();
        }

        OnDied?.Invoke();
    }

    public void Heal(float value)
    {
        healthPoints = Mathf.Clamp(healthPoints + value, 0, maxHealth);

        OnChanged?.Invoke(new ChangePayload()
        {
            RemainHealth = healthPoints,
            MaxHealth = maxHealth,
        });

        GameManager.Instance.ShowVingette(false);
    }

    private void Animate()
    {
        // Each half of the flash takes 0.05 s: first to red, then back.
        float duration = ANIMATION_DURATION * 0.25f;
        // Completing the previous tween before killing it puts the color back, so the color captured
        // below is never a partly red one.
        damageTween?.Kill(true);

        damageTween = DOTween.Sequence()
            .Append(spriteRenderer.DOColor(Color.red, duration))
            .Append(spriteRenderer.DOColor(spriteRenderer.color, duration))
            .Play();
    }

    private void OnDieEnemy()
    {
        if (Player.Instance)
        {
            Player.Instance.TryHeal();
        }

        if (GameManager.Instance == null)
            return;

        CreateSubstance(GameManager.Instance.SubstancePrefab);

        // With the default 0.15, a heal pickup drops on about 15% of enemy deaths, on top of the
        // substance drop.
        if (UnityEngine.Random.value <= healDropChance)
        {
            CreateSubstance(GameManager.Instance.HealPrefab);
        }
    }

    private void CreateSubstance(GameObject collectablePrefab)
    {
        if (!collectablePrefab)
            return;

        // Integer Random.Range excludes its upper bound, so 1 or 2 items spawn.
        int count = UnityEngine.Random.Range(1, 3);

        for (int i = 0; i < count; i++)
        {
            var newCollectable = Instantiate(collectablePrefab,
                (Vector2)transform.position, Quaternion.Euler(new Vector3(0, 0, UnityEngine.Random.Range(0f, 359f))));

            var force = 25f;

            if (newCollectable.TryGetComponent<Rigidbody2D>(out var rb))
            {
                // Each item gets a random push of up to 25 on each axis so the drops scatter.
                rb.AddForce(new Vector2(UnityEngine.Random.Range(-force, force), UnityEngine.Random.Range(-force, force)));
            }
        }
    }

    private void OnDamagePlayer()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.ShakeCamera();
            GameManager.Instance.ShowVingette(true);
        }

        if (AudioManager.Instanse)
            AudioManager.Instanse.Play(Sound.PlayerDamage);
    }

    private IEnumerator CooldownCoroutine()
    {
        // Waits for invulnerabilityDuration as it is when the window starts; later
        // AddInvulnerabilityDuration calls only affect later hits.
        yield return new WaitForSeconds(invulnerabilityDuration);

        isInvulnerable = false;
    }

    void Update()
    {
    }

    /// <summary>
    /// Snapshot of health sent with OnChanged after damage or healing.
    /// </summary>
    public struct ChangePayload
    {
        public float RemainHealth;
        public float MaxHealth;
    }
}
