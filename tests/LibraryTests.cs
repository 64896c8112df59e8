using System.Linq;
using Xunit;

public class LibraryTests : TestBase
{
    [Fact]
    public void LoadPlaybundlesReadsTheSampleSong()
    {
        float lastProgress = 0;
        bool isDone = false;
        PlayMusicBundle bundle = Program.Load((progress, done) => { lastProgress = progress; isDone = done; }).Single();

        Assert.Equal((1f, true), (lastProgress, isDone));
        Assert.Equal(("Sample", "샘플", 120f), (bundle.rootFileName, bundle.info.title, bundle.info.bpm));
        Assert.Equal(new[] { MODE.Easy, MODE.Hard }, bundle.ActiveModes);
        Assert.EndsWith("Sample_hidden1.ogg", bundle.hidden.Single().audioUrl);
        Assert.Equal(8, bundle.album.texture.width);
    }
}
