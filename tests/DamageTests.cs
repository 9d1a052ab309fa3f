/*
 * Damages and heals the player and enemies and applies mutators from the cards manager, then reads
 * private health, UI widgets and Host.ClipsPlayed to check the outcome. StartQuiet leaves no
 * spawned enemy and an empty clip log.
 */
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static G;

public class DamageTests
{
    [Fact]
    public void Damage_InvulnerabilityWindow_HealClampedToMax_SetMaxHealth_LongerInvulnerability_AndDeathAtZero()
    {
        StartQuiet();
        Assert.Equal(100f, Health(P));
        P.Damage(10);
        // This hit lands inside the invulnerability window of the previous one, so health drops by
        // 10 only once: 100 to 90.
        P.Damage(10);
        Assert.Equal(90f, Health(P));
        Do("wait 0.52");
        P.Damage(10);
        Assert.Equal(80f, Health(P));
        P.Heal(1000);
        Assert.Equal(100f, Health(P));
        Mutator<MaxHealthMutator>().Apply();
        Assert.Equal(150f, Health(P));

        // After this mutator, a hit 0.6 s after the last counted one is still ignored (140 stays
        // 140), while one 1.1 s after it lands.
        Mutator<InvulnerabilityMutator>().Apply();
        Do("wait 0.5");
        P.Damage(10);
        Do("wait 0.6");
        P.Damage(10);
        Assert.Equal(140f, Health(P));
        Do("wait 0.5");
        P.Damage(140);
        Assert.Equal(0f, Health(P));
        Assert.False(P.gameObject.activeSelf);
    }

    [Fact]
    public void Block_SkipsThePlayersHitAndSaysSo_ButNotAnEnemys()
    {
        StartQuiet();
        var block = Mutator<BlockDamageMutator>();
        // Chance 1 makes every player hit a block, which keeps the test deterministic.
        block.BlockChance = 1f;
        block.Apply();
        P.Damage(10);
        Assert.Equal(100f, Health(P));
        Assert.Equal("Блок!", Get<TMP_Text>("PopupText").text);
        Assert.Equal(0, Clips("PlayerDamage"));

        var enemy = Spawn<MeleeEnemy>("MeleeEnemy", 5, 0);
        enemy.Damage(10);
        // The enemy starts at 30 and takes the full 10, so blocking applies to the player only.
        Assert.Equal(20f, Health(enemy));
    }

    [Fact]
    public void PlayerHit_ShakesTheCamera_FlashesVignetteAndSprite_PlaysASound_AndTheHealthBarsFollow()
    {
        StartQuiet();
        P.Damage(30);
        Do("wait 0.04");
        Assert.Equal(1, Clips("PlayerDamage"));
        var vignette = Get<Image>("RedVignette");
        Assert.Equal(0f, vignette.color.g);
        Assert.InRange(vignette.color.a, 0.5f, 0.7f);
        Assert.NotEqual(Vector3.zero, Get<CinemachineCameraOffset>("CinemachineCamera").Offset);
        Assert.True(P.GetComponent<SpriteRenderer>().color.g < 1f);

        // By 0.54 s every effect has faded. The fill already shows 70/100 = 0.7, while the
        // difference bar still shows the old 1 and only catches up by 1.24 s.
        Do("wait 0.5");
        Assert.Equal(0f, vignette.color.a, 2);
        Assert.Equal(Vector3.zero, Get<CinemachineCameraOffset>("CinemachineCamera").Offset);
        Assert.Equal(1f, P.GetComponent<SpriteRenderer>().color.g, 2);
        Assert.Equal(0.7f, Get<Slider>("HealthFill").value, 2);
        Assert.Equal(1f, Get<Slider>("HealthDifference").value, 2);
        Do("wait 0.7");
        Assert.Equal(0.7f, Get<Slider>("HealthDifference").value, 2);
    }

    [Fact]
    public void EnemyDeath_MayHealThePlayer_AndDropsOneOrTwoSubstances_AndSometimesHeal()
    {
        StartQuiet();
        var vampirism = Mutator<VampirismMutator>();
        vampirism.ApplyingChance = 1f;
        vampirism.Apply();
        P.Damage(50);
        var enemy = Spawn<MeleeEnemy>("MeleeEnemy", 5, 0);
        Build.Set(enemy, ("healDropChance", 1f));
        Do("wait 0.02");
        enemy.Damage(1000);
        // 50 left after the hit, plus 5 from vampirism at chance 1, gives 55.
        Assert.Equal(55f, Health(P));
        Assert.InRange(All("Substance(Clone)").Count, 1, 2);
        Assert.InRange(All("HealPickup(Clone)").Count, 1, 2);
    }

    [Fact]
    public void AudioManager_PlaysARandomClipOfTheAskedSound()
    {
        StartQuiet();
        for (int i = 0; i < 20; i++)
            AudioManager.Instanse.Play(Sound.Explosion);
        // Twenty plays under seed 1 are enough to hear both Explosion clips; Distinct and OrderBy
        // make the comparison independent of order.
        Assert.Equal(new[] { "Explosion_1", "Explosion_2" }, Host.ClipsPlayed.Distinct().OrderBy(c => c));
    }
}
