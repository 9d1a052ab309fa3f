/*
 * Covers the scene flow from the intro sequence to game over, the boss and the ending with
 * credits, all driven through timed Do steps and Host. Level-ups are made immediate by EmptyPools,
 * so scores can cross several levels in one assignment. The ending test measures the camera shake
 * frame by frame and times the later checks from when that measurement began.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static G;

public class SceneFlowTests
{
    [Fact]
    public void Intro_FadesEachImageInHoldsAndOut_ThenLoadsGameScene()
    {
        Start("Intro");
        // Each intro image fades in, holds and fades out before the next; the checks sample the
        // first image held, then fading, then gone.
        Do("wait 1.1");
        Assert.Equal(1f, Get<CanvasGroup>("IntroImage1").alpha, 2);
        Assert.Equal(0f, Get<CanvasGroup>("IntroImage2").alpha, 2);
        Do("wait 3.4");
        Assert.InRange(Get<CanvasGroup>("IntroImage1").alpha, 0.05f, 0.95f);
        Do("wait 1.5");
        Assert.Equal(0f, Get<CanvasGroup>("IntroImage1").alpha, 2);
        Assert.True(Get<CanvasGroup>("IntroImage2").alpha > 0.5f);
        Do("wait 8.9");
        // At 14.9 s the intro is still showing and by 15.2 s the game scene has loaded.
        Assert.Equal("Intro", Host.ActiveScene);
        Do("wait 0.3");
        Assert.Equal("GameScene", Host.ActiveScene);
        Assert.NotNull(Find("Player"));
    }

    [Fact]
    public void GameOver_DeadPlayerVanishesWithSound_AndRestartReloadsTheScene()
    {
        StartQuiet();
        var player = P;
        GM.ScoreValue += 30;
        // A card is picked and a mutator applied before death, so the restart is checked to come
        // up at level 1 and text 1 anyway.
        Do("wait 1", "click Card1");
        Mutator<DoubleShotMutator>().Apply();
        Do("press Attack", "wait 0.02");
        P.Damage(1000);
        Do("wait 0.02");
        Assert.False(player.gameObject.activeSelf);
        Assert.Equal(1, Clips("PlayerDeath"));
        Assert.NotNull(Find("GameOver"));

        Do("click Restart", "wait 0.3");
        // Restart reloads the scene, so P is a new player instance.
        Assert.NotSame(player, P);
        Assert.True(P.gameObject.activeInHierarchy);
        Assert.Equal(1, GM.ScoreLevel);
        Assert.Null(Find("GameOver"));
        Assert.Equal("1", Get<TMP_Text>("LevelText").text);
    }

    [Fact]
    public void Boss_SpawnsAtItsLevelWithWarning_AndItsDeathEndsTheGame()
    {
        StartQuiet();
        EmptyPools();
        // 30 + 50 + 80 = 160 takes the score to level 4 without the boss; the next 100 reaches
        // level 5, which spawns it.
        GM.ScoreValue += 30 + 50 + 80;
        Assert.Equal(4, GM.ScoreLevel);
        Assert.Null(Find("Boss(Clone)"));
        GM.ScoreValue += 100;
        Assert.Equal(5, GM.ScoreLevel);
        var boss = Get<Boss>("Boss(Clone)");
        Assert.Equal("Что-то приближается", Get<TMP_Text>("PopupText").text);

        Do("wait 0.04");
        boss.Damage(10000);
        Assert.True(GM.GameIsEnded);
    }

    [Fact]
    public void End_StopsSpawningAndFadesToWhite_ThenWinScreenTextButtonsCreditsAndExit()
    {
        // Start without the quiet setup lets enemies spawn, so the ending can be seen clearing
        // them.
        Start();
        Do("wait 0.5");
        Assert.NotNull(Find("MeleeEnemy(Clone)"));
        GM.EndGame();
        Do("wait 0.1");
        Assert.Null(Find("MeleeEnemy(Clone)"));
        Assert.NotEqual(Vector3.zero, Get<Unity.Cinemachine.CinemachineCameraOffset>("CinemachineCamera").Offset);
        var back = Get<Image>("BlackBack");
        Assert.Equal((1f, 1f, 1f), (back.color.r, back.color.g, back.color.b));
        Do("wait 2.9");
        Assert.InRange(back.color.a, 0.3f, 0.9f);
        Assert.Null(Find("Win"));

        var shaker = Get<ProgressiveCameraShaker>("CinemachineCamera");
        int frames = 0;
        // Waits in 0.02 s steps while the shaker's private flag is set, counting the steps.
        for (; Field<bool>(shaker, "isShaking"); frames++) Do("wait 0.02");
        Assert.Equal(Vector3.zero, Get<Unity.Cinemachine.CinemachineCameraOffset>("CinemachineCamera").Offset);
        // Subtracting frames × Host.FrameTime from 3.1 makes the Win check land 3.1 s after the
        // counting loop began, however long the shake lasted.
        Host.Run(3.1f - frames * Host.FrameTime);
        Assert.Null(Find("MeleeEnemy(Clone)"));
        Assert.NotNull(Find("Win"));
        Do("wait 2.1");
        Assert.Equal(1f, Get<TMP_Text>("WinText").color.a, 2);
        // The win text is fully shown before the buttons become usable; they enable about 2 s
        // later.
        Assert.False(Get<Button>("Exit").interactable);
        Do("wait 2");
        Assert.True(Get<Button>("Exit").interactable && Get<Button>("Credits").interactable);
        Assert.Equal(1f, Get<CanvasGroup>("Credits").alpha, 2);

        Do("click Credits", "wait 4.1");
        Assert.Equal(0f, Get<TMP_Text>("WinText").color.a, 2);
        Assert.Equal(1f, Get<TMP_Text>("CreditsText").color.a, 2);
        Do("click Exit");
        Assert.True(Host.QuitRequested);
    }

    /// <summary>
    /// Clears only the positive pool; the other tests rely on that alone to make level-ups subtract
    /// at once with no card round.
    /// </summary>
    internal static void EmptyPools()
    {
        var manager = Get<MutatorCardsManager>("MutatorCards");
        Field<List<MutatorBase>>(manager, "positiveMutators").Clear();
    }
}
