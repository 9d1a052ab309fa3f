/*
 * Plays sprite-sheet clips on a SpriteRenderer by swapping sprites at each clip's frame rate. A
 * clip is picked by name or index, and PlayInternal resets the frame, timer and play state and
 * shows the first frame at once. Update advances frames on a timer, and NextFrame loops or stops
 * at the clip's end. The clip at index 0 is started in Awake.
 */
using UnityEngine;
using System.Linq;

public class FrameAnimationController : MonoBehaviour
{
    [System.Serializable]
    public class AnimationClip
    {
        public string Name;
        public Sprite[] Frames;
        public float FrameRate = 12f;
        public bool Loop = true;
    }

    [SerializeField] private SpriteRenderer spriteRenderer;
    [SerializeField] private AnimationClip[] animations;

    /// <summary>
    /// Starts at 0, so the first clip in the list plays from Awake.
    /// </summary>
    private int currentClipIndex = 0;

    /// <summary>
    /// Hash of the name of the last clip started through PlayAnimation(int); it stays 0 until then.
    /// </summary>
    private int currentClipHash;
    private bool isPlaying = false;
    private bool isPaused = false;
    private float timer = 0f;
    private int currentFrame = 0;

    private void Awake()
    {
        PlayInternal(currentClipIndex);
    }

    private void Update()
    {
        if (!isPlaying || isPaused || currentClipIndex < 0 || animations[currentClipIndex] == null || animations.Length == 0)
            return;

        timer += Time.deltaTime;
        float frameDuration = 1f / animations[currentClipIndex].FrameRate;

        // The timer is reset to 0, not reduced by frameDuration, so at most one frame advances per
        // Update; at 12 fps each frame lasts about 0.083 s or slightly longer.
        if (timer >= frameDuration)
        {
            NextFrame();
            timer = 0f;
        }
    }

    public void PlayAnimation(string animationName)
    {
        // Asking for the clip that is already current does nothing, so callers can request it
        // every step without restarting it.
        if (currentClipHash == animationName.GetHashCode())
            return;

        for (int i = 0; i < animations.Length; i++)
        {
            if (animations[i].Name == animationName)
            {
                PlayAnimation(i);
                return;
            }
        }

        Debug.LogWarning($"Анимация '{animationName}' не найдена!");
    }

    public void PlayAnimation(int index)
    {
        if (index < 0 || index >= animations.Length)
        {
            Debug.LogWarning($"Индекс анимации {index} вне диапазона!");
            return;
        }

        // A clip without frames is not switched to, so the current one keeps playing.
        if (!PlayInternal(index))
            return;

        // Set only after a successful switch, so a rejected clip leaves the current hash in place.
        currentClipHash = animations[index].Name.GetHashCode();
    }

    public void StopAnimation()
    {
        // The sprite is left as it is; only the playback state is reset.
        isPlaying = false;
        isPaused = false;
        currentFrame = 0;
        timer = 0f;
    }

    public void Pause() => isPaused = true;
    public void Resume() => isPaused = false;

    public string GetCurrentAnimation()
    {
        if (currentClipIndex >= 0 && currentClipIndex < animations.Length)
            return animations[currentClipIndex].Name;
        return "None";
    }

    public bool Exists(string clipName)
    {
        // Matches by exact name, and is also true for clips without frames, which PlayAnimation
        // then refuses.
        return animations.Any(anim => anim.Name == clipName);
    }

    private void NextFrame()
    {
        if (currentClipIndex < 0) return;

        currentFrame++;

        // With 4 frames, stepping past index 3 either wraps to 0 or, for a non-looping clip, stops
        // with frame 3 still shown.
        if (currentFrame >= animations[currentClipIndex].Frames.Length)
        {
            if (animations[currentClipIndex].Loop)
                currentFrame = 0;
            else
            {
                StopAnimation();
                return;
            }
        }

        spriteRenderer.sprite = animations[currentClipIndex].Frames[currentFrame];
    }

    private bool PlayInternal(int index)
    {
        // Clips without frames are not started, and the previous clip and playback state are kept.
        if (index < 0 || animations[index].Frames == null || animations[index].Frames.Length == 0)
        {
            Debug.LogWarning("Нет кадров для анимации!");
            return false;
        }

        currentClipIndex = index;
        isPlaying = true;
        isPaused = false;
        currentFrame = 0;
        timer = 0f;

        // The first frame is shown at once instead of after one frame duration.
        spriteRenderer.sprite = animations[currentClipIndex].Frames[0];
        return true;
    }
}
