/*
 * Holds clips grouped by Sound and plays a random clip from the first group of the requested type
 * that has any clips. It plays on the given source, or on its own if none is given. Awake stores
 * the instance in the static Instanse, and nothing plays if no group matches.
 */
using UnityEngine;

/// <summary>
/// Проигрывает случайный клип нужного типа звука на переданном источнике или на своём
/// </summary>
public class AudioManager : MonoBehaviour
{
    [SerializeField] private TypedAudio[] audios;
    [SerializeField] private AudioSource audioSource;

    public static AudioManager Instanse { get; private set; }

    private void Awake()
    {
        Instanse = this;
    }

    public void Play(Sound sound, AudioSource source = null)
    {
        foreach (var typedAudio in audios)
        {
            if (typedAudio.Type != sound || typedAudio.Clips == null || typedAudio.Clips.Length == 0)
                continue;

            // Random.Range with integers leaves out the upper bound, so the index runs from 0 to
            // Length - 1.
            var clip = typedAudio.Clips[Random.Range(0, typedAudio.Clips.Length)];
            (source != null ? source : audioSource).PlayOneShot(clip);
            return;
        }
    }
}
