/*
 * Builds paths under Music in the persistent data folder. GetMusicFilePath("song", "easy", "txt")
 * gives Music/song/easy.txt there.
 */
using System.IO;
using UnityEngine;

public static class Paths
{
    public static string rootMusicPath { get { return Path.Combine(Application.persistentDataPath, "Music"); } }

    public static string GetMusicFolderPath(string folder)
    {
        return Path.Combine(rootMusicPath, folder);
    }

    public static string GetMusicFilePath(string folder, string name, string extension)
    {
        return Path.Combine(GetMusicFolderPath(folder), $"{name}.{extension}");
    }
}
