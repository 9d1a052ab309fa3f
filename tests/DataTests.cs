/*
 * Checks the frame animator by stepping Host.Run in a scene built from Build helpers, and checks
 * the one-based Get clamp of the MutationLevels and Weapons assets.
 */
using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void FrameAnimation_LoopsNamedClips_HoldsTheLastFrameOfAOneShot_PausesStops_AndKnowsItsClips()
    {
        FrameAnimationController animator = null;
        SpriteRenderer sprite = null;
        Host.Reset();
        Host.RegisterScene("Animation", () =>
        {
            var go = new GameObject("Animated");
            sprite = go.AddComponent<SpriteRenderer>();
            animator = Build.Add<FrameAnimationController>(go, ("spriteRenderer", sprite),
                ("animations", new[] { Build.Clip("Walk", Build.Frames("walk", 3)), Build.Clip("Die", Build.Frames("die", 2), false),
                    Build.Clip("Empty", new Sprite[0]) }));
        });
        Host.LoadScene("Animation");
        Assert.Equal("walk_0", sprite.sprite.name);
        Host.Run(0.1f);
        Assert.Equal("walk_1", sprite.sprite.name);
        // Three walk frames at 0.1 s each wrap back to walk_0 at 0.3 s.
        Host.Run(0.2f);
        Assert.Equal("walk_0", sprite.sprite.name);
        animator.Pause();
        Host.Run(0.3f);
        Assert.Equal("walk_0", sprite.sprite.name);
        animator.Resume();
        Host.Run(0.1f);
        Assert.Equal("walk_1", sprite.sprite.name);
        // A clip with no frames is ignored, so Walk keeps playing and advances to walk_2.
        animator.PlayAnimation("Empty");
        Host.Run(0.1f);
        Assert.Equal("walk_2", sprite.sprite.name);
        Assert.Equal("Walk", animator.GetCurrentAnimation());

        animator.PlayAnimation("Die");
        Assert.Equal("die_0", sprite.sprite.name);
        // Die is built with loop false, so after 0.4 s it holds its last frame, die_1, instead of
        // wrapping.
        Host.Run(0.4f);
        Assert.Equal("die_1", sprite.sprite.name);
        animator.PlayAnimation("Fly");
        Assert.Equal("Die", animator.GetCurrentAnimation());
        Assert.True(animator.Exists("Walk"));
        Assert.False(animator.Exists("walk"));

        animator.PlayAnimation("Walk");
        animator.StopAnimation();
        // StopAnimation leaves the first frame showing, and running time no longer advances it.
        Host.Run(0.3f);
        Assert.Equal("walk_0", sprite.sprite.name);
    }

    [Fact]
    public void LevelsAndWeapons_Get_ClampsAOneBasedLevel()
    {
        var levels = Build.Asset<MutationLevels>(("levels", new[] { new MutationLevels.LevelData { level = 1 }, new MutationLevels.LevelData { level = 2 } }));
        // Levels are one-based: 0 clamps to the first entry, 2 maps to index 1, and 9 clamps to
        // the last.
        Assert.Equal(1, levels.Get(0).level);
        Assert.Equal(2, levels.Get(2).level);
        Assert.Equal(2, levels.Get(9).level);
        var weapons = Build.Asset<Weapons>(("weapons", Build.Frames("weapon", 2)));
        // Weapons use the same clamp: -1 gives weapon_0, 2 gives index 1, and 5 gives the last.
        Assert.Equal("weapon_0", weapons.Get(-1).name);
        Assert.Equal("weapon_1", weapons.Get(2).name);
        Assert.Equal("weapon_1", weapons.Get(5).name);
    }
}
