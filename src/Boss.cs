/*
 * Boss enemy that, while it sees the player, holds a band of distance from them, now and then
 * strafes sideways, turns aside at walls and fires its weapon on a fire-rate timer. It runs
 * BaseEnemy's sight logic first, then its own movement and shooting, and ends the game through
 * GameManager when it dies.
 */
using DG.Tweening;
using UnityEngine;
using System;

public class Boss : ShootingEnemy
{
    [SerializeField] private float strafeCooldown = 1f;
    [SerializeField] private float strafeDuration = 0.6f;
    [SerializeField] private float wallCheckDistance = 0.6f;

    bool isStrafing;
    float strafeTimer;
    float strafeCooldownTimer;
    int strafeDir;

    /// <summary>
    /// Calling base first keeps last-seen tracking and the move toward the last seen spot when the
    /// player is hidden.
    /// </summary>
    private void FixedUpdate()
    {
        base.FixedUpdate();

        if (CanSeePlayer())
        {
            MoveToShootingPosition();

            if (CanShootAtPlayer())
            {
                TryShoot();
            }
        }
    }

    protected void MoveToShootingPosition()
    {
        if (!target || isDeath)
            return;

        Vector2 dirToPlayer = (target.position - transform.position).normalized;
        float distance = Vector2.Distance(rb.position, target.position);

        // Stays zero when the boss is neither strafing nor outside the distance band; with
        // stoppingDistance 7 it moves in beyond 7, backs off under 5.5 and holds still in between.
        Vector2 moveDir = Vector2.zero;

        // Обработка стрейфа
        if (isStrafing)
        {
            strafeTimer -= Time.deltaTime;

            // (-y, x) is the direction to the player turned 90° counter-clockwise; strafeDir -1
            // turns it clockwise instead, so the boss sidesteps around the player.
            moveDir = new Vector2(-dirToPlayer.y, dirToPlayer.x) * strafeDir;

            if (strafeTimer <= 0f)
                isStrafing = false;
        }
        else
        {
            // Основное движение
            if (distance > stoppingDistance)
                moveDir = dirToPlayer;
            else if (distance < stoppingDistance - 1.5f)
                moveDir = -dirToPlayer;

            // Инициация стрейфа
            strafeCooldownTimer -= Time.deltaTime;

            // Once the cooldown has run out, a strafe starts with a 0.4 chance each physics step,
            // lasts strafeDuration and then needs strafeCooldown to pass again.
            if (strafeCooldownTimer <= 0f && UnityEngine.Random.value < 0.4f)
            {
                isStrafing = true;
                strafeDir = UnityEngine.Random.value > 0.5f ? 1 : -1;
                strafeTimer = strafeDuration;
                strafeCooldownTimer = strafeCooldown;
            }
        }

        // Проверка столкновения
        if (moveDir != Vector2.zero)
        {
            // A ray of wallCheckDistance in the move direction; if it meets an obstacle the strafe
            // ends and the move is turned 90° counter-clockwise to slide along it.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, moveDir, wallCheckDistance, obstacleMask);

            if (hit.collider != null)
            {
                isStrafing = false;
                moveDir = Vector2.Perpendicular(moveDir);
            }
        }

        // Normalizing gives the same speed in every direction; a zero vector stays zero, so the
        // boss stops.
        rb.linearVelocity = moveDir.normalized * moveSpeed;
    }

    private void TryShoot()
    {
        // reloadTime holds the earliest time of the next shot; fireRate 2 gives a shot every 0.5
        // s.
        if (Time.time >= reloadTime && !isDeath)
        {
            if (weapon)
                weapon.Shoot();
            reloadTime = Time.time + 1f / fireRate;

            // Анимация стрельбы
            if (frameAnimator)
                frameAnimator.PlayAnimation("Shoot");

            // Звук выстрела
            if (AudioManager.Instanse)
                AudioManager.Instanse.Play(Sound.PlayerShoot, audioSource);
        }
    }

    protected override void HandleDeath()
    {
        // Base death handling runs first, then the game is ended.
        base.HandleDeath();

        if (GameManager.Instance)
        {
            GameManager.Instance.EndGame();
        }
    }
}
