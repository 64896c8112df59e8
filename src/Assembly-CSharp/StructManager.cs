/*
 * Holds serializable data set in the Unity Inspector: a gear skin bundle, a note timing record and
 * song metadata. GearBundle's two note getters share IsInside to choose between the In and Out
 * sprite of a pair. They use the circle pair when isCircle is true and the normal pair otherwise.
 */
using System;
using UnityEngine;

[Serializable]
public class GearBundle
{
    [Header("Gear")]
    public SKIN_ID gearID;
    public GearBack gearBasement;
    public GearBase gearBase;

    [Header("Preview")]
    public Sprite previewLine;
    public Sprite previewCharacter;

    [Header("JudgeBar")]
    public Sprite judgeBarNormal;
    public Sprite judgeBarCircle;

    [Header("Note")]
    [SerializeField]
    NoteSprite singleNote;
    [SerializeField]
    NoteSprite longNote;
    [SerializeField]
    NoteSprite singleNoteC;
    [SerializeField]
    NoteSprite longNoteC;

    [Header("Audio")]
    public GearAudio audio;

    /// <summary>
    /// Example: KEY.Key6, index 4, isCircle true returns singleNoteC.In; index 0 with the same
    /// arguments returns singleNoteC.Out.
    /// </summary>
    public Sprite GetSingleNote(KEY key, int index, bool isCircle)
    {
        bool isInside = IsInside(key, index);
        if (isCircle) return isInside ? singleNoteC.In : singleNoteC.Out;
        else return isInside ? singleNote.In : singleNote.Out;
    }
    public Sprite GetLongNote(KEY key, int index, bool isCircle)
    {
        bool isInside = IsInside(key, index);
        if (isCircle) return isInside ? longNoteC.In : longNoteC.Out;
        else return isInside ? longNote.In : longNote.Out;
    }

    /// <summary>
    /// Marks lanes 1 and 2 on Key4 and lanes 1 and 4 on Key6 as inside; any other KEY value always
    /// yields false, so only Out sprites are used.
    /// </summary>
    bool IsInside(KEY key, int index)
    {
        if (key == KEY.Key4)
        {
            if (index == 1 || index == 2) return true;
        }
        else if (key == KEY.Key6)
        {
            if (index == 1 || index == 4) return true;
        }
        return false;
    }

    [Serializable]
    public class NoteSprite
    {
        public Sprite Out;
        public Sprite In;
    }
    [Serializable]
    public class GearAudio
    {
        public AudioClip equip;
        public AudioClip fullCombo;
        public AudioClip[] gameOver;

        /// <summary>
        /// Hands back whatever GetRandom yields for gameOver on each call.
        /// </summary>
        public AudioClip GetGameOver()
        {
            return gameOver.GetRandom();
        }
    }
}

[Serializable]
public struct NoteData
{
    public NOTE type;
    public int index;
    public double headMilliSec;
    public double tailMilliSec;
}

[Serializable]
public class MusicInfo
{
    public string title;
    public string artist;
    public string url;
    public string version;
    public float bpm;
    public int time;
    public MUSIC_CATEGORY musicCategory;
    public STORY_CATEGORY storyCategory;
}
