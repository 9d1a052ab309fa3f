/*
 * Controls the player character, a Damagable published as the static Instance. Update reads Move
 * input, triggers a mouse-aimed dash, flips the sprite toward the cursor and picks an idle or move
 * animation. FixedUpdate then turns the stored input into Rigidbody2D velocity. A dash sets
 * invulnerability, and a coroutine clears both flags after the cooldown. Death, raised through
 * OnDied, plays a sound and deactivates the object. Each score level-up heals 15.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class Player : Damagable
{
    [Header("ОСНОВНЫЕ ПАРАМЕТРЫ")]
    [field: SerializeField, Min(0)] public float MoveSpeed { get; set; } = 4f;
    [field: SerializeField, Min(0)] public float DashForce { get; set; }= 5000f;
    [field: SerializeField, Min(0)] public float DashCooldown { get; set; }= 1f;
    [field: SerializeField, Min(0)] public float DashInvulnerableTime { get; set; }= 0.5f;
    private PlayerInput playerInput;
    private InputAction moveAction;
    private InputAction attackAction;
    private InputAction dashAction;
    [SerializeField] private Camera mainCamera;
    [SerializeField] private FrameAnimationController frameAnimator;
    private Rigidbody2D rb;
    private Vector2 movementInput;

    public static Player Instance {get; private set;}
    public bool InvertControl { get; set; } = false;
    public bool DashAvailable { get; set; } = false;

    private bool isDead;
    private bool isDashing;
    
    private void Awake()
    {
        base.Awake();
        
        rb = GetComponent<Rigidbody2D>();
        // Other components find the player through this static; a later Player's Awake overwrites
        // it.
        Instance = this;

        playerInput = GetComponent<PlayerInput>();
        moveAction = playerInput.actions["Move"];
        dashAction = playerInput.actions["Dash"];
    }
    
    private void Update()
    {
        if (isDead) return;
        
        // The dash needs DashAvailable, which starts false, and is refused while the previous
        // dash's cooldown runs.
        if(DashAvailable && dashAction.triggered && !isDashing)
            PerformDash();
        
        movementInput = moveAction.ReadValue<Vector2>();
        
        UpdateFlip();
        
        if (frameAnimator != null)
        {
            // The animation follows the velocity set in FixedUpdate, so it reflects the last
            // physics step rather than this frame's input.
            if(rb.linearVelocity == Vector2.zero)
                frameAnimator.PlayAnimation("Idle");
            else
                frameAnimator.PlayAnimation("Move");
        }
    }

    private void FixedUpdate()
    {
        if (isDead) return;

        // Inversion flips both axes: input (1,0) with MoveSpeed 4 gives velocity (-4,0).
        var direction = InvertControl ? -1 : 1;
        
        rb.linearVelocity = movementInput * (MoveSpeed * direction);
    }

    public void TryHeal()
    {
        if (GameManager.Instance != null)
        {
            var mutator = GameManager.Instance.VampirismMutator;

            // With float arguments Random.Range includes both ends, so ApplyingChance 1 always
            // heals and 0.3 heals about 30% of calls.
            if(mutator != null && Player.Instance != null && Random.Range(0f, 1f) <= mutator.ApplyingChance)
            {
                Heal(mutator.HealValue);
                GameManager.Instance.ShowVingette(false);
            }
        }
    }
    
    private void PerformDash()
    {
        isDashing = true; 
        // isInvulnerable is inherited from Damagable, and here the coroutine clears it together
        // with isDashing after DashCooldown seconds.
        isInvulnerable = true;
        StartCoroutine(CooldownCoroutine());
        
        var cameraPos = mainCamera.ScreenToWorldPoint(
            Mouse.current.position.ReadValue()
            );
        
        // Normalizing makes the push equal to DashForce whatever the cursor's distance; a cursor
        // exactly on the player gives a zero vector, so there is no push.
        var direction = ((Vector2)cameraPos - (Vector2)transform.position).normalized;
        
        rb.AddForce(direction * DashForce);
    }

    private IEnumerator CooldownCoroutine()
    {
        yield return new WaitForSeconds(DashCooldown);
        isDashing = false;
        isInvulnerable = false;
    }
    
    private void UpdateFlip()
    {
        var cameraPos = mainCamera.ScreenToWorldPoint(
            Mouse.current.position.ReadValue()
        );

        // The sprite faces left whenever the cursor's world x is left of the player.
        spriteRenderer.flipX = cameraPos.x < transform.position.x;
    }

    private void OnEnable()
    {
        OnDied += HandleDeath;

        if (GameManager.Instance)
        {
            GameManager.Instance.OnScoreLevelChanged += HandleLevelUp;
        }
    }

    private void HandleDeath()
    {
        if(AudioManager.Instanse != null)
            AudioManager.Instanse.Play(Sound.PlayerDeath);
        
        isDead = true;
        // Deactivating triggers OnDisable, which removes the death and level-up subscriptions.
        gameObject.SetActive(false);
    }

    private void HandleLevelUp(int level)
    {
        Heal(15f);
    }
    
    void OnDisable()
    {
        OnDied -= HandleDeath;

        if (GameManager.Instance)
        {
            GameManager.Instance.OnScoreLevelChanged -= HandleLevelUp;
        }
    }
}
