using System.IO;
using System.Linq;
using Xunit;

public class EditTests : TestBase
{
    static EditMusicBundle Open(string folder)
    {
        EditGenerator.editFolder = folder;
        Scene.Build(true);
        return EditGenerator.Instance.bundle;
    }

    static NoteData[] OneNote => new[] { new NoteData { type = NOTE.Single, headMilliSec = 1000, tailMilliSec = 1000 } };

    [Fact]
    public void EditorOpensASheetAndSavesItAsANewSheetOfTheSong()
    {
        Program.Edit("Sample", "load:Sample Easy", "saveas:Sample Copy");

        MusicSheet copy = new MusicSheet();
        Assert.True(copy.Load("Sample", "Sample Copy"));
        Assert.Equal(EditGenerator.Instance.bundle.sheet.notes, copy.notes);
        Assert.Equal((MODE.Easy, 3, "Lordetra", 10), (copy.mode, copy.level, copy.Maker, copy.notes.Length));
        Assert.Equal(3, Program.Load().Single().MusicSheets.Length);
    }

    [Fact]
    public void SaveRefusesIncompleteSheetsAndAsksForAMissingFileName()
    {
        EditMusicBundle bundle = Open("Sample");
        MusicSheet sheet = bundle.sheet;
        void Refused(string message)
        {
            bool? isSaved = null;
            bundle.SaveSheet(saved => isSaved = saved);
            Assert.Equal((false, message), (isSaved, Scene.popupText.text));
            Singleton<Popup>.Instance.OnClickButton(0);
        }

        Refused("저장 실패\n제작자 이름이 비었습니다.");
        sheet.Maker = "나";
        sheet.level = 16;
        Refused("저장 실패\n일반 난이도의 레벨은\n민수가 될 수 없습니다.");
        sheet.mode = MODE.Minsu;
        sheet.level = 15;
        Refused("저장 실패\n민수 난이도의 레벨을\n민수1~민수5로 설정해주세요.");
        sheet.level = 16;
        Refused("저장 실패\n노트 정보가 없습니다.");

        sheet.notes = OneNote;
        bundle.SaveSheet();
        Assert.Equal("Sample Minsu", Scene.fileInput.text);
        Singleton<EditDirectory>.Instance.OnCancel();
        Assert.False(File.Exists(Paths.GetMusicFilePath("Sample", "Sample Minsu", "txt")));
    }

    [Fact]
    public void AChangedSheetAsksToSaveBeforeANewSheet()
    {
        EditMusicBundle bundle = Open("Sample");
        Assert.True(bundle.sheet.Load("Sample", "Sample Hard"));
        bundle.sheet.notes = OneNote;

        bundle.CreateNewSheet();
        Assert.Equal("새로 만들기\n변경 내용을 저장하시겠습니까?", Scene.popupText.text);
        Singleton<Popup>.Instance.OnClickButton(2);
        Assert.Equal(("Sample Hard", 1), (bundle.sheet.fileName, bundle.sheet.notes.Length));

        bundle.CreateNewSheet();
        Singleton<Popup>.Instance.OnClickButton(0);
        Assert.Equal(string.Empty, bundle.sheet.fileName);
        Assert.True(new MusicSheet().Load("Sample", "Sample Hard"));
        Assert.Single(Program.Load().Single().MusicSheets, sheet => sheet.mode == MODE.Hard && sheet.notes.Length == 1);

        bundle.sheet.notes = OneNote;
        bundle.LoadSheet();
        Singleton<Popup>.Instance.OnClickButton(1);
        Scene.fileInput.text = "Sample Easy";
        Singleton<EditDirectory>.Instance.OnConfirm();
        Assert.Equal(("Sample Easy", "파일 열기 완료"), (bundle.sheet.fileName, Scene.systemText.text));
    }

    [Fact]
    public void ANewSongAsksForItsInfoAndWritesIt()
    {
        Directory.CreateDirectory(Paths.GetMusicFolderPath("New"));
        File.Copy(Paths.GetMusicFilePath("Sample", "Sample", "ogg"), Paths.GetMusicFilePath("New", "New", "ogg"));
        Open("New");
        Assert.True(Scene.infoPanel.activeSelf);

        Scene.titleInput.text = "새 곡";
        Scene.bpmInput.text = "빠름";
        Singleton<EditMusicInfo>.Instance.OnConfirm();
        Assert.Equal("BPM은 숫자로 입력해주세요.", Scene.popupText.text);
        Assert.True(Scene.infoPanel.activeSelf);

        Scene.bpmInput.text = "150";
        Singleton<EditMusicInfo>.Instance.OnConfirm();
        Assert.StartsWith("제목: 새 곡", Scene.infoText.text);
        EditMusicBundle loaded = null;
        MusicDB.LoadEditBundle("New", bundle => loaded = bundle);
        Assert.Equal(("새 곡", 150f), (loaded.info.title, loaded.info.bpm));

        EditGenerator.Instance.bundle.ChangeMusicInfo(false);
        Assert.Equal("새 곡", Scene.titleInput.text);
        Scene.artistInput.text = "작곡가";
        Singleton<EditMusicInfo>.Instance.OnConfirm();
        Assert.Equal("기본 정보를 성공적으로 변경했습니다.", Scene.systemText.text);
        Assert.Contains("아티스트: 작곡가", Scene.infoText.text);
    }
}
