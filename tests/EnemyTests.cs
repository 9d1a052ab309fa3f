/*
 * Spawns each enemy type near the player in a quiet GameScene, lets time run with Do, and checks
 * movement, attacks, sounds and score. The spawner's private GetSpawnPosition is reached by
 * reflection.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;
using static G;

public class EnemyTests
{
    [Fact]
    public void SpawnPoints_AreInsideTheLevel_OffCamera_AndClearOfWalls()
    {
        StartQuiet();
        var spawner = Get<EnemySpawnManager>("EnemySpawnManager");
        var spawnPosition = typeof(EnemySpawnManager).GetMethod("GetSpawnPosition", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < 200; i++)
        {
            // Sampled 200 times because the position is random; the fixed seed makes the run
            // repeatable.
            var p = (Vector2)spawnPosition.Invoke(spawner, null);
            Assert.True(spawner.levelPolygon.OverlapPoint(p));
            Assert.True(Math.Abs(p.x) >= 8.88f || Math.Abs(p.y) >= 5f);
            Assert.Null(Physics2D.OverlapCircle(p, 0.4f, LayerMask.GetMask("Wall")));
        }
    }

    [Fact]
    public void Spawner_SpawnsAtOnce_ThenAtIntervalsOfTheLevel()
    {
        Start();
        Do("wait 0.02");
        Assert.Single(All("MeleeEnemy(Clone)"));
        Do("wait 1.9");
        Assert.Single(All("MeleeEnemy(Clone)"));
        // One enemy right away, still one at 1.92 s and a second by 3.12 s, so the spawn interval
        // falls between those times.
        Do("wait 1.2");
        Assert.Equal(2, All("MeleeEnemy(Clone)").Count);
    }

    [Fact]
    public void Melee_ChasesAndHitsInRangeAtItsRate_ThenWalksToWhereItLastSawThePlayer()
    {
        StartQuiet();
        var enemy = Spawn<MeleeEnemy>("MeleeEnemy", 5, 0);
        Do("wait 4");
        Assert.InRange(Clips("PlayerDamage"), 2, 4);
        Assert.True(Health(P) < 100f);

        // Moving the player far away makes the enemy head for the origin, where it last saw the
        // player.
        P.transform.position = new Vector3(0, 40, 0);
        Do("wait 3");
        Assert.InRange(enemy.transform.position.magnitude, 0f, 2f);
    }

    [Fact]
    public void Kamikaze_ExplodesOnContact_ThenPlaysItsDeathClip_AndIsGoneAfterOneAndAHalfSeconds()
    {
        StartQuiet();
        var kamikaze = Spawn<KamikazeEnemy>("KamikazeEnemy", 3, 0);
        Do("wait 1.2");
        Assert.Equal(75f, Health(P));
        Assert.Equal(1, Clips("Explosion"));
        Assert.Equal(1, Clips("RobotDeath"));
        Assert.StartsWith("kamikazeenemy_death", kamikaze.GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(GM.ScoreValue > 0);
        Do("wait 1");
        // A destroyed Unity object converts to false, so this shows the enemy is gone 2.2 s after
        // spawning.
        Assert.False(kamikaze);
    }

    [Fact]
    public void Soldier_KeepsItsDistance_ShootsAtThePlayer_AndWalksWithSound()
    {
        StartQuiet();
        var soldier = Spawn<Soldier>("Soldier", 2, 0);
        Do("wait 4.1");
        // Spawned 2 from the origin, the soldier ends 3.9 to 6.1 away from it, and its walk clip
        // plays once, not once per step.
        Assert.InRange(soldier.transform.position.x, 3.9f, 6.1f);
        Assert.True(Clips("PlayerShoot") >= 1);
        Assert.True(Health(P) < 100f);
        Assert.Equal(1, Clips("RobotWalk"));
    }

    [Fact]
    public void Boss_BacksOff_AndFiresFromTwoPoints()
    {
        StartQuiet();
        var boss = Spawn<Boss>("Boss", 3, 0);
        Do("wait 2.1");
        Assert.True(boss.transform.position.magnitude > 3.5f);
        var bullets = All("EnemyBullet(Clone)");
        Assert.Equal(2, bullets.Count);
        Assert.NotEqual(bullets[0].transform.position, bullets[1].transform.position);
    }
}
