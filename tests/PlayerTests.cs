/*
 * Drives the player through the input Script (mouse in screen pixels, move, press, hold, release,
 * wait) and through mutators, then checks position, sprite, weapon, bullets and sounds.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static G;

public class PlayerTests
{
    [Fact]
    public void Player_MovesWithMove_FacesTheCursor_AndPlaysMoveThenIdle()
    {
        StartQuiet();
        var sprite = P.GetComponent<SpriteRenderer>();
        // A cursor at the left of the screen flips the sprite, and moving right for 1 s covers
        // about 4 units.
        Do("mouse 100 540", "move 1 0", "wait 1");
        Assert.InRange(P.transform.position.x, 3.8f, 4.05f);
        Assert.StartsWith("player_move", sprite.sprite.name);
        Assert.True(sprite.flipX);
        Do("move 0 0", "mouse 1800 540", "wait 0.1");
        Assert.StartsWith("player_idle", sprite.sprite.name);
        Assert.False(sprite.flipX);
    }

    [Fact]
    public void Player_DashesTowardCursorOnceAvailable_InvulnerableForCooldown_AndInvertFlipsMovement()
    {
        StartQuiet();
        Do("mouse 1800 540", "press Dash", "wait 0.1");
        Assert.Equal(0f, P.transform.position.x, 2);

        Mutator<DashMutator>().Apply();
        Do("press Dash", "wait 0.1");
        // The dash carries the player about 2 units toward the cursor on the right.
        Assert.InRange(P.transform.position.x, 1.9f, 2.1f);
        float health = Health(P);
        P.Damage(10);
        Assert.Equal(health, Health(P));
        Do("wait 1");
        P.Damage(10);
        Assert.Equal(health - 10, Health(P));
        // This dash does happen, as the x of 6 below shows, yet the hit 0.6 s later lands, so its
        // protection ends sooner; the last hit was also 0.6 s earlier.
        Do("press Dash", "wait 0.6");
        P.Damage(10);
        Assert.Equal(health - 20, Health(P));
        Do("wait 1", "press Dash", "wait 0.1");
        // Three dashes of about 2 units each: 0 to 2, 2 to 4, then 4 to 6.
        Assert.InRange(P.transform.position.x, 5.9f, 6.1f);

        P.InvertControl = true;
        Do("move 1 0", "wait 0.5");
        // With InvertControl a rightward move goes left, so from about 6 the player ends below 4.5
        // after 0.5 s.
        Assert.True(P.transform.position.x < 4.5f);
    }

    static GameObject[] Bullets() => All("PlayerBullet(Clone)").ToArray();

    [Fact]
    public void Weapon_FollowsTheCursorAroundThePlayer_AndFiresEveryFireRate()
    {
        StartQuiet();
        // With the cursor above the player, the weapon sits 0.3 above it at x 0.
        Do("mouse 960 1000", "wait 0.02");
        var weapon = Find("Weapon").transform;
        Assert.Equal(0f, weapon.position.x, 2);
        Assert.Equal(0.3f, weapon.position.y, 2);
        Do("hold Attack", "wait 1", "release Attack");
        // Holding for 1 s gives 5 bullets, one every 0.2 s, each moving up at 10.
        Assert.Equal(5, Bullets().Length);
        Assert.All(Bullets(), b => Assert.Equal(10f, b.GetComponent<Rigidbody2D>().linearVelocity.y, 2));
        Assert.Equal(5, Clips("PlayerShoot"));
    }

    [Fact]
    public void Weapon_DoubleShot_IncreasedDamage_FireRate_BulletSpeed_AndSpread()
    {
        StartQuiet();
        foreach (var mutator in new MutatorBase[] { Mutator<DoubleShotMutator>(), Mutator<IncreaseDamageMutator>(), Mutator<FireRateMutator>(),
            Mutator<BulletSpeedMutator>() })
            mutator.Apply();
        Do("mouse 1800 540", "hold Attack", "wait 0.6", "release Attack", "wait 0.2");
        var bullets = Bullets();
        // The 0.6 s hold gives 8 bullets, two per shot, each with speed 15 against the base 10,
        // damage 20 and scale 1.3.
        Assert.Equal(8, bullets.Length);
        Assert.All(bullets, b => Assert.Equal(15f, b.GetComponent<Rigidbody2D>().linearVelocity.x, 2));
        Assert.All(bullets, b => Assert.Equal(20f, Field<float>(b.GetComponent<Projectile>(), "damage")));
        Assert.All(bullets, b => Assert.Equal(1.3f, b.transform.localScale.x, 2));

        Mutator<SpreadMutator>().Apply();
        Do("hold Attack", "wait 1", "release Attack");
        // Every shot aims right, so any bullet with a y velocity above 0.5 shows the spread.
        Assert.Contains(Bullets(), b => System.Math.Abs(b.GetComponent<Rigidbody2D>().linearVelocity.y) > 0.5f);
    }

    [Fact]
    public void Weapon_Jammed_PlaysJamAndSaysSo_WithoutBullets_AndRecoilsPushThePlayer()
    {
        StartQuiet();
        Do("mouse 1800 540");
        var weapon = P.GetComponentInChildren<Weapon>();
        weapon.IsBroken = true;
        Do("press Attack", "wait 0.2");
        Assert.Empty(Bullets());
        Assert.Equal(1, Clips("ShootBroken"));
        Assert.Equal("Заклинило!", Get<TMPro.TMP_Text>("PopupText").text);

        weapon.IsBroken = false;
        Mutator<StrongRecoilMutator>().Apply();
        Do("press Attack", "wait 0.2");
        Assert.True(P.transform.position.x < -0.05f);

        // With this field on GameManager cleared, strong recoil no longer applies, so the next
        // move comes from random recoil alone.
        GM.StrongRecoilMutator = null;
        var randomRecoil = Mutator<RandomRecoilMutator>();
        randomRecoil.ApplyingChange = 1f;
        randomRecoil.Apply();
        var before = P.transform.position;
        Do("press Attack", "wait 0.1");
        Assert.NotEqual(before, P.transform.position);
    }

    [Fact]
    public void Weapon_LevelUpChangesSpriteAndSize_GrowsTheMagnet_AndShootsTheNearestEnemy()
    {
        StartQuiet();
        var sprite = Get<SpriteRenderer>("WeaponSprite");
        var magnet = Find("Magnet").transform;
        Assert.Equal(1.5f, magnet.localScale.x, 2);
        // 30 score raises the weapon level at once: sprite weapon_1, sprite scale 1.1 and magnet
        // scale 2.
        GM.ScoreValue += 30;
        Assert.Equal("weapon_1", sprite.sprite.name);
        Assert.Equal(1.1f, sprite.transform.localScale.x, 2);
        Assert.Equal(2f, magnet.localScale.x, 2);

        var weapon = P.GetComponentInChildren<Weapon>();
        weapon.ShootNearestEnemy(8);
        Assert.Empty(Bullets());
        Spawn<MeleeEnemy>("MeleeEnemy", 5, 0);
        Do("mouse 100 540", "wait 0.02");
        weapon.ShootNearestEnemy(8);
        // With an enemy 5 to the right, no bullet comes while the cursor is on the left, but one
        // does once the cursor is above, moving toward the enemy at 10.
        Assert.Empty(Bullets());
        Do("mouse 960 1000", "wait 0.02");
        weapon.ShootNearestEnemy(8);
        Assert.Equal(10f, Assert.Single(Bullets()).GetComponent<Rigidbody2D>().linearVelocity.x, 2);
    }

    [Fact]
    public void Projectile_DamagesAndPushesWhatItHits_EndsOnAnyHit_OrAfterItsLifeTime()
    {
        StartQuiet();
        var enemy = Spawn<MeleeEnemy>("MeleeEnemy", 4, 0);
        Do("wait 0.02");
        // Disabled so the enemy does not move on its own; its velocity before the hit is saved so
        // the push can be measured.
        enemy.enabled = false;
        var body = enemy.GetComponent<Rigidbody2D>();
        float speed = body.linearVelocity.x;
        Do("mouse 1800 540", "press Attack", "wait 0.5");
        Assert.Equal(20f, Health(enemy));
        // One bullet takes health from 30 to 20 and adds 2 to the x velocity.
        Assert.Equal(2f, body.linearVelocity.x - speed, 1);
        Assert.Empty(Bullets());
        Assert.Equal(1, Clips("RobotDamage"));

        var wallShot = Spawn<Projectile>("PlayerBullet", 4, -3);
        wallShot.Fire(new Vector2(1, 0), 10);
        Do("wait 0.2");
        Assert.False(wallShot);

        Do("mouse 960 1000", "press Attack", "wait 2.8");
        // Fired upward, the bullet still exists at 2.8 s and is gone by 3.1 s, so its lifetime
        // lies between the two.
        Assert.Single(Bullets());
        Do("wait 0.3");
        Assert.Empty(Bullets());
    }
}
