/*
 * Serializable pairing of one Sound value with an array of clips.
 */
using UnityEngine;

[System.Serializable]
public class TypedAudio
{
    public Sound Type;
    public AudioClip[] Clips;
}
