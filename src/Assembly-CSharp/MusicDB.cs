/*
 * Loads song folders under Paths.rootMusicPath from disk. LoadPlaybundles walks every folder
 * holding an .ogg file in name order, sorts each file by extension into album art, encrypted JSON
 * sheets and info, videos and audio, then maps numbered hidden files into MusicPack slots before
 * building a PlayMusicBundle. LoadEditBundle does a lighter scan for the editor. Images and audio
 * go through UnityWebRequest, awaited by yielding until done, and the async void entry points
 * report back only through callbacks.
 */
using UnityEngine;
using UnityEngine.Networking;

using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;

using System.Threading.Tasks;

public class MusicDB : MonoBehaviour
{
    /// <summary>
    /// Creates the root music folder if needed before any static member runs, so later directory
    /// calls find it.
    /// </summary>
    static MusicDB()
    {
        if (!Directory.Exists(Paths.rootMusicPath)) Directory.CreateDirectory(Paths.rootMusicPath);
    }
    /// <summary>
    /// Deletes the root folder and everything in it, then recreates it empty.
    /// </summary>
    public static void ClearMusicFolder()
    {
        if (Directory.Exists(Paths.rootMusicPath)) Directory.Delete(Paths.rootMusicPath, true);
        Directory.CreateDirectory(Paths.rootMusicPath);
    }
    public static string[] GetFolderNames()
    {
        if (!Directory.Exists(Paths.rootMusicPath)) Directory.CreateDirectory(Paths.rootMusicPath);
        string[] directories = Directory.GetDirectories(Paths.rootMusicPath);
        // Keeps only subfolders with at least one .ogg file and returns their bare names, not full
        // paths.
        return directories.Where(directory =>
        {
            int count = Directory.GetFiles(directory, "*.ogg").Count();

            return count > 0;
        }).Select(path => Path.GetFileName(path)).ToArray();
    }
    public static string[] GetSheetNames(string folder)
    {
        string folderPath = Paths.GetMusicFolderPath(folder);
        // Drops any .txt whose path contains "_$info" and returns the rest without extension.
        return Directory.GetFiles(folderPath, "*.txt").Where(file => !file.Contains("_$info")).Select(path => Path.GetFileNameWithoutExtension(path)).ToArray();
    }

#region EDIT
    // for edit
    public async static void LoadEditBundle(string folder, Action<EditMusicBundle> callback)
    {
        // 폴더가 존재하지 않으면 리턴한다.
        if (string.IsNullOrEmpty(folder)) { callback?.Invoke(null); return; }

        // Files named with "_hidden" are ignored. When several .info or .ogg files remain, the
        // last one enumerated wins; a folder lacking them yields default info, a null clip or an
        // empty rootFileName.
        string path = Paths.GetMusicFolderPath(folder);
        string[] paths = Directory.GetFiles(path);

        MusicInfo info = new MusicInfo();
        AudioClip clip = null;
        string rootFileName = string.Empty;

        foreach (string _path in paths)
        {
            string extension = Path.GetExtension(_path);

            switch (extension)
            {
                case ".info":
                    if (Path.GetFileName(_path).ToLower().Contains("_hidden")) continue;
                    info = LoadJsonFile<MusicInfo>(_path);
                    break;
                case ".ogg":
                    if (Path.GetFileName(_path).ToLower().Contains("_hidden")) continue;
                    // rootFileName is the file name with ".ogg" removed, so song.ogg gives song.
                    clip = await LoadAudioHandler(_path);
                    rootFileName = Path.GetFileName(_path).Replace(".ogg", string.Empty);
                    break;
            }
        }

        callback?.Invoke(new EditMusicBundle(folder, rootFileName, info, clip));
    }
#endregion

