/*
 * Plays the hit sound at the setting's volume unless the shared static mute flag is set.
 */
using UnityEngine;

public class DirectWav : Singleton<DirectWav>
{
    #region Serialize Field
    [SerializeField] private AudioSource source;
    #endregion

    public static bool isMute = false;

    public void ChangeCurrent()
    {
        // Copies the current volume setting; later changes need another call.
        source.volume = BundlePackage.setting.hitVolume;
    }

    public void Play()
    {
        if (isMute == false)
        {
            source.Play();
        }
    }
}
