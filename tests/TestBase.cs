using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 모든 상태가 static이므로 테스트마다 새 음악 폴더(샘플 곡 복사본)와 새 유저 데이터로 시작한다.
public abstract class TestBase
{
    protected TestBase()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "NoteTrainerTests"));
        MusicDB.ClearMusicFolder();
        CopyFolder(Path.Combine(AppContext.BaseDirectory, "Music", "Sample"), Paths.GetMusicFolderPath("Sample"));
        BundlePackage.user = new User();
        BundlePackage.closet = new Closet();
        BundlePackage.userRecord = new UserRecord();
        BundlePackage.archivement = new Archivement();
    }

    protected static void CopyFolder(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
    }
}
