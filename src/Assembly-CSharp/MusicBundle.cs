/*
 * Holds one song's data: folder, root file name, info, sheets, album art and media URLs, plus the
 * wrappers built around it for play, editing and random picks. MusicBundle chooses between the
 * original media and an optional hidden pack each time UpdateMusic runs, then loads the audio
 * asynchronously through MusicDB. PlayMusicBundle keeps its sheets and a parallel array of their
 * modes, and switches the current sheet by an index shared by both. MainMusicBundle and
 * MainMusicBundleAlone read through to a PlayMusicBundle, the latter pinned to one mode.
 * EditMusicBundle drives save and load through popups, and BundleHandler.Extract filters play
 * bundles into random-pick candidates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using UnityEngine;
using UnityEngine.Networking;

using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;

[Serializable]
public abstract class MusicBundle
{
    public string folder;
    public string rootFileName;
    public MusicInfo info;

    // 실제 UI에 보여질 하나의 영상 Url
    public string videoUrl;

    // 실제 UI에 보여질 하나의 음악
    public AudioClip audioClip;
    // 미리듣기 오디오
    public string previewUrl;

    // 히든 팩을 적용하기 전 원본
    public MusicPack original;
    // 모든 히든 효과 리스트
    public MusicPack[] hidden;

    public Sprite album;

    /// <summary>
    /// -1 means the original pack is in use; otherwise it is an index into hidden, chosen in
    /// UpdateMusic.
    /// </summary>
    public int hiddenIndex;

    /// <summary>
    /// The currently selected sheet; mode reads from it, so it must be set before mode is used
    /// (PlayMusicBundle sets sheets[0], EditMusicBundle a new MusicSheet).
    /// </summary>
    public MusicSheet sheet;

    public MODE mode { get { return sheet.mode; } }

    protected MusicBundle(string folder, string rootFileName, MusicPack original, MusicInfo info)
    {
        this.folder = folder;
        this.rootFileName = rootFileName;
        this.original = original;
        this.info = info;

        // Starts on the original video; audioClip is not loaded here and stays null until
        // UpdateMusic's load completes, unless a subclass assigns it.
        this.videoUrl = original.videoUrl;

        this.hiddenIndex = -1;
    }

    /// <summary>
    /// hidden may be null, which UpdateMusic treats as having no hidden packs.
    /// </summary>
    protected MusicBundle(string folder, string rootFileName, MusicPack original, MusicInfo info, MusicPack[] hidden, string previewUrl, Sprite album)
        : this(folder, rootFileName, original, info)
    {
        this.hidden = hidden;
        this.previewUrl = previewUrl;
        this.album = album;
        
        this.hiddenIndex = -1;
    }

    /// <summary>
    /// Resets to the original pack first. When hidden packs exist and the user is not in story
    /// mode, it rolls Random.value &lt; 0.1 (about one call in ten), or forces a hit on one fixed
    /// calendar day; a hit picks a uniformly random hidden index and reports the achievement check.
    /// The video URL changes at once, but audioClip and callback only update after MusicDB finishes
    /// loading, so callers must wait for callback before reading audioClip.
    /// </summary>
    public void UpdateMusic(Action callback = null)
    {
        hiddenIndex = -1;

        // 추천게임일때만 적용한다.
        if (hidden != null && !BundlePackage.user.isStoryMode)
        {
            // 10%의 확률로 히든
            bool is10Percent = false;

            // 오늘이 4월 1일인가?
            DateTime now = DateTime.Now;

            is10Percent = Random.value < 0.1f;
            if (now.Month == 4 && now.Day == 1) is10Percent = true;

            if (is10Percent)
            {
                // 히든 임시 설정
                hiddenIndex = Random.Range(0, hidden.Length);
                // 히든 업적 체크
                BundlePackage.archivement.OnCheck(ARCHIVEMENT.HideOnLordetra, true);
            }
        }

        // Video and audio both come from the same pack, so they always match the selected
        // hiddenIndex.
        videoUrl = hiddenIndex < 0 ? original.videoUrl : hidden[hiddenIndex].videoUrl;
        MusicDB.LoadAudioClip(hiddenIndex < 0 ? original.audioUrl : hidden[hiddenIndex].audioUrl, (audioClip) =>
        {
            this.audioClip = audioClip;
            callback?.Invoke();
        });
    }

    /// <summary>
    /// Pair of video and audio paths; the fields are mutable so MusicDB can overwrite individual
    /// hidden slots after creating them with default paths.
    /// </summary>
    public class MusicPack
    {
        public string videoUrl;
        public string audioUrl;

        public MusicPack(string videoUrl, string audioUrl)
        {
            this.videoUrl = videoUrl;
            this.audioUrl = audioUrl;
        }
    }
}

[Serializable]
public class PlayMusicBundle : MusicBundle
{
    /// <summary>
    /// Sheets in the given order; activeModes holds their modes at the same positions, which both
    /// ChangeMode overloads rely on when they take an index from one to read the other.
    /// </summary>
    [SerializeField]
    MusicSheet[] sheets;
    [SerializeField]
    MODE[] activeModes;

    /// <summary>
    /// A bundle with no music category counts as the random entry, and BundleHandler.Extract skips
    /// it.
    /// </summary>
    public bool isRandom { get { return info.musicCategory == MUSIC_CATEGORY.None; } }
    /// <summary>
    /// Builds a fresh array on every read, so callers cannot alter the stored modes, though each
    /// read allocates.
    /// </summary>
    public MODE[] ActiveModes
    {
        get
        {
            List<MODE> activeModes = new List<MODE>();
            for (int i = 0; i < this.activeModes.Length; ++i) activeModes.Add(this.activeModes[i]);
            return activeModes.ToArray();
        }
    }
    public MusicSheet[] MusicSheets { get { return sheets; } }

    public PlayMusicBundle(string folder, string rootFileName, MusicPack original, MusicInfo info, MusicPack[] hidden, string previewUrl, Sprite album, MusicSheet[] sheets)
        : base(folder, rootFileName, original, info, hidden, previewUrl, album)
    {
        this.sheets = sheets;

        activeModes = sheets.Select(sheet => { return sheet.mode; }).ToArray();
        
        // sheets must be non-empty: sheets[0] becomes the initial selection, and an empty array
        // throws here.
        this.sheet = sheets[0];
    }

    /// <summary>
    /// 해당 모드가 존재하는지 여부를 체크한다.
    /// </summary>
    public bool IsContains(MODE mode)
    {
        return ActiveModes.Contains(mode);
    }

    /// <summary>
    /// 활성화된 모드로 변경한다.
    /// </summary>
    public bool ChangeMode(bool isLeft)
    {
        // Steps one position left or right, clamped at both ends, and returns whether the index
        // moved. With three sheets at index 2, stepping right clamps 3 back to 2 and returns
        // false. If the current mode is not in the list, oldIndex is -1 and either direction lands
        // on index 0.
        int oldIndex = Array.IndexOf(ActiveModes, sheet.mode);
        int newIndex = Mathf.Clamp(oldIndex + (isLeft ? -1 : 1), 0, ActiveModes.Length - 1);
        sheet = sheets[newIndex];
        return oldIndex != newIndex;
    }

    /// <summary>
    /// 해당 모드로 변경한다.
    /// </summary>
    public bool ChangeMode(MODE mode)
    {
        MODE[] modes = ActiveModes;
        // Selects the first sheet with that mode and returns true; with no such sheet the
        // selection is unchanged and it returns false.
        foreach (MODE m in modes) if (m == mode)
            {
                int index = Array.IndexOf(modes, mode);
                sheet = sheets[index];
                return true;
            }
        return false;
    }

    /// <summary>
    /// 해당 범위의 레벨이 포함돼있는지 여부를 체크한다.
    /// </summary>
    public bool ContainsLevel(int min, int max)
    {
        // Both bounds are inclusive; min 10 and max 12 matches a sheet at level 12.
        foreach (MusicSheet t in sheets)
        {
            if (min <= t.level && t.level <= max) return true;
        }
        return false;
    }
}

public class MainMusicBundle
{
    /// <summary>
    /// BPM values above this are halved when read: 240 reads as 120, while 230 stays 230.
    /// </summary>
    public static readonly int MAX_BPM = 230;

    protected PlayMusicBundle bundle { get; }

    public string rootFileName { get { return bundle.rootFileName; } }
    public string title { get { return bundle.info.title; } }
    public string artist { get { return bundle.info.artist; } }
    public string url { get { return bundle.info.url; } }
    public string previewUrl { get { return bundle.previewUrl; } }
    public bool isRandom { get { return bundle.isRandom; } }
    public float bpm
    {
        get
        {
            if (bundle.info.bpm > MAX_BPM) return bundle.info.bpm / 2f;
            return bundle.info.bpm;
        }
    }

    public int time { get { return bundle.info.time; } }
    public string made { get { return bundle.info.version; } }

    /// <summary>
    /// True for every story category except DontShow.
    /// </summary>
    public bool isStory { get { return !(bundle.info.storyCategory == STORY_CATEGORY.DontShow); } }

    public Sprite album { get { return bundle.album; } }

    public virtual MODE mode { get { return bundle.mode; } }
    public virtual PlayMusicBundle Bundle { get { return bundle; } }

    public MainMusicBundle(PlayMusicBundle bundle)
    {
        this.bundle = bundle;
    }

    // 해당 모드가 있는지
    public virtual bool ContainsMode(MODE mode) { return bundle.ActiveModes.Contains(mode); }

    // 해당 난이도를 가지고 있는지
    public virtual bool ChangeMode(bool isLeft) { return bundle.ChangeMode(isLeft); }
    public virtual bool ChangeMode(MODE mode) { return bundle.ChangeMode(mode); }

    /// <summary>
    /// Only MODE values 0 to 3 are considered, and at least one must be present, since an empty
    /// list makes modes[0] throw. The pick goes through the virtual ChangeMode, so on
    /// MainMusicBundleAlone it changes nothing.
    /// </summary>
    public void ChangeRandomMode()
    {
        MODE[] modes = Enumerable.Range(0, 4).Select(i => (MODE)i).Where(mode => ContainsMode(mode)).ToArray();
        MODE random = modes[Random.Range(0, modes.Length)];
        ChangeMode(random);
    }

    // 동일한 bundle인지 비교
    public virtual bool Predicate(MainMusicBundle target) { return rootFileName == target.rootFileName; }

    // bundle과 동일한지 비교
    public virtual bool Predicate(Lordetra.UserRecord.LastSelectedMusic target) { return rootFileName == target.musicName; }
}

/// <summary>
/// Presents one PlayMusicBundle as a single fixed-mode entry: mode changes are refused, and the
/// bundle's sheet is set to that mode on construction and whenever Bundle is read.
/// </summary>
public class MainMusicBundleAlone : MainMusicBundle
{
    private MODE aloneMode { get; }

    public override MODE mode { get { return aloneMode; } }
    /// <summary>
    /// Re-selects aloneMode on every read, so the returned bundle's sheet matches this entry even
    /// if another caller has switched it since.
    /// </summary>
    public override PlayMusicBundle Bundle { get { bundle.ChangeMode(aloneMode); return bundle; } }

    /// <summary>
    /// 원어레인 난이도
    /// </summary>
    public int Level { get; }
    
    /// <summary>
    /// 원어레인 레벨(긁기 포함)
    /// </summary>
    public int LevelMode { get; }

    /// <summary>
    /// Selects the mode before reading the level, so Level belongs to that mode's sheet; if the
    /// bundle lacks the mode, ChangeMode leaves the previous sheet and Level comes from that one.
    /// LevelMode shifts the mode's integer value left by two, so value 2 gives 8.
    /// </summary>
    public MainMusicBundleAlone(PlayMusicBundle bundle, MODE mode)
        : base(bundle)
    {
        this.aloneMode = mode;
        bundle.ChangeMode(mode);
        Level = bundle.sheet.level;
        LevelMode = (int)mode << 2;
    }

    // 모드가 이미 고정돼있으니 고정된 모드와 같은지만 확인
    public override bool ContainsMode(MODE mode) { return aloneMode == mode; }

    // 난이도가 이미 고정돼있으니 무조건 false
    public override bool ChangeMode(bool isLeft) { return false; }
    public override bool ChangeMode(MODE mode) { return false; }

    // 동일한 bundle인지 비교
    public override bool Predicate(MainMusicBundle target)
    {
        MainMusicBundleAlone targetBundle = target as MainMusicBundleAlone;
        // Two fixed-mode entries match only on both name and mode; against a plain
        // MainMusicBundle, the name alone decides.
        if (targetBundle != null) return rootFileName == targetBundle.rootFileName && this.mode == targetBundle.mode;
        return rootFileName == target.rootFileName;
    }

    // bundle과 동일한지 비교
    public override bool Predicate(Lordetra.UserRecord.LastSelectedMusic target) { return rootFileName == target.musicName && aloneMode == target.mode; }
}

/// <summary>
/// Editor bundle with empty original media URLs; it holds the clip passed in and a blank sheet, and
/// routes sheet changes through popups and the directory dialog.
/// </summary>
public class EditMusicBundle : MusicBundle
{
    public EditMusicBundle(string folder, string rootFileName, MusicInfo info, AudioClip audioClip)
        : base(folder, rootFileName, new MusicPack(string.Empty, string.Empty), info)
    {
        this.audioClip = audioClip;
        this.sheet = new MusicSheet();
    }

    void SaveMusicInfo()
    {
        // Overwrites the info file with indented JSON encrypted by CryptManager, the same form
        // LoadJsonFile decrypts.
        using (StreamWriter stream = new StreamWriter(Paths.GetMusicFilePath(folder, rootFileName, "info"), false))
        {
            string data = JsonUtility.ToJson(info, true);
            data = CryptManager.Encrypt(data);
            stream.Write(data);
        }
    }

    /// <summary>
    /// With unsaved changes, the popup's first button saves and resets only if the save succeeds;
    /// the second resets without saving; any other choice leaves everything unchanged.
    /// </summary>
    public void CreateNewSheet()
    {
        // 현재 작업중인 시트가 수정되었다면
        if (sheet.IsChange)
        {
            Singleton<Popup>.Instance.Show("새로 만들기\n변경 내용을 저장하시겠습니까?", "저장", "저장 안 함", "취소", (index) =>
            {
                switch (index)
                {
                    case 0: SaveSheet((isSave) => { if (isSave) CreateNewSheetHandler(); }); break;
                    case 1: CreateNewSheetHandler(); break;
                }
            });
        }
        else
        {
            CreateNewSheetHandler();
        }
    }
    /// <summary>
    /// Resets the sheet first, because the info panel, generator and slider are then rebuilt from
    /// this bundle.
    /// </summary>
    void CreateNewSheetHandler()
    {
        sheet.NewSheet();
        Singleton<EditInfoUI>.Instance.Setup(this);
        EditGenerator.Instance.SetupGenerator(this);
        Singleton<EditSliderUI>.Instance.ResetSlider();
        Singleton<SystemPopup>.Instance.Show("파일을 새로 만들었습니다.");
    }

    /// <summary>
    /// Info is written to disk only on confirm. Editor views are redrawn only when editing existing
    /// info, and onEnd runs whether or not the user confirmed.
    /// </summary>
    public void ChangeMusicInfo(bool isNew, Action onEnd = null)
    {
        Singleton<EditMusicInfo>.Instance.Show(isNew, this, (isConfirm) =>
        {
            if (isConfirm)
            {
                SaveMusicInfo();

                // 변경 및 리드로우
                if (!isNew)
                {
                    EditGenerator.Instance.UpdateGenerator();
                    Singleton<EditInfoUI>.Instance.Setup(this);
                    Singleton<SystemPopup>.Instance.Show("기본 정보를 성공적으로 변경했습니다.");
                }
            }

            onEnd?.Invoke();
        });
    }

    /// <summary>
    /// Checks run in order, and the first failure shows a popup and reports false. The maker must
    /// be set; a level above 15 is allowed only in the one special mode, and that mode requires it;
    /// notes must be non-empty. A sheet with no file name yet becomes a save-as, which reports its
    /// own result.
    /// </summary>
    public void SaveSheet(Action<bool> onEndSave = null)
    {
        if (string.IsNullOrEmpty(sheet.Maker)) { Singleton<Popup>.Instance.Show("저장 실패\n제작자 이름이 비었습니다."); onEndSave?.Invoke(false); return; }
        if (sheet.mode != MODE.Minsu && sheet.level > 15) { Singleton<Popup>.Instance.Show("저장 실패\n일반 난이도의 레벨은\n민수가 될 수 없습니다.");onEndSave?.Invoke(false);return; }
        if (sheet.mode == MODE.Minsu && sheet.level <= 15) {Singleton<Popup>.Instance.Show("저장 실패\n민수 난이도의 레벨을\n민수1~민수5로 설정해주세요.");onEndSave?.Invoke(false);return; }
        if (sheet.notes.Length == 0) { Singleton<Popup>.Instance.Show("저장 실패\n노트 정보가 없습니다."); onEndSave?.Invoke(false); return;}
        if (string.IsNullOrEmpty(sheet.fileName)) { AnotherSaveSheet(onEndSave); return;}
        
        // 기존 시트 파일이 있으면 덮어씀
        sheet.Save(folder);
        Singleton<EditInfoUI>.Instance.Setup(this);
        Singleton<SystemPopup>.Instance.Show("파일 저장 완료");
        onEndSave?.Invoke(true);
    }
    
    /// <summary>
    /// Skips the level rules that SaveSheet enforces. The suggested name is rootFileName, a space
    /// and the mode's enum name; an empty result from the dialog counts as a cancel and reports
    /// false.
    /// </summary>
    public void AnotherSaveSheet(Action<bool> onEndSave = null)
    {
        if (string.IsNullOrEmpty(sheet.Maker)) { Singleton<Popup>.Instance.Show("저장 실패\n제작자 이름이 비었습니다."); onEndSave?.Invoke(false); return;}
        if (sheet.notes.Length == 0) { Singleton<Popup>.Instance.Show("저장 실패\n노트 정보가 없습니다."); onEndSave?.Invoke(false); return;}

        string defaultFile = $"{rootFileName} {sheet.mode}";
        Singleton<EditDirectory>.Instance.Open("다른 이름으로 저장", "저장", folder, defaultFile, EditDirectory.TYPE.Save, EditDirectory.EXTENTION.File, true,
            (fileName) =>
            {
                // 파일 이름을 입력하지 않았다면 저장하지 않는다.
                if (string.IsNullOrEmpty(fileName)) { onEndSave?.Invoke(false); return; }
                
                // 파일 이름을 입력했다면 새로운 파일 이름으로 저장
                sheet.ChangeFileName(fileName);
                sheet.Save(folder);
                Singleton<EditInfoUI>.Instance.Setup(this);
                Singleton<SystemPopup>.Instance.Show("파일 저장 완료");
                onEndSave?.Invoke(true);
            });
    }
    
    /// <summary>
    /// Uses the same three-way prompt as CreateNewSheet; on save-then-open, the dialog opens only
    /// after a successful save.
    /// </summary>
    public void LoadSheet(Action<bool> onLoad = null)
    {
        if (sheet.IsChange)
        {
            Singleton<Popup>.Instance.Show("파일 열기\n변경 내용을 저장하시겠습니까?", "저장", "저장 안 함", "취소", (index) =>
            {
                switch (index)
                {
                    case 0: SaveSheet((isSave) => { if (isSave) LoadSheetHandler(onLoad); }); break;
                    case 1: LoadSheetHandler(onLoad); break;
                }
            });
        }
        else
        {
            LoadSheetHandler(onLoad);
        }
    }
    /// <summary>
    /// After an empty selection or a failed Load, the views are left as they were and onLoad gets
    /// false.
    /// </summary>
    void LoadSheetHandler(Action<bool> onLoad = null)
    {
        Singleton<EditDirectory>.Instance.Open("불러오기", "열기", folder, EditDirectory.TYPE.Load, EditDirectory.EXTENTION.File, true,
            (fileName) =>
            {
                if (string.IsNullOrEmpty(fileName)) { onLoad?.Invoke(false); return; }
                if (sheet.Load(folder, fileName))
                {
                    Singleton<SystemPopup>.Instance.Show("파일 열기 완료");
                    Singleton<EditInfoUI>.Instance.Setup(this);
                    EditGenerator.Instance.SetupGenerator(this);
                    onLoad?.Invoke(true);
                }
                else { onLoad?.Invoke(false); }
            });
    }
}

/// <summary>
/// A song name and those of its modes that passed Extract's filters.
/// </summary>
public class RandomMusicBundle
{
    public string rootFileName;
    public MODE[] mode;

    public RandomMusicBundle(string rootFileName, MODE[] mode)
    {
        this.rootFileName = rootFileName;
        this.mode = mode;
    }
}

public static class BundleHandler
{
    /// <summary>
    /// Skips random-category bundles. A sheet qualifies when its level lies in minLevel..maxLevel
    /// inclusive. When GetExceptKagae is on for the current plus-mode setting, a sheet whose
    /// high-score rank is at or above OkayBad is also dropped. A bundle is added only if at least
    /// one mode survives.
    /// </summary>
    public static List<RandomMusicBundle> Extract(PlayMusicBundle[] allBundles, int minLevel, int maxLevel)
    {
        var bundleList = new List<RandomMusicBundle>();
        
        User user = BundlePackage.user;
        UserRecord record = BundlePackage.userRecord;
        bool isOriginalPlus = BundlePackage.closet.isPlusMode;

        foreach (PlayMusicBundle bundle in allBundles)
        {
            if (bundle.isRandom) continue;

            string rootFileName = bundle.rootFileName;
            var modeList = new List<MODE>();
            foreach (MusicSheet sheet in bundle.MusicSheets)
            {
                HighScoreData highScore = record.GetHighScore(rootFileName, sheet.mode, isOriginalPlus);

                // [레벨 테스트] 랜덤 노래의 레벨 범위
                bool isLevel = minLevel <= sheet.level && sheet.level <= maxLevel;
                bool isRank = true;
                if (user.GetExceptKagae(isOriginalPlus) && highScore.rank >= SCORE_RANK.OkayBad) isRank = false;

                if (isLevel)
                {
                    // Logs every in-range sheet, including ones then dropped by the rank rule.
                    Debug.Log($"name:{rootFileName}, level:{isLevel}({sheet.level}), rank:{isRank}({highScore.rank})");
                }

                if (isLevel && isRank) modeList.Add(sheet.mode);
            }

            if (modeList.Count > 0) bundleList.Add(new RandomMusicBundle(bundle.rootFileName, modeList.ToArray()));
        }

        return bundleList;
    }
}
