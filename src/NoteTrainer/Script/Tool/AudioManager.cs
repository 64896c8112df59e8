/*
 * Plays a sound effect by enum value, optionally looping, on one shared source, so a new effect
 * replaces the one playing.
 */
using UnityEngine;

public class AudioManager : Singleton<AudioManager>
{
    public enum SE { SlideMove }

    #region Serialize Field
    [SerializeField] private AudioSource seSource;
    [SerializeField] private AudioClip[] seClips;
    #endregion

    public void PlaySe(SE se, bool isLoop)
    {
        // seClips must have an entry at the effect's enum index.
        seSource.clip = seClips[(int)se];
        seSource.loop = isLoop;
        seSource.Play();
    }
}
