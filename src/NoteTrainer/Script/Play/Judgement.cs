/*
 * Judges player or automatic input against timed notes on each lane and turns each result into
 * score, combo and UI feedback. Setup derives the timing windows from the game mode and
 * SetupJudgeLine supplies the lanes; both must run before SetupNote, which reads them to fill the
 * lane queues and create the Record. Each frame, LateUpdate handles key releases, then presses
 * against each lane's front note, then notes that have passed, then the end check. Every outcome
 * goes through HitNote, a long note continues in a coroutine after its head is hit, and
 * RemoveRemaining counts notes down to publish the final score.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Lordetra.UserRecord;

public class Judgement : Singleton<Judgement>
{
    /// <summary>
    /// When set, auto play does not drive the lane press visuals.
    /// </summary>
    public static bool isEditor = false;

    /// <summary>
    /// Shared holder that RemoveRemaining fills from the record when the last note resolves.
    /// </summary>
    public static ScoreBase result;

    #region Serialize Field
    [Header("Event")]
    [SerializeField] private UnityEvent<JUDGE, int> onHitNote;
    [SerializeField] private UnityEvent onMissNote;
    [SerializeField] protected UnityEvent onEndJudge;
    #endregion

    #region Global Variable
    protected Music music;
    private DirectWav hitSource;

    [SerializeField] private bool isAutoPlay = false;

    [SerializeField] private bool isPlusMode = false;
    private bool isShowRate;

    private JudgeLine[] judgeLines;
    private JUDGE[] judgeTypes;
    private Record record;

    protected ComboUI comboUI;
    protected JudgeUI judgeUI;

    protected bool isSetupJudgement = false;
    /// <summary>
    /// Counts notes not yet resolved; reaching zero finalises the score in RemoveRemaining.
    /// </summary>
    protected int remainingNote = 0;
    /// <summary>
    /// Time in ms after which EndJudgeCheck raises onEndJudge.
    /// </summary>
    private double lastNoteMilliSec;
    /// <summary>
    /// Used together with lastHitNoteIndex to throttle the hit sound in UserInput.
    /// </summary>
    private double lastInputMilliSec;
    private int lastHitNoteIndex;

    public const double ONE_FRAME_MILLISEC = 16.67;
    /// <summary>
    /// Multipliers of JUDGE_FRAME_MILLISEC per judge, growing from Perfect onward, so later judges
    /// get wider windows. In OFF mode the base is 16.67 × 4.2 = 70.014 ms, giving Perfect ±70.014
    /// ms and the next judge ±105.021 ms.
    /// </summary>
    private readonly double[] judgeRates = new double[] { 1, 1.5, 2.1, 2.3, 2.5 };
    private double JUDGE_FRAME_MILLISEC;
    private Dictionary<JUDGE, double> judgeMillSec;
    /// <summary>
    /// Judges at or after this value count as failures: Miss in OFF or AUTO, Bad in PLUS, and Good
    /// after SetupHellMode.
    /// </summary>
    protected JUDGE cutJudge;

    /// <summary>
    /// Spacing between long-note combo ticks, four times Music.notePerMilliSec.
    /// </summary>
    private double longNoteOffsetTime;

    private CARD noobProCard = CARD.None;
    private float addingRatio = 0;
    private int noobProPercent = 0;
    #endregion

    protected void Start()
    {
        music = Music.Instance;
        comboUI = ComboUI.Instance;
        judgeUI = JudgeUI.Instance;
        hitSource = DirectWav.Instance;

        result = new ScoreBase();

        judgeTypes = new JUDGE[(int)JUDGE.TYPE_MAX];
        for (int i = 0; i < judgeTypes.Length; i++)
        {
            judgeTypes[i] = (JUDGE)i;
        }

        isShowRate = BundlePackage.closet.isShowRate;
    }

    public void Setup()
    {
        isPlusMode = BundlePackage.closet.isPlusMode;

        GAMEMODE mode = BundlePackage.closet.gameMode;
        // Modes not listed here leave the previous window base and cutJudge in place.
        switch (mode)
        {
            case GAMEMODE.OFF:
            case GAMEMODE.AUTO:
                JUDGE_FRAME_MILLISEC = ONE_FRAME_MILLISEC * 4.2;
                cutJudge = JUDGE.Miss;
                break;
            case GAMEMODE.PLUS:
                JUDGE_FRAME_MILLISEC = ONE_FRAME_MILLISEC * 2.5;
                cutJudge = JUDGE.Bad;
                break;
        }

        judgeMillSec = new Dictionary<JUDGE, double>();
        // Rebuilding from the base drops any widening from UpdateJudgeMillSecRate, but addingRatio
        // itself is kept and returns on the next call.
        for (JUDGE type = JUDGE.Perfect; type < JUDGE.TYPE_MAX; type++)
        {
            judgeMillSec[type] = JUDGE_FRAME_MILLISEC * judgeRates[(int)type];
        }

        longNoteOffsetTime = Music.Instance.notePerMilliSec * 4;
    }

    public void SetupJudgeLine(JudgeLine[] judgeLines)
    {
        this.judgeLines = judgeLines;
    }

    public void SetupHellMode()
    {
        cutJudge = JUDGE.Good;
    }

    /// <summary>
    /// Widens every window by a cumulative amount: each call adds ratio to addingRatio, and every
    /// rate gains addingRatio/100. For example, two calls with 10 in OFF mode make Perfect 70.014 ×
    /// 1.2 = 84.017 ms. judgeMillSec must already exist from Setup.
    /// </summary>
    public void UpdateJudgeMillSecRate(float ratio)
    {
        addingRatio += ratio;
        for (JUDGE type = JUDGE.Perfect; type < JUDGE.TYPE_MAX; type++)
        {
            judgeMillSec[type] = JUDGE_FRAME_MILLISEC * (judgeRates[(int)type] + (addingRatio * 0.01f));
        }
    }

    protected void LateUpdate()
    {
        // Release runs before the gate, so lane highlights clear even while music is unset or a
        // window is showing.
        UserRelease();

        if (!music.isSetMusic || Windows.isShowing)
        {
            return;
        }

        // Input is judged before MissCheck, so a press in the last frame of a note's window still
        // counts.
        UserInput();
        MissCheck();
        EndJudgeCheck();
    }

    public void SetupNote(List<Note> noteList)
    {
        List<Note> newList = new List<Note>();
        // Playback position in ms from the sample cursor; the double cast keeps the division
        // fractional. For example, sample 441000 of 4410000 in a 100 s track gives 10000 ms.
        double currentMilliSec = (double)music.currentSample / music.maxSample * (music.maxTime * 1000);
        foreach (Note note in noteList)
        {
            double passedMilliSec = currentMilliSec - note.data.headMilliSec;
            // Keeps notes that are ahead or still inside the Miss window and that start by
            // endMilliSec, so starting mid-song skips notes already gone.
            if(passedMilliSec <= judgeMillSec[JUDGE.Miss] && note.data.headMilliSec <= music.endMilliSec)
            {
                newList.Add(note);
            }
        }
        // Only the local reference changes; the caller's list is untouched.
        noteList = newList;

        foreach (JudgeLine line in judgeLines)
        {
            line.noteList.Clear();
        }
        // Notes go to the lane given by data.index in list order, so each queue's front is
        // whichever of its notes came first in the list.
        foreach (Note note in noteList)
        {
            note.ResetNote();
            judgeLines[note.data.index].noteList.Enqueue(note);
        }

        // maxCombo sums comboCount rather than counting notes, because a long note yields several
        // combos.
        int maxCombo = noteList.Select(n => n.comboCount).Sum();

        int jenihunCardCount = 0;
        // Any exception while reading the equipped card state falls back to zero cards.
        try
        {
            if(BundlePackage.closet.IsEquipMode(BundlePackage.user.selectedBundle.sheet.mode))
            {
                jenihunCardCount = BundlePackage.closet.jenihunCard.Count;
            }
        }
        catch
        {
            jenihunCardCount = 0;
        }
        record = new Record(cutJudge, noteList.Count, maxCombo, jenihunCardCount);
        record.rootFileName = Generator.playMusicName;

        double musicMilliSec = this.music.maxTime * 1000;
        // Starts below any real time; with no notes, the end lands at -2000 ms plus the Miss
        // window.
        double noteMilliSec = -2000;
        foreach (Note n in noteList)
        {
            if (noteMilliSec < n.data.tailMilliSec)
            {
                noteMilliSec = n.data.tailMilliSec;
            }
        }

        // The end is the latest tail plus the Miss window, capped at the track length. For
        // example, a 90000 ms tail in a 120 s track ends at 90000 ms plus the Miss window.
        if (noteMilliSec > musicMilliSec)
        {
            lastNoteMilliSec = musicMilliSec;
        }
        else
        {
            lastNoteMilliSec = noteMilliSec + judgeMillSec[JUDGE.Miss];
        }

        isSetupJudgement = true;

        remainingNote = noteList.Count;
        // These start values let the first successful hit pass the sound throttle in UserInput.
        lastInputMilliSec = -9999;
        lastHitNoteIndex = -1;
    }

    public void SwitchAutoPlay(bool isAutoPlay)
    {
        this.isAutoPlay = isAutoPlay;
    }

    public void SwitchPlusMode(bool isPlusMode)
    {
        this.isPlusMode = isPlusMode;
        // Only the stored mode changes here; the windows and cutJudge follow it on the next Setup.
        BundlePackage.closet.gameMode = isPlusMode ? GAMEMODE.PLUS : GAMEMODE.OFF;
    }

    public double GetPerfectJudgeMilliSec()
    {
        // Returns 0 if the lookup throws, such as before Setup creates the dictionary.
        try
        {
            return judgeMillSec[JUDGE.Perfect];
        }
        catch (System.Exception)
        {
            return 0;
        }
    }

    /// <summary>
    /// Passes both judges to Record.AddJudge; long-note ticks pass None as the second. The call
    /// then fires the miss or hit event depending on cutJudge, and updates combo, score, the
    /// optional rate and the judge text.
    /// </summary>
    protected virtual void HitNote(JUDGE judge, JUDGE recordJudge)
    {
        record.AddJudge(judge, recordJudge);
        if(judge >= cutJudge)
        {
            onMissNote?.Invoke();
        }
        else
        {
            onHitNote?.Invoke(judge, record.Combo);
        }

        comboUI.OnCombo(record.Combo);
        Generator.Instance.OnGetScore(record.noteScore.score);

        if (isShowRate)
        {
            comboUI.OnRate(record.noteScore.rate);
        }

        judgeUI.OnJudge(judge);
    }

    /// <summary>
    /// Returns the narrowest window around noteTime that contains the current time, with each
    /// window scaled by ratio, or None outside all windows. For example, with OFF windows a press
    /// 90 ms early fails Perfect (±70.014) and gets the ±105.021 ms judge. Auto play always returns
    /// Perfect.
    /// </summary>
    protected virtual JUDGE TryJudge(double noteTime, double ratio = 1)
    {
        if (isAutoPlay)
        {
            return JUDGE.Perfect;
        }

        double curTime = Generator.deltaCurrentMilliSec;
        JUDGE judge = JUDGE.None;
        for (JUDGE type = JUDGE.Perfect; type < JUDGE.TYPE_MAX; type++)
        {
            double min = noteTime - judgeMillSec[type] * ratio;
            double max = noteTime + judgeMillSec[type] * ratio;
            if (min <= curTime && curTime <= max)
            {
                judge = type;
                break;
            }
        }
        
        // When a noob-pro card is set, a judge at or past cutJudge becomes Perfect with
        // probability noobProPercent/100, and the card is activated.
        if(judge >= cutJudge && noobProPercent > 0)
        {
            if(Random.value * 100 < noobProPercent)
            {
                judge = JUDGE.Perfect;
                NoteGenerator.Instance.ActiveCard(noobProCard);
            }
        }

        return judge;
    }

    /// <summary>
    /// Runs a long note after its head was judged hitJudge. It awards ticks while the key is held,
    /// judges the release against the tail, and scores a Miss if the release misses every window or
    /// never comes before the deadline.
    /// </summary>
    private IEnumerator IELongNote(Note longNote, JudgeLine line, JUDGE hitJudge, KeyCode key)
    {
        HitNote(hitJudge, JUDGE.None);
        if (isAutoPlay && !isEditor)
        {
            line.Press(true);
        }
        
        // The head already gave one combo, leaving comboCount − 1 ticks.
        int hitCount = longNote.comboCount - 1;
        double headMilliSec = longNote.data.headMilliSec;
        double tailMilliSec = longNote.data.tailMilliSec;
        double nextHitTime = headMilliSec + longNoteOffsetTime;
        // Release deadline: the tail plus 1.5 Miss windows.
        double lastMilliSec = tailMilliSec + judgeMillSec[JUDGE.Miss] * 1.5;
        // In plus mode one tick is held back for the release, so the key must be let go near the
        // tail. Otherwise every tick can fire on time and the loop ends without judging a release.
        // For example, comboCount 5 gives 4 ticks, and plus mode reserves the last one.
        int lastPressHitCount = isPlusMode ? 1 : 0;
        
        bool isMiss = false;
        while (hitCount > 0)
        {
            if (!Generator.isPauseGame)
            {
                double deltaCurTime = Generator.deltaCurrentMilliSec;
                // A tick fires every longNoteOffsetTime, or one per frame once the tail has
                // passed; only the final tick records hitJudge.
                if (hitCount > lastPressHitCount && (deltaCurTime >= tailMilliSec || deltaCurTime >= nextHitTime))
                {
                    hitCount--;
                    nextHitTime += longNoteOffsetTime;
                    HitNote(JUDGE.Perfect, hitCount <= 0 ? hitJudge : JUDGE.None);
                    line.HitEffect();
                }

                bool isPressKeyUp = false;
                if (isAutoPlay && tailMilliSec <= deltaCurTime)
                {
                    isPressKeyUp = true;
                }
                else if(!isAutoPlay)
                {
                    isPressKeyUp = Input.GetKeyUp(key);
                }

                if (isPressKeyUp)
                {
                    // Plus mode judges the release with windows widened 1.5 times.
                    JUDGE lastJudge = TryJudge(tailMilliSec, isPlusMode ? 1.5f : 1);
                    if (lastJudge == JUDGE.None)
                    {
                        HitNote(JUDGE.Miss, JUDGE.Miss);
                        isMiss = true;
                        longNote.OneAwayLongNote();
                    }
                    else
                    {
                        // A good release pays out every remaining tick at once.
                        for (int i = 0; i < hitCount; i++)
                        {
                            HitNote(JUDGE.Perfect, i == hitCount - 1 ? hitJudge : JUDGE.None);
                        }
                        line.HitEffect();
                        longNote.HitEnd();
                    }
                    break;
                }
                else if (deltaCurTime > lastMilliSec)
                {
                    // Holding past the deadline counts as a single Miss, and the remaining ticks
                    // are dropped.
                    HitNote(JUDGE.Miss, JUDGE.Miss);
                    isMiss = true;
                    break;
                }
            }
            // Yields every frame, including while paused, and reads the generator clock afresh on
            // each pass.
            yield return null;
        }

        if (isAutoPlay && !isEditor)
        {
            line.Press(false);
        }
        // The note counts as resolved only after the coroutine finishes.
        RemoveRemaining(longNote, isMiss);
    }

    #region Update

    protected void UserRelease()
    {
        if (isAutoPlay)
        {
            return;
        }
        for (int i = 0; i < judgeLines.Length; i++)
        {
            JudgeLine line = judgeLines[i];
            // 유저가 키를 떼면 Key Press
            if (Input.GetKeyUp(line.mainKey))
            {
                line.Press(false);
            }
        }
    }

    protected void UserInput()
    {
        double curTime = Generator.deltaCurrentMilliSec;
        for (int i = 0; i < judgeLines.Length; i++)
        {
            JudgeLine line = judgeLines[i];

            // 유저가 키를 누르면 Key Press
            if (!isAutoPlay && Input.GetKeyDown(line.mainKey))
            {
                line.Press(true);
            }

            // 판정선에 노트가 있으면 판정 시도
            if (line.noteList.Count > 0)
            {
                bool isJudge = false;
                // Only the front note of each lane can be judged, so a press never skips to a
                // later note.
                double noteTime = line.noteList.Peek().data.headMilliSec;
                // 오토 모드면
                if (isAutoPlay && noteTime <= curTime)
                {
                    isJudge = true;
                }
                // 오토 모드가 아니면 누를 때 판정 시도
                else if (!isAutoPlay)
                {
                    if (Input.GetKeyDown(line.mainKey))
                    {
                        isJudge = true;
                    }
                }

                if (isJudge)
                {
                    Note note = line.noteList.Peek();
                    // A press outside every window returns None and leaves the note queued.
                    JUDGE judge = TryJudge(noteTime, 1);
                    if (judge != JUDGE.None)
                    {
                        bool isSingle = note.data.type == NOTE.Single;
                        Note lastNote = line.noteList.Dequeue();
                        // 배드 이하 판정
                        if (judge >= cutJudge)
                        {
                            HitNote(judge, judge);
                            lastNote.HitFail();
                            RemoveRemaining(lastNote);
                        }
                        // 굿 이상 판정
                        else
                        {
                            // Throttles the hit sound. A press on the same note index as the last
                            // hit stays silent within 70 ms, a new index within 30 ms, and an
                            // index lower than the last hit never plays. For example, hits on
                            // different notes at 1000 and 1020 ms are 20 ms apart, so the second
                            // is silent.
                            bool isBlock = lastHitNoteIndex == lastNote.noteIndex;
                            float inputTerm = Mathf.Abs((float)(curTime - lastInputMilliSec));
                            if (lastNote.noteIndex >= lastHitNoteIndex)
                            {
                                if (isBlock && inputTerm >= 70 || !isBlock && inputTerm >= 30)
                                {
                                    hitSource.Play();
                                }
                                lastHitNoteIndex = lastNote.noteIndex;
                            }
                            // The input time updates on every success, even when no sound played.
                            lastInputMilliSec = curTime;

                            lastNote.HitSuccess();
                            line.HitEffect();

                            if (isSingle)
                            {
                                HitNote(judge, judge);
                                RemoveRemaining(lastNote);
                                if (isAutoPlay && !isEditor)
                                {
                                    StartCoroutine(AutoSingleKeyPress(i));
                                }
                            }
                            else
                            {
                                // A long note stays counted until IELongNote resolves it.
                                StartCoroutine(IELongNote(lastNote, line, judge, line.mainKey));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Auto-play highlight for a single note, held for 50 to 80 ms.
    /// </summary>
    IEnumerator AutoSingleKeyPress(int index)
    {
        judgeLines[index].Press(true);
        yield return new WaitForSeconds(Random.Range(0.05f, 0.08f));
        judgeLines[index].Press(false);
    }

    /// <summary>
    /// Expires at most one note per lane per frame, once its head is older than the Miss window.
    /// </summary>
    protected void MissCheck()
    {
        for (int i = 0; i < judgeLines.Length; i++)
        {
            if (judgeLines[i].noteList.Count > 0)
            {
                JudgeLine line = judgeLines[i];
                Note note = line.noteList.Peek();
                double noteTime = note.data.headMilliSec;

                if (Generator.deltaCurrentMilliSec - noteTime > judgeMillSec[JUDGE.Miss])
                {
                    note = line.noteList.Dequeue();
                    note.HitFail();
                    HitNote(JUDGE.Miss, JUDGE.Miss);
                    RemoveRemaining(note);
                }
            }
        }
    }

    protected void EndJudgeCheck()
    {
        if (isSetupJudgement == false)
        {
            return;
        }
        // Fires onEndJudge once; resetting the flag stops repeats until SetupNote sets it again.
        if (lastNoteMilliSec <= Generator.deltaCurrentSec * 1000)
        {
            isSetupJudgement = false;
            onEndJudge?.Invoke();
        }
    }

    /// <summary>
    /// When the last note resolves, the end time is replaced by that note's tail or head, so
    /// EndJudgeCheck fires as soon as the clock passes it. The final score is then copied into
    /// result.
    /// </summary>
    private void RemoveRemaining(Note note, bool isMiss = false)
    {
        remainingNote--;
        if (remainingNote <= 0)
        {
            if (note.type == NOTE.Long)
            {
                lastNoteMilliSec = note.data.tailMilliSec;
            }
            else if (note.type == NOTE.Single)
            {
                lastNoteMilliSec = note.data.headMilliSec;
            }
            result.Setup(record.GetScoreBase());
        }
    }

    /// <summary>
    /// A percent of 0 disables the Perfect conversion in TryJudge.
    /// </summary>
    public void AddNoobProCard(CARD noobProCard, int noobProPercent)
    {
        this.noobProCard = noobProCard;
        this.noobProPercent = noobProPercent;
    }
    #endregion
}
