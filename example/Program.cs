// The example host: runs the game's jobs from the command line on the songs in $UNITY_PERSISTENT_DATA_PATH/Music.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lordetra.UserRecord;
using UnityEngine;

/// <summary>
/// Command-line host. Each command loads the song bundles through Load, then prints them, filters
/// them, drives a play scene frame by frame with scripted key presses, or drives the editor scene
/// by calling its menu and dialog methods directly.
/// </summary>
public static class Program
{
    /// <summary>
    /// args[0] picks the command. A missing argument or an unparsable number throws instead of
    /// printing the usage. The exit code is 0 on success, 1 when play never finishes judging, and 2
    /// for an unknown command.
    /// </summary>
    public static int Main(string[] args)
    {
        switch (args.Length > 0 ? args[0] : string.Empty)
        {
            case "list": List(); return 0;
            case "random": Random(int.Parse(args[1]), int.Parse(args[2])); return 0;
            // MODE is parsed ignoring case, so "hard" matches Hard. The optional fourth argument
            // is a file of input lines.
            case "play": return Play(args[1], Enum.Parse<MODE>(args[2], true), args.Length > 3 ? File.ReadAllLines(args[3]) : null) != null ? 0 : 1;
            case "edit": Edit(args[1], args.Skip(2).ToArray()); return 0;
        }
        Console.Error.WriteLine("usage: list | random MIN MAX | play FOLDER MODE [INPUT] | edit FOLDER ACTION...");
        return 2;
    }

    /// <summary>
    /// Returns whatever the callback stored before LoadPlaybundles returned; if the loader calls
    /// back later, the result is null.
    /// </summary>
    public static PlayMusicBundle[] Load(Action<float, bool> onProgress = null)
    {
        PlayMusicBundle[] result = null;
        // A no-op progress handler replaces null so the loader always receives a delegate.
        MusicDB.LoadPlaybundles(bundles => result = bundles, onProgress ?? ((progress, isDone) => { }));
        return result;
    }

    static void List()
    {
        PlayMusicBundle[] bundles = Load((progress, isDone) => Console.WriteLine($"불러오는 중 {progress:P0}{(isDone ? " 완료" : string.Empty)}"));
        foreach (PlayMusicBundle bundle in bundles)
        {
            MainMusicBundle main = new MainMusicBundle(bundle);
            Console.WriteLine($"{main.rootFileName}: {main.title} / {main.artist}, BPM {main.bpm}, {main.made}");
            Console.WriteLine("  " + string.Join(", ", bundle.MusicSheets.Select(sheet => $"{sheet.mode} Lv.{sheet.level}")));
            // A null hidden array prints 0, and a missing album prints an empty size.
            Console.WriteLine($"  히든 팩 {bundle.hidden?.Length ?? 0}개, 앨범 {main.album?.texture.width}x{main.album?.texture.height}");
        }
    }

    /// <summary>
    /// Prints each bundle that BundleHandler.Extract returns for min and max, with its modes, or a
    /// notice when the list is empty.
    /// </summary>
    static void Random(int min, int max)
    {
        List<RandomMusicBundle> list = BundleHandler.Extract(Load(), min, max);
        foreach (RandomMusicBundle bundle in list) Console.WriteLine($"{bundle.rootFileName}: {string.Join(", ", bundle.mode)}");
        if (list.Count == 0) Console.WriteLine("해당하는 곡이 없습니다.");
    }

