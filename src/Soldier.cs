/*
 * Ranged enemy that, while it sees the player, holds its shooting distance. It fires its weapon
 * whenever the line is clear and the fire-rate timer allows, playing a shot clip and sound.
 */
using DG.Tweening;
using UnityEngine;

public class Soldier : ShootingEnemy
{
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

    private void TryShoot()
    {
        if (Time.time >= reloadTime && !isDeath)
        {
            if (weapon)
            {
                weapon.Shoot();
            }
            // reloadTime holds the earliest next shot; it moves on and the clip and sound still
            // play when no weapon was found.
            reloadTime = Time.time + 1f / fireRate;

            if (frameAnimator != null)
                frameAnimator.PlayAnimation("Shoot");

            if (AudioManager.Instanse)
                AudioManager.Instanse.Play(Sound.PlayerShoot, audioSource);
        }
    }
}
