/// <summary>
/// Editor version of the generator. Before the scene starts, editFolder must hold the folder to
/// edit. StartGenerator sets edit flags and loads that folder's edit bundle. If the song has no
/// title, it asks for the music info first and passes Setup as the callback. Otherwise it runs
/// Setup at once, filling the info panel and building the generator from the bundle.
/// UpdateGenerator rebuilds from the same bundle after edits.
/// </summary>
public class EditGenerator : Generator
{
    /// <summary>
    /// Hides the base Instance so callers get the editor type.
    /// </summary>
    public static new EditGenerator Instance { get; private set; }

    // 에디터를 여는 쪽에서 설정
    public static string editFolder;

    public EditMusicBundle bundle { get; private set; }

    private new void Awake()
    {
        base.Awake();
        // base.Awake runs first so the base setup is done before Instance is published.
        Instance = this;
    }

    protected override void StartGenerator()
    {
        isEditMode = true;
        Judgement.isEditor = true;

        MusicDB.LoadEditBundle(editFolder, (b) =>
        {
            // With no bundle, nothing is set up and bundle stays null.
            if (b == null)
            {
                return;
            }
            bundle = b;

            // 곡 정보가 없으면 먼저 입력받는다
            if (string.IsNullOrEmpty(b.info.title))
            {
                b.ChangeMusicInfo(true, Setup);
            }
            else
            {
                Setup();
            }
        });

        // Local function so both branches run the same setup on the loaded bundle.
        void Setup()
        {
            Singleton<EditInfoUI>.Instance.Setup(bundle);
            SetupGenerator(bundle);
        }
    }

    /// <summary>
    /// Requires a loaded bundle; it is null until the load callback runs.
    /// </summary>
    public void UpdateGenerator()
    {
        SetupGenerator(bundle);
    }
}
