/*
 * Builds note objects from a loaded sheet and scrolls them downward in step with music playback.
 * Awake swaps the placeholder gear objects for skin-specific instances and links their buttons and
 * judge lines, and Start prepares the music and then hands control to the derived class through
 * StartGenerator. SetupGenerator rebuilds noteList from a bundle, remapping lanes by the chosen
 * pattern. UpdateMove, ShowingNote and ChangeSpeed are protected for derived classes to call.
 * Scroll time is shared through the static deltaCurrentSec and deltaCurrentMilliSec, which are
 * resynced to the audio sample clock when they drift.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public abstract class Generator : MonoBehaviour
{
    #region Serialize Field
    [Header("Video")]
    [SerializeField] private AudioSource musicAudio;
    [SerializeField] private VideoPlayer musicVideo;

    [Header("Note")]
    [SerializeField] protected Transform noteParent;
    [SerializeField] protected Note notePrefab;
    [SerializeField] protected LongNote longNotePrefab;

    [Header("Beat")]
    [SerializeField] protected RectTransform syncPivot;
    [SerializeField] protected BeatBarManager beatManager;

    [Header("Gear")]
    [SerializeField] protected Transform gearBackPivot;
    [SerializeField] protected GearBack gearBack;
    [SerializeField] protected Transform gearBasePivot;
    [SerializeField] protected GearBase gearBase;

    [Header("Judgement")]
    [SerializeField] protected Judgement judgement;
    #endregion 

    public static Generator Instance { get; private set; }

    public static bool isPauseGame { get; protected set; } = false;
    public static string playMusicName { get; private set; }
    /// <summary>
    /// Static, so it outlives this component; UpdateMove advances it by frame time and
    /// SetPositionForce snaps it to the audio position.
    /// </summary>
    public static double deltaCurrentSec = 0;
    public static double deltaCurrentMilliSec = 0;

    #region Global Variable
    protected List<Note> noteList;

    protected Music music;
    /// <summary>
    /// Hides Component.transform with a cached copy assigned in Awake, so it must be set before
    /// Start or any move method runs.
    /// </summary>
    protected new Transform transform;
    protected RectTransform rect;
    protected bool isLockChangeSpeed = false;

    protected bool isEditMode = false;
    #endregion

    #region Local Variable
    private Transform root;
    /// <summary>
    /// Y bounds in root-local space, set to 640 and -740 in Awake, that ShowingNote uses to decide
    /// visibility.
    /// </summary>
    private float showAreaTop;
    private float showAreaBottom;
    #endregion

    protected void Awake()
    {
        Instance = this;
        transform = base.transform;
        rect = GetComponent<RectTransform>();

        DirectWav.isMute = false;
        isPauseGame = false;
        music = Music.Instance;
        music.ClearMusic();
        
        root = transform.root;
        showAreaTop = 640;
        showAreaBottom = -740;

        Singleton<DirectWav>.Instance.ChangeCurrent();

        // The serialized gear objects are placeholders; they are destroyed and the fields are
        // reassigned to instances from the skin's gear bundle.
        Destroy(gearBack.gameObject);
        Destroy(gearBase.gameObject);

        SKIN_ID skin = BundlePackage.closet.skinID;
        // RANDOM is resolved to one of the skins the closet reports as owned.
        if(skin == SKIN_ID.RANDOM)
        {
            skin = BundlePackage.closet.GetRandomHaveSkin();
        }

        gearBack = Instantiate(BundlePackage.resourceBundle.GetGearBundle(skin).gearBasement, gearBackPivot);
        gearBase = Instantiate(BundlePackage.resourceBundle.GetGearBundle(skin).gearBase, gearBasePivot);
        gearBack.Setup(isWhite:false);
        gearBase.Setup();

        // gearBack receives gearBase's buttons and judgement receives gearBack's judge lines, so
        // both instances must exist and be set up first.
        gearBack.SetupButtons(gearBase.GetGearButtons());
        judgement.SetupJudgeLine(gearBack.GetJudgeLines());
    }

    protected void Start()
    {
        music.InitMusic(musicAudio, musicVideo);
        noteList = new List<Note>();
        // The prefab is kept inactive; CreateNote activates each instance explicitly.
        notePrefab.gameObject.SetActive(false);

        // Positions the sync pivot and snaps scroll time, which does nothing until
        // music.isSetMusic is true.
        OnApplyChangeSync();

        StartGenerator();
    }

    protected void OnDestroy()
    {
        DirectWav.isMute = false;
    }

    protected abstract void StartGenerator();
    
    public virtual void SetupGenerator(MusicBundle bundle)
    {
        playMusicName = bundle.rootFileName;

        music.SetupMusic(bundle);
        beatManager.Setup();
        Judgement.Instance.Setup();

        // Destroys notes from a previous sheet so repeated calls do not stack notes.
        foreach (Note note in noteList)
        {
            Destroy(note.gameObject);
        }
        noteList.Clear();

        int count = bundle.sheet.key.ToCount();
        // Maps sheet lane to display lane; with 4 keys NORMAL gives [0,1,2,3] and MIRROR gives
        // [3,2,1,0], so lane 0 shows in lane 3.
        int[] noteIndexConvert = Enumerable.Range(0, count).ToArray();
        switch (BundlePackage.closet.pattern)
        {
            case PATTERN.NORMAL:
                break;
            case PATTERN.MIRROR:
                noteIndexConvert = noteIndexConvert.Reverse().ToArray();
                break;
            case PATTERN.RANDOM:
                noteIndexConvert.Shuffle(100);
                break;
        }

        // Removes notes that NoteData equality treats as duplicates; the sheet's array is replaced
        // only when something was removed.
        NoteData[] filteredNotes = bundle.sheet.notes.Distinct().ToArray();
        if (bundle.sheet.notes.Length != filteredNotes.Length)
        {
            bundle.sheet.notes = filteredNotes;
        }

        for (int i = 0; i < bundle.sheet.notes.Length; i++)
        {
            NoteData data = bundle.sheet.notes[i];
            if(data.type == NOTE.Long)
            {
                // A long note whose head and tail truncate to the same millisecond becomes a
                // single note, e.g. head 1000.2 and tail 1000.9 both give 1000.
                if((int)data.headMilliSec == (int)data.tailMilliSec)
                {
                    data.type = NOTE.Single;
                    data.tailMilliSec = data.headMilliSec;
                }
            }
            
            // Lane is remapped before the note is created, so the instance receives the display
            // lane.
            data.index = noteIndexConvert[data.index];
            CreateNote(data.type == NOTE.Single ? notePrefab : longNotePrefab, data);
        }
        bundle.sheet.OnEndLoad();
        music.OnStopMusic();
    }

    /// <summary>
    /// A negative head is moved to 0 and the tail raised by the same amount, keeping the length:
    /// head -200, tail 800 becomes 0 and 1000.
    /// </summary>
    protected virtual void CreateNote(Note notePrefab, NoteData data, bool isEditMode = false)
    {
        if(data.headMilliSec < 0)
        {
            data.tailMilliSec -= data.headMilliSec;
            data.headMilliSec = 0;
        }

        Note instant = Instantiate(notePrefab, noteParent);
        instant.gameObject.SetActive(true);
        instant.SetNote(music.sheet.key, data, isEditMode);

        noteList.Add(instant);
        // The whole list is re-sorted by head time, then lane, on every insertion, and sibling
        // order is reset to match so later notes draw on top.
        Note[] sortedList = noteList
            .OrderBy(n => n.data.headMilliSec)
            .ThenBy(n => n.data.index)
            .ToArray();

        foreach (Note note in sortedList)
        {
            note.transform.SetAsLastSibling();
        }
        noteList = sortedList.ToList();
    }

    #region Update Method
    /// <summary>
    /// Advances scroll time by frame time and snaps to the audio clock when the gap reaches
    /// Time.deltaTime * 500, e.g. a 0.02 s frame gives a threshold of 10.
    /// </summary>
    protected void UpdateMove()
    {
        deltaCurrentSec += Time.deltaTime;
        float timeDiff = Mathf.Abs((float)(deltaCurrentSec - (music.currentSample / 44100d)));
        float moveMaxValue = Time.deltaTime * 500f;
        if(timeDiff >= moveMaxValue)
        {
            SetPositionForce();
        }
        else
        {
            deltaCurrentMilliSec = deltaCurrentSec * 1000;
            // Downward offset grows with user speed and elapsed seconds.
            transform.localPosition = Vector3.down * (float)(Music.FIXED_BEAT_HEIGHT * BundlePackage.user.UserSpeed * deltaCurrentSec);
            beatManager.OnMove();
        }
    }
    protected void SetPositionForce()
    {
        if(music.isSetMusic == false)
        {
            return;
        }

        // currentSample is divided by 44100 to get seconds.
        deltaCurrentSec = music.currentSample / 44100d;
        deltaCurrentMilliSec = deltaCurrentSec * 1000;
        transform.localPosition = Vector3.down * (float)(Music.FIXED_BEAT_HEIGHT * BundlePackage.user.UserSpeed * deltaCurrentSec);
        beatManager.OnMove();
    }
    protected virtual void ShowingNote()
    {
        for (int i = 0; i < noteList.Count; i++)
        {
            Note note = noteList[i];
            // noteBottom is noteTop plus height; a note whose noteBottom falls below
            // showAreaBottom is hidden, others show only while noteTop is under showAreaTop and
            // noteBottom is above showAreaBottom.
            float noteTop = root.InverseTransformPoint(note.rectTransform.position).y;
            float noteBottom = noteTop + note.rectTransform.sizeDelta.y;
            if(noteBottom < showAreaBottom)
            {
                note.gameObject.SetActive(false);
                continue;
            }

            bool active = (noteTop < showAreaTop && noteBottom > showAreaBottom);
            if(note.gameObject.activeSelf != active)
            {
                note.gameObject.SetActive(active);
            }
        }
    }

    public void OnGetScore(int score)
    {
        gearBase.OnScore(score);
    }

    protected virtual void ChangeSpeed()
    {
        int input = InputChangeSpeed();
        if(input != 0)
        {
            // Returning at a limit skips the sound and the reapply; otherwise speed moves by 0.1
            // per step, e.g. 1.0 with input +1 becomes 1.1, clamped to the user range.
            if(input < 0 && BundlePackage.user.UserSpeed == User.MIN_USER_SPEED)
            {
                return;
            }
            else if(input > 0 && BundlePackage.user.UserSpeed == User.MAX_USER_SPEED)
            {
                return;
            }

            BundlePackage.user.UserSpeed = Mathf.Clamp(BundlePackage.user.UserSpeed + 0.1f * input, User.MIN_USER_SPEED, User.MAX_USER_SPEED);
            if(isEditMode == false)
            {
                AudioManager.Instance.PlaySe(AudioManager.SE.SlideMove, false);
            }
            OnApplyChangeSpeed();
        }
    }

    protected virtual void OnApplyChangeSpeed()
    {
        gearBase.OnSpeed(BundlePackage.user.UserSpeed);
        // Sizes are recalculated before notes reposition, beat bars are rebuilt, then scroll time
        // is snapped to the audio.
        music.CalculateSize();
        foreach (Note note in noteList)
        {
            note.UpdatePosition();
        }
        beatManager.Setup();
        SetPositionForce();
    }

    protected virtual int InputChangeSpeed()
    {
        // While a window is showing, the speed option is switched on or off to match the lock.
        if(Windows.isShowing && OptionSpeed.Instance != null)
        {
            OptionSpeed.Instance.OnSwitchActive(isLockChangeSpeed == false);
        }

        if (isLockChangeSpeed)
        {
            return 0;
        }

        // Either digit key must be held; InputPressed.UpdateSpeed then chooses the direction, -1
        // for 1 and +1 for 2.
        if (Input.GetKey(KeyCode.Alpha1) || Input.GetKey(KeyCode.Alpha2))
        {
            switch (InputPressed.UpdateSpeed())
            {
                case KeyCode.Alpha1:
                    return -1;
                case KeyCode.Alpha2:
                    return 1;
                default:
                    return 0;
            }
        }
        return 0;
    }

    protected virtual void OnApplyChangeSync()
    {
        // Moves the sync pivot to the user's note sync height, then resyncs scroll position.
        syncPivot.localPosition = new Vector3(0, User.NoteSyncHeight, 0);
        SetPositionForce();
    }
    #endregion
}
