/*
 * Drives the game scene through helper calls to check pickups, score-driven level-ups, mutator
 * cards and timed mutators. Each test begins with StartQuiet, advances simulated time through Do
 * with "wait" steps, and reads state through GM, P and private fields fetched with Field. Across
 * these tests the requirement is 30 points at level 1, 50 at level 2 and 80 at level 3. With cards
 * available, a level-up holds the score until a card is clicked; with an empty positive pool, the
 * requirement is subtracted at once.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static G;

public class ProgressTests
{
    [Fact]
    public void Pickups_SubstanceScores_HealHeals_AndTheMagnetPullsOnlyThoseInReach()
    {
        // The first pickups are spawned within 0.3 units, so they are collected within a few
        // frames without any pull.
        StartQuiet();
        Spawn<Collectable>("Substance", 0.3f, 0);
        Do("wait 0.04");
        Assert.Equal(5, GM.ScoreValue);
        Assert.Null(Find("Substance(Clone)"));
        P.Damage(30);
        Spawn<Collectable>("HealPickup", 0, 0.3f);
        Do("wait 0.04");
        // 30 damage followed by one heal pickup is expected to settle at 90.
        Assert.Equal(90f, Health(P));

        // The pickup at 1.3 units is in magnet reach and the one at 3 units is not; 0.02 s is too
        // short for the near one to arrive, so the score stays at 5.
        Spawn<Collectable>("Substance", 1.3f, 0);
        var far = Spawn<Collectable>("Substance", 3f, 0);
        Do("wait 0.02");
        Assert.Equal(5, GM.ScoreValue);
        Do("wait 1");
        Assert.Equal(10, GM.ScoreValue);
        // Unity's bool conversion is true only while the object is not destroyed, so this checks
        // the far pickup was never collected.
        Assert.True(far);
    }

    [Fact]
    public void Score_FillsTheBar_AtTheRequirementLevelsUpWithSoundAndHeal_ThenDropsAfterTheCardPick()
    {
        StartQuiet();
        P.Damage(40);
        GM.ScoreValue += 15;
        Do("wait 0.4");
        // 15 of the 30 needed at level 1 fills the bar to 0.5.
        Assert.Equal(0.5f, Get<Slider>("ScoreFill").value, 2);
        GM.ScoreValue += 15;
        // The level, label, sound and heal change on the same assignment that reaches 30, before
        // any time passes.
        Assert.Equal(2, GM.ScoreLevel);
        Assert.Equal("2", Get<TMP_Text>("LevelText").text);
        Assert.Equal(1, Clips("LevelUp"));
        // After 40 damage, the level-up heal brings health to 75.
        Assert.Equal(75f, Health(P));
        Assert.Null(Find("Card1"));
        Do("wait 0.6");
        // The cards appear after a delay, and then time is paused while the score is still held at
        // 30.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(30, GM.ScoreValue);
        Do("click Card1", "wait 0.02");
        Assert.Equal(0, GM.ScoreValue);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void LevelUp_WithCards_HoldsTheScoreUntilThePick_ThenTheRestMayLevelUpAgain()
    {
        StartQuiet();
        // 80 reaches level 2 but is held; the extra += 0 checks that a second assignment does not
        // level up again before the pick.
        GM.ScoreValue += 80;
        GM.ScoreValue += 0;
        Assert.Equal(2, GM.ScoreLevel);
        Do("wait 0.6", "click Card1", "wait 0.02");
        Assert.Equal(3, GM.ScoreLevel);
        // Picking subtracts 30, leaving 50, which meets the level-2 requirement, so a second card
        // round follows.
        Assert.Equal(50, GM.ScoreValue);
        Do("wait 0.6", "click Card2", "wait 0.02");
        Assert.Equal(0, GM.ScoreValue);
    }

    [Fact]
    public void LevelUp_WithNoCardsLeft_SubtractsAtOnce_AndChainsThroughSeveralLevels()
    {
        StartQuiet();
        SceneFlowTests.EmptyPools();
        var announced = new List<int>();
        GM.OnScoreLevelChanged += announced.Add;
        // 85 − 30 = 55 (level 2), then 55 − 50 = 5 (level 3), with nothing held because no cards
        // can be offered.
        GM.ScoreValue += 30 + 50 + 5;
        Assert.Equal(3, GM.ScoreLevel);
        Assert.Equal(5, GM.ScoreValue);
        // The handler records 3 before 2, so the announcements arrive in that order.
        Assert.Equal(new[] { 3, 2 }, announced);
        Assert.Equal(2, Clips("LevelUp"));
    }

    [Fact]
    public void NewLevel_SetsSpawnIntervals_AddsEnemyTypes_AndNewEnemiesAreStronger()
    {
        StartQuiet();
        SceneFlowTests.EmptyPools();
        GM.ScoreValue += 30;
        var spawner = Get<EnemySpawnManager>("EnemySpawnManager");
        // Reaching level 2 sets the spawn interval and adds the kamikaze type to the prefab list.
        Assert.Equal(1.5f, spawner.minSpawnInterval);
        Assert.Contains(Field<List<BaseEnemy>>(spawner, "enemyPrefabs"), e => e is KamikazeEnemy);
        var melee = Spawn<MeleeEnemy>("MeleeEnemy", 5, 0);
        Do("wait 0.02");
        // A melee enemy spawned after the level change gets 11 damage and 33 health.
        Assert.Equal(11f, Field<float>(melee, "damage"), 3);
        Assert.Equal(33f, Health(melee), 3);
    }

    [Fact]
    public void Cards_PauseBehindTheBlackBack_ShowAPairEach_AndLiftOnHover()
    {
        StartQuiet();
        GM.ScoreValue += 30;
        Do("wait 0.9");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(0.8f, Get<Image>("BlackBack").color.a, 2);
        var card = Get<MutatorCard>("Card2");
        var texts = card.GetComponentInChildren<TMP_Text>();
        // The card's visible text is the positive mutator's description, while a negative mutator
        // is still assigned.
        Assert.Equal(Field<MutatorBase>(card, "positiveMutator").Description, texts.text);
        Assert.NotNull(Field<MutatorBase>(card, "negativeMutator"));

        var background = Field<Image>(card, "background").transform;
        Do("hover Card2", "wait 0.3");
        // Hovering lifts the card background by 30 and scales it by 1.2; moving the hover to
        // another card returns it to rest.
        Assert.Equal(30f, background.localPosition.y, 2);
        Assert.Equal(1.2f, background.localScale.x, 2);
        Do("hover Card1", "wait 0.3");
        Assert.Equal(0f, background.localPosition.y, 2);
        Assert.Equal(1f, background.localScale.x, 2);
    }

    [Fact]
    public void CardClick_AppliesBoth_TakesThemFromThePools_HidesTheCards_AndResumes()
    {
        StartQuiet();
        var manager = Get<MutatorCardsManager>("MutatorCards");
        var positives = Field<List<MutatorBase>>(manager, "positiveMutators");
        var negatives = Field<List<MutatorBase>>(manager, "negativeMutators");
        var vampirism = Mutator<VampirismMutator>();
        var recoil = Mutator<StrongRecoilMutator>();
        // Narrowing each pool to one mutator makes the clicked card's pair known.
        positives.RemoveAll(m => m != vampirism);
        negatives.RemoveAll(m => m != recoil);
        GM.ScoreValue += 30;
        Do("wait 0.6", "click Card3", "wait 0.4");
        Assert.Same(vampirism, GM.VampirismMutator);
        Assert.Same(recoil, GM.StrongRecoilMutator);
        // Applying a card removes its mutators from the pools, so with one of each nothing
        // remains.
        Assert.Empty(positives);
        Assert.Empty(negatives);
        Assert.False(manager.AvailableMutatorsExists);
        Assert.Null(Find("Card3"));
        Assert.Equal(0f, Get<Image>("BlackBack").color.a, 2);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void TimedMutators_DegradeHealth_JamTheWeapon_InvertControls_AndAutoShoot_EvenAfterHits()
    {
        StartQuiet();
        var weapon = P.GetComponentInChildren<Weapon>();
        // All four mutators run together; with no enemy present, no shot is fired during the first
        // 2.1 s.
        Mutator<HealthDegradationMutator>().Apply();
        Mutator<InvertControlsMutator>().Apply();
        Mutator<WeaponJamMutator>().Apply();
        Mutator<AutoShotMutator>().Apply();
        Do("wait 2.1");
        Assert.Equal(0, Clips("PlayerShoot"));
        Spawn<MeleeEnemy>("MeleeEnemy", 7, 0);
        Do("wait 0.02");
        // Disabling the enemy's behaviour keeps it still as an auto-shot target.
        Find("MeleeEnemy(Clone)").GetComponent<MeleeEnemy>().enabled = false;
        Do("wait 2");
        Assert.Equal(1, Clips("PlayerShoot"));
        Do("wait 1");
        Assert.Equal(97f, Health(P));
        Assert.Equal("Нужна субстанция!", Get<TMP_Text>("PopupText").text);
        Do("wait 0.5");
        P.Damage(10);
        Do("wait 2.5");
        Assert.True(weapon.IsBroken);
        Do("wait 2");
        Assert.False(weapon.IsBroken);
        Assert.True(P.InvertControl);
        Assert.Equal("Я запутался!", Get<TMP_Text>("PopupText").text);
        // 97 − 10 from the hit leaves 87, and further degradation brings it to 84.
        Assert.Equal(84f, Health(P));
        Do("wait 3");
        Assert.False(P.InvertControl);
    }
}
