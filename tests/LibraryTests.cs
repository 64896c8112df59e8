using System.IO;
using System.Linq;
using Xunit;

public class LibraryTests : TestBase
{
    static string SampleFile(string name) => Paths.GetMusicFilePath("Sample", name, "ogg");

    [Fact]
    public void LoadPlaybundlesReadsTheSampleSong()
    {
        float lastProgress = 0;
        bool isDone = false;
        PlayMusicBundle bundle = Program.Load((progress, done) => { lastProgress = progress; isDone = done; }).Single();

        Assert.Equal((1f, true), (lastProgress, isDone));
        Assert.Equal(("Sample", "샘플", 120f), (bundle.rootFileName, bundle.info.title, bundle.info.bpm));
        Assert.Equal(new[] { MODE.Easy, MODE.Hard }, bundle.ActiveModes);
        Assert.Equal(SampleFile("Sample_hidden1"), bundle.hidden.Single().audioUrl);
        Assert.Equal(8, bundle.album.texture.width);
    }

    [Fact]
    public void LibraryLeavesOutIncompleteFoldersAndNumbersHiddenPacks()
    {
        CopyFolder(Paths.GetMusicFolderPath("Sample"), Paths.GetMusicFolderPath("NoInfo"));
        File.Delete(Paths.GetMusicFilePath("NoInfo", "Sample", "info"));
        Directory.CreateDirectory(Paths.GetMusicFolderPath("NoAudio"));
        File.Copy(SampleFile("Sample_hidden1"), SampleFile("Sample_hidden2"));
        File.Copy(SampleFile("Sample_hidden1"), SampleFile("Sample_Hidden4"));
        File.WriteAllText(Paths.GetMusicFilePath("Sample", "Sample_$info", "txt"), "");

        Assert.Equal(new[] { "NoInfo", "Sample" }, MusicDB.GetFolderNames().OrderBy(name => name));
        Assert.Equal(new[] { "Sample Easy", "Sample Hard" }, MusicDB.GetSheetNames("Sample").OrderBy(name => name));
        File.Delete(Paths.GetMusicFilePath("Sample", "Sample_$info", "txt"));
        PlayMusicBundle bundle = Program.Load().Single();
        Assert.Equal(new[] { "Sample_hidden1", "Sample_hidden2", "Sample", "Sample_Hidden4" }, bundle.hidden.Select(pack => Path.GetFileNameWithoutExtension(pack.audioUrl)));
        Directory.Move(Paths.GetMusicFolderPath("Sample"), Paths.GetMusicFolderPath("Hidden Sky"));
        Assert.Equal(4, Program.Load().Single().hidden.Length);

        MusicDB.ClearMusicFolder();
        Assert.Empty(Program.Load());
    }

    [Fact]
    public void UpdateMusicSometimesPicksTheHiddenTrackButNeverInStoryMode()
    {
        PlayMusicBundle bundle = Program.Load().Single();
        BundlePackage.user.isStoryMode = true;
        for (int i = 0; i < 50; i++) bundle.UpdateMusic();
        Assert.Equal((-1, 6 * 44100), (bundle.hiddenIndex, bundle.audioClip.samples));
        Assert.Empty(BundlePackage.archivement.clears);

        BundlePackage.user.isStoryMode = false;
        int hiddenCount = 0;
        for (int i = 0; i < 300; i++)
        {
            bool isCalled = false;
            bundle.UpdateMusic(() => isCalled = true);
            Assert.True(isCalled);
            if (bundle.hiddenIndex == 0)
            {
                hiddenCount++;
                Assert.Equal(5 * 44100, bundle.audioClip.samples);
            }
        }
        // 4월 1일에는 항상 히든
        Assert.InRange(hiddenCount, 10, System.DateTime.Now.Month == 4 && System.DateTime.Now.Day == 1 ? 300 : 60);
        Assert.Contains(ARCHIVEMENT.HideOnLordetra, BundlePackage.archivement.clears);
    }

    [Fact]
    public void ModeChoiceMovesAmongSheetsAndStopsAtBothEnds()
    {
        PlayMusicBundle bundle = Program.Load().Single();
        Assert.False(bundle.ChangeMode(true));
        Assert.True(bundle.ChangeMode(false));
        Assert.Equal(MODE.Hard, bundle.mode);
        Assert.False(bundle.ChangeMode(false));
        Assert.False(bundle.ChangeMode(MODE.Normal));
        Assert.True(bundle.ChangeMode(MODE.Easy));
        Assert.Equal(3, bundle.sheet.level);
        Assert.True(bundle.IsContains(MODE.Hard) && !bundle.IsContains(MODE.Minsu));
        Assert.True(bundle.ContainsLevel(9, 9) && !bundle.ContainsLevel(4, 8));

        MainMusicBundle main = new MainMusicBundle(bundle);
        bundle.info.bpm = 240;
        Assert.Equal(120f, main.bpm);
        main.ChangeRandomMode();
        Assert.Contains(main.mode, bundle.ActiveModes);
        Assert.True(main.Predicate(new Lordetra.UserRecord.LastSelectedMusic { musicName = "Sample", mode = MODE.Normal }));

        MainMusicBundleAlone alone = new MainMusicBundleAlone(bundle, MODE.Hard);
        bundle.ChangeMode(MODE.Easy);
        Assert.False(alone.ChangeMode(true));
        Assert.Equal((MODE.Hard, 9), (alone.Bundle.sheet.mode, alone.Level));
        Assert.False(alone.ContainsMode(MODE.Easy));
        Assert.False(alone.Predicate(new MainMusicBundleAlone(bundle, MODE.Easy)));
        Assert.False(alone.Predicate(new Lordetra.UserRecord.LastSelectedMusic { musicName = "Sample", mode = MODE.Easy }));
    }

    [Fact]
    public void RandomPickKeepsSheetsInTheLevelRangeAndLeavesOutRankedOnes()
    {
        PlayMusicBundle[] bundles = Program.Load();
        Assert.Equal(new[] { MODE.Easy, MODE.Hard }, BundleHandler.Extract(bundles, 3, 9).Single().mode);
        Assert.Equal(new[] { MODE.Hard }, BundleHandler.Extract(bundles, 4, 9).Single().mode);
        Assert.Empty(BundleHandler.Extract(bundles, 4, 8));

        BundlePackage.userRecord.highScores["Sample_Easy_False"] = new HighScoreData { rank = SCORE_RANK.OkayBad };
        BundlePackage.user.isExceptKagae = true;
        Assert.Equal(new[] { MODE.Hard }, BundleHandler.Extract(bundles, 1, 15).Single().mode);
        BundlePackage.closet.gameMode = GAMEMODE.PLUS;
        Assert.Equal(2, BundleHandler.Extract(bundles, 1, 15).Single().mode.Length);

        bundles[0].info.musicCategory = MUSIC_CATEGORY.None;
        Assert.Empty(BundleHandler.Extract(bundles, 1, 15));
    }
}