    // for game
    public async static void LoadPlaybundles(Action<PlayMusicBundle[]> callback, Action<float, bool> onProgress)
    {
        // Collects bundles across all folders; a folder contributes only if it has info, a
        // non-hidden .ogg and at least one sheet.
        List<PlayMusicBundle> bundleList = new List<PlayMusicBundle>();

        // 음악 폴더 이름 추출 및 이름순으로 정렬
        string[] folders = GetFolderNames().OrderBy(name => name).ToArray();

        int current = 0;
        float max = folders.Length;

        // 각 음악 폴더를 반복
        foreach (string folder in folders)
        {
            // 음악 폴더 안에 있는 파일 추출
            string folderPath = Paths.GetMusicFolderPath(folder);
            string[] paths = Directory.GetFiles(folderPath);

            Sprite album = null;
            MusicInfo info = null;
            List<MusicSheet> sheetList = new List<MusicSheet>();
            string audioPath = string.Empty;
            string videoUrl = string.Empty;
            string previewUrl = string.Empty;
            string rootFileName = string.Empty;
            bool isAudio = false;

            foreach (string _path in paths)
            {
                string extension = Path.GetExtension(_path);

                switch (extension)
                {
                    case ".jpg":
                    case ".jpeg":
                    case ".png":
                        album = await LoadSpriteHandler(_path);
                        break;
                    case ".txt":
                        // A sheet file that parses to null is skipped.
                        MusicSheet.SheetData sheet = LoadJsonFile<MusicSheet.SheetData>(_path);
                        if (sheet != null) sheetList.Add(new MusicSheet(sheet));
                        break;
                    case ".info":
                        info = LoadJsonFile<MusicInfo>(_path);
                        break;
                    case ".mp4":
                        // The preview check looks at the whole path, the hidden check only at the
                        // file name; hidden videos are handled after this loop.
                        if (_path.ToLower().Contains("preview")) { previewUrl = _path; break; }
                        if (Path.GetFileName(_path).ToLower().Contains("hidden")) break;
                        videoUrl = _path;
                        break;
                    case ".ogg":
                        if (!Path.GetFileName(_path).ToLower().Contains("hidden"))
                        {
                            isAudio = true;
                            audioPath = _path;
                            rootFileName = Path.GetFileName(_path).Replace(".ogg", string.Empty);
                        }
                        break;
                }
            }

            // hidden 파일들을 다시 찾아서 추가합니다.
            var hiddenVideoFile = paths.Where(path => Path.GetFileName(path).ToLower().Contains("hidden") && Path.GetExtension(path) == ".mp4").OrderBy(path => path);
            var hiddenAudioFile = paths.Where(path => Path.GetFileName(path).ToLower().Contains("hidden") && Path.GetExtension(path) == ".ogg").OrderBy(path => path);

            // 영상과 사운드 파일중 갯수가 많은 것으로 Hidden 팩을 만듦
            int videoCount = hiddenVideoFile != null ? hiddenVideoFile.Count() : 0;
            int audioCount = hiddenAudioFile != null ? hiddenAudioFile.Count() : 0;
            // The slot count is the larger of the two hidden-file counts, so two hidden videos and
            // one hidden audio give two slots. Each slot starts with the original video and audio,
            // so a slot missing one kind of file falls back to the original.
            var hiddenPacks = new MusicBundle.MusicPack[(videoCount > audioCount ? videoCount : audioCount)];

            // 일단 일반 영상&음원으로 채움
            for (int i = 0; i < hiddenPacks.Length; ++i) hiddenPacks[i] = new MusicBundle.MusicPack(videoUrl, audioPath);

            // 현재는 겹치지 않음
            string target = "hidden";
            foreach (string path in hiddenVideoFile)
            {
                // The slot is the text after the last "hidden" up to the extension, minus one:
                // name_hidden2.mp4 goes to slot 1, and name_hidden.mp4 (nothing between) to slot
                // 0. A slot past the end appends default packs until it fits, so a lone
                // name_hidden3.ogg grows one slot to three. Text there that is not an integer
                // makes int.Parse throw.
                int first = path.LastIndexOf(target, StringComparison.OrdinalIgnoreCase) + target.Length;
                int last = path.IndexOf(".mp4");
                int index = 0;
                if (first < last)
                {
                    index = int.Parse(path.Substring(first, last - first)) - 1;
                }
                while (index >= hiddenPacks.Length) hiddenPacks = hiddenPacks.Append(new MusicBundle.MusicPack(videoUrl, audioPath)).ToArray();
                hiddenPacks[index].videoUrl = path;
            }
            foreach (string path in hiddenAudioFile)
            {
                int first = path.LastIndexOf(target, StringComparison.OrdinalIgnoreCase) + target.Length;
                int last = path.IndexOf(".ogg");
                int index = 0;
                if (first < last)
                {
                    index = int.Parse(path.Substring(first, last - first)) - 1;
                }
                while (index >= hiddenPacks.Length) hiddenPacks = hiddenPacks.Append(new MusicBundle.MusicPack(videoUrl, audioPath)).ToArray();
                hiddenPacks[index].audioUrl = path;
            }
            // null tells UpdateMusic there is no hidden pack to roll for.
            if (hiddenPacks.Length == 0) hiddenPacks = null;

            // 곡 정보가 존재하고 오디오 클립이 존재하면 곡 추가
            if (info != null && isAudio && sheetList.Count > 0)
            {
                // Sheets are ordered by mode, so the initial sheets[0] is the lowest mode.
                bundleList.Add(new PlayMusicBundle(folder, rootFileName, new MusicBundle.MusicPack(videoUrl, audioPath), info, hiddenPacks, previewUrl, album, sheetList.OrderBy(sheet => sheet.mode).ToArray()));
            }

            current += 1;
            // Reports progress per folder as a 0..1 fraction, with the done flag set on the last
            // folder; with no folders it is never called.
            onProgress(current / max, current >= max);
            info = null;
        }

        callback?.Invoke(bundleList.ToArray());
    }
    /// <summary>
    /// Returns null after a connection error; otherwise builds a sprite covering the whole texture
    /// with a centered pivot.
    /// </summary>
    static async Task<Sprite> LoadSpriteHandler(string path)
    {
        Sprite sprite = null;
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(path))
        {
            www.SendWebRequest();
            while (!www.isDone) await Task.Yield();

            if (www.result != UnityWebRequest.Result.ConnectionError)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                sprite.name = "Album";
            }
            else Debug.Log("이미지 파일이 없습니다!!");
        }
        return sprite;
    }
    /// <summary>
    /// Reads the whole file, trims it, decrypts it with CryptManager, then parses it with
    /// JsonUtility.
    /// </summary>
    static T LoadJsonFile<T>(string path) where T : class
    {
        using (StreamReader stream = new StreamReader(path))
        {
            string data = stream.ReadToEnd().Trim();
            data = CryptManager.Decrypt(data);
            return JsonUtility.FromJson<T>(data);
        }
    }

    // audio only
    // 폴더가 아닌 전체 경로가 들어와야함!!!
    public async static void LoadAudioClip(string audioPath, Action<AudioClip> callback)
    {
        // audioPath must be a full file path, not a folder name; the callback receives null when
        // loading ends in a connection error.
        AudioClip clip = await LoadAudioHandler(audioPath);
        callback.Invoke(clip);
    }
    static async Task<AudioClip> LoadAudioHandler(string path)
    {
        AudioClip clip = null;
        // Requests the file as OGG Vorbis and yields every frame until done; only a connection
        // error is treated as failure.
        UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.OGGVORBIS);
        www.SendWebRequest();
        while (!www.isDone) await Task.Yield();

        if (www.result != UnityWebRequest.Result.ConnectionError)
        {
            clip = DownloadHandlerAudioClip.GetContent(www);
            clip.name = "Audio";
        }
        else Debug.Log($"오디오 파일이 없습니다!! : {path}");

        return clip;
    }
}