    // input: "ms lane holdMs" 줄마다 그 레인의 키를 누른다. 없으면 오토 플레이. 판정이 끝나면 결과를 돌려준다.
    public static ScoreBase Play(string folder, MODE mode, string[] input)
    {
        // First throws when no loaded bundle has exactly this folder name.
        PlayMusicBundle bundle = Load().First(b => b.folder == folder);
        // NoteGenerator.StartGenerator reads this selection when the play scene starts, so it must
        // be set before Scene.Build.
        BundlePackage.user.selectedBundle = new MainMusicBundleAlone(bundle, mode).Bundle;
        // With no input, NoteGenerator turns on autoplay because gameMode is AUTO.
        if (input == null) BundlePackage.closet.gameMode = GAMEMODE.AUTO;

        var keys = new List<(double milliSec, int lane, bool isDown)>();
        // Lines that don't split into exactly three tokens are skipped. For example, "1000 2 500"
        // presses lane 2 at 1000 ms and releases it at 1500 ms.
        foreach (string[] parts in (input ?? new string[0]).Select(line => line.Split(' ', StringSplitOptions.RemoveEmptyEntries)).Where(parts => parts.Length == 3))
        {
            keys.Add((double.Parse(parts[0]), int.Parse(parts[1]), true));
            keys.Add((double.Parse(parts[0]) + double.Parse(parts[2]), int.Parse(parts[1]), false));
        }
        // OrderBy is stable, so a press and release at the same time (hold 0) keep their
        // press-then-release order.
        keys = keys.OrderBy(key => key.milliSec).ToList();

        bool isEnd = false, isJudged = false;
        // Both the judgement callback and the miss callback raise isJudged. The third callback
        // marks the end of judging and stops the loop.
        Scene.Build(false, (judge, combo) => { isJudged = true; Console.WriteLine($"{Generator.deltaCurrentMilliSec,6:0}ms {judge} 콤보 {combo}"); },
            () => { isJudged = true; Console.WriteLine($"{Generator.deltaCurrentMilliSec,6:0}ms 미스"); }, () => isEnd = true);
        // Caps the run at the clip length plus three seconds of frames; a 120 s clip with a 0.02 s
        // frame gives 6150 frames.
        for (int frame = 0; !isEnd && frame < (Music.Instance.maxTime + 3) / Scene.FRAME; frame++)
        {
            // This is the time in ms at which this frame ends. Every key event up to it is applied
            // before the frame runs.
            double next = Generator.deltaCurrentMilliSec + Scene.FRAME * 1000;
            for (; keys.Count > 0 && keys[0].milliSec <= next; keys.RemoveAt(0))
            {
                // Lanes map through the four-key table, so a lane outside 0 to 3 throws.
                Input.SetKey(BundlePackage.setting.GetKey(KEY.Key4, keys[0].lane), keys[0].isDown);
            }
            // Cleared each frame so the screen texts print only on frames that judged something.
            isJudged = false;
            Engine.Frame(Scene.FRAME);
            if (isJudged) Console.WriteLine($"        화면: {Scene.judgeText.text} {Scene.comboText.text}");
        }
        // Returning null makes Main exit with 1.
        if (!isEnd) { Console.WriteLine("판정이 끝나지 않았습니다."); return null; }

        ScoreBase result = Judgement.result;
        Console.WriteLine($"결과: 점수 {result.score}, 정확도 {result.rate:0.00}%, 최대 콤보 {result.maxCombo}, "
            + string.Join(", ", result.judges.Select((count, i) => $"{(JUDGE)i} {count}")));
        return result;
    }

    // 메뉴 버튼이 부르는 EditMusicBundle의 메서드를 부르고, 열린 창에 입력해 확인한다.
    public static void Edit(string folder, params string[] actions)
    {
        // EditGenerator.StartGenerator reads editFolder, so it must be set before the scene is
        // built.
        EditGenerator.editFolder = folder;
        Scene.Build(true);
        Console.WriteLine("[열기]");
        Show();
        foreach (string action in actions)
        {
            Console.WriteLine($"[{action}]");
            // Fields are colon-separated. "info:Title:Artist:120" fills the three info inputs, and
            // "saveas:name" gives the file name for the file window.
            string[] parts = action.Split(':');
            EditMusicBundle bundle = EditGenerator.Instance.bundle;
            switch (parts[0])
            {
                case "new": bundle.CreateNewSheet(); break;
                case "save": bundle.SaveSheet(); break;
                case "saveas": bundle.AnotherSaveSheet(); break;
                case "load": bundle.LoadSheet(); break;
                case "info":
                    // The info window is opened only if it isn't already showing, for example when
                    // the editor opened it for an untitled song. A BPM that isn't a positive
                    // number raises a popup and leaves the window open.
                    if (!Scene.infoPanel.activeSelf) bundle.ChangeMusicInfo(false);
                    Scene.titleInput.text = parts[1];
                    Scene.artistInput.text = parts[2];
                    Scene.bpmInput.text = parts[3];
                    Singleton<EditMusicInfo>.Instance.OnConfirm();
                    break;
            }
            // Any action that opened the file window is confirmed here, using the name from the
            // action or else the default already in the input.
            if (Scene.directoryPanel.activeSelf)
            {
                if (parts.Length > 1) Scene.fileInput.text = parts[1];
                Console.WriteLine($"파일 이름: {Scene.fileInput.text}");
                Singleton<EditDirectory>.Instance.OnConfirm();
            }
            Engine.Frame(Scene.FRAME);
            Show();
            // 알림이 사라질 때까지 2초
            for (int frame = 0; frame < 2 / Scene.FRAME; frame++) Engine.Frame(Scene.FRAME);
        }
    }

    static void Show()
    {
        // The popup is dismissed with its first button so it doesn't stay open for the next
        // action.
        if (Scene.popupPanel.activeSelf)
        {
            Console.WriteLine($"팝업: {Scene.popupText.text.Replace('\n', ' ')}");
            Singleton<Popup>.Instance.OnClickButton(0);
        }
        if (Scene.systemPanel.activeSelf) Console.WriteLine($"알림: {Scene.systemText.text}");
        if (Scene.infoPanel.activeSelf) Console.WriteLine("곡 정보 입력 창이 열려 있습니다.");
        // Newlines are shown as " | " so the info panel prints on one line.
        Console.WriteLine($"정보: {Scene.infoText.text.Replace("\n", " | ")}");
    }
}
