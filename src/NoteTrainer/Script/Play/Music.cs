/*
 * Single shared holder for the current song's audio, video and timing. InitMusic must supply the
 * audio and video players before SetupMusic or Play. SetupMusic loads a bundle's clip, video and
 * sheet and derives the song length, the sixteenth-note length and the pixel scale. Notes and bar
 * lines read these values to place themselves.
 */
using UnityEngine;
using UnityEngine.Video;

public class Music
{
    /// <summary>
    /// Created once at type load; every caller shares this instance.
    /// </summary>
    public static Music Instance { get; } = new Music();

    // 속도 1일 때 1초에 내려오는 픽셀
    public const float FIXED_BEAT_HEIGHT = 250;

    #region Global Variable
    public MusicSheet sheet { get; private set; }
    public bool isSetMusic { get; private set; }
    /// <summary>
    /// False before InitMusic instead of throwing.
    /// </summary>
    public bool isPlaying => audio != null && audio.isPlaying;
    public int currentSample => audio != null ? audio.timeSamples : 0;
    public int maxSample { get; private set; }
    public float maxTime { get; private set; }
    public double endMilliSec { get; private set; }
    public double notePerMilliSec { get; private set; }
    public float pixelPerMilliSec { get; private set; }
    #endregion

    #region Local Variable
    private AudioSource audio;
    private VideoPlayer video;
    #endregion

    public void InitMusic(AudioSource audio, VideoPlayer video)
    {
        this.audio = audio;
        this.video = video;
    }

    /// <summary>
    /// Drops the sheet and flag but doesn't stop playback.
    /// </summary>
    public void ClearMusic()
    {
        isSetMusic = false;
        sheet = null;
    }

    public void SetupMusic(MusicBundle bundle)
    {
        sheet = bundle.sheet;
        audio.clip = bundle.audioClip;
        video.url = bundle.videoUrl;

        // At 120 BPM a sixteenth note is 60000 / 120 / 4 = 125 ms; a 90 s clip ends at 90000 ms.
        maxSample = audio.clip.samples;
        maxTime = audio.clip.length;
        endMilliSec = maxTime * 1000d;
        // 16분 음표 하나의 길이
        notePerMilliSec = 60000d / bundle.info.bpm / 4;

        CalculateSize();
        isSetMusic = true;
    }

    /// <summary>
    /// Must be called again after the speed changes; existing notes and bars keep the old positions
    /// until they are repositioned.
    /// </summary>
    public void CalculateSize()
    {
        pixelPerMilliSec = FIXED_BEAT_HEIGHT * BundlePackage.user.UserSpeed / 1000f;
    }

    public void OnStopMusic()
    {
        audio.Stop();
        video.Stop();
        audio.timeSamples = 0;
        // Resets the generator's shared clock along with the audio position, so note positions
        // restart from 0.
        Generator.deltaCurrentSec = 0;
        Generator.deltaCurrentMilliSec = 0;
    }

    public void Play()
    {
        audio.Play();
        video.Play();
    }
}
