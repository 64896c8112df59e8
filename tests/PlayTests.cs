using System.Collections.Generic;
using Lordetra.UserRecord;
using TMPro;
using UnityEngine;
using Xunit;

public class PlayTests : TestBase
{
    // 히든 트랙 없이 샘플 곡 그대로
    public PlayTests() { BundlePackage.user.isStoryMode = true; }

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Frame(Scene.FRAME);
        Input.SetKey(key, false);
        Engine.Frame(Scene.FRAME);
    }

    [Fact]
    public void AutoplayOfTheSampleIsAllPerfectAndEnds()
    {
        ScoreBase result = Program.Play("Sample", MODE.Easy, null);

        Assert.Equal((1000000, 100f, 16, "Sample"), (result.score, result.rate, result.maxCombo, result.rootFileName));
        Assert.Equal(new[] { 10, 0, 0, 0, 0 }, result.judges);
    }

    [Fact]
    public void KeyPressesAreJudgedByTimingAndEarlyLongNoteReleaseIsMiss()
    {
        // 83ms 빠름, 133ms 늦음, 150ms 늦음, 두 노트는 치지 않음, 롱노트 하나는 일찍 뗌
        ScoreBase result = Program.Play("Sample", MODE.Easy, new[] { "1000 0 30", "1160 1 30", "1620 2 30", "2145 0 30",
            "2500 1 1100", "2750 2 150", "3750 0 600", "4500 3 1100" });

        Assert.Equal(new[] { 4, 1, 1, 1, 3 }, result.judges);
        Assert.Equal((718750, 71.875f, 7), (result.score, result.rate, result.maxCombo));
    }

    // 레인 0(D)과 1(F) 노트를 그 프레임 시각에 친다
    static List<JUDGE> JudgePresses(System.Action<Judgement> setup, params (double milliSec, KeyCode key)[] presses)
    {
        BundlePackage.user.selectedBundle = Program.Load()[0];
        var judges = new List<JUDGE>();
        Scene.Build(false, (judge, combo) => judges.Add(judge), () => judges.Add(JUDGE.None));
        setup(Judgement.Instance);
        foreach (var (milliSec, key) in presses)
        {
            Scene.RunUntil(milliSec - 25);
            Press(key);
        }
        return judges;
    }

    [Fact]
    public void PlusModeCutsAtBadHellModeAtGoodAndNoobProCardSavesAFail()
    {
        BundlePackage.closet.gameMode = GAMEMODE.PLUS;
        List<JUDGE> judges = JudgePresses(judgement => judgement.UpdateJudgeMillSecRate(20), (1083.3, KeyCode.D), (1350, KeyCode.F));
        Assert.Equal(new[] { JUDGE.Good, JUDGE.None }, judges);
        Assert.Equal("수듄", Scene.judgeText.text);

        BundlePackage.closet.gameMode = GAMEMODE.OFF;
        judges = JudgePresses(judgement => judgement.SetupHellMode(), (1133.3, KeyCode.D));
        Assert.Equal(new[] { JUDGE.None }, judges);
        Assert.Equal("굳", Scene.judgeText.text);
        GearBase gear = (GearBase)Scene.Get(NoteGenerator.Instance, "gearBase");
        Input.SetKey(KeyCode.F, true);
        Engine.Frame(Scene.FRAME);
        Assert.Equal(new[] { false, true, false, false }, System.Array.ConvertAll(gear.GetGearButtons(), button => button.isOn));
        Input.SetKey(KeyCode.F, false);

        Judgement.Instance.AddNoobProCard(CARD.NoobPro, 100);
        Scene.RunUntil(2133.3 - 25);
        Press(KeyCode.D);
        Assert.Equal(JUDGE.Perfect, judges[judges.Count - 1]);
        Assert.Equal("NoobPro", Scene.cardText.text);
    }

    [Fact]
    public void MirrorPatternReversesTheLanes()
    {
        BundlePackage.closet.pattern = PATTERN.MIRROR;
        ScoreBase result = Program.Play("Sample", MODE.Easy, new[] { "1000 3 30", "1250 2 30", "1500 1 30" });
        Assert.Equal(3, result.judges[(int)JUDGE.Perfect]);
    }

    [Fact]
    public void SpeedKeysChangeTheSpeedWithinItsLimits()
    {
        BundlePackage.closet.gameMode = GAMEMODE.AUTO;
        BundlePackage.user.selectedBundle = Program.Load()[0];
        BundlePackage.user.UserSpeed = 9.95f;
        Scene.Build(false);
        TMP_Text speedText = (TMP_Text)Scene.Get(Scene.Get(NoteGenerator.Instance, "gearBase"), "speedText");
        Note note = ((List<Note>)Scene.Get(NoteGenerator.Instance, "noteList"))[0];

        Press(KeyCode.Alpha2);
        Assert.Equal((10f, "10.0"), (BundlePackage.user.UserSpeed, speedText.text));
        Assert.Equal(1000 * 2.5f, note.transform.localPosition.y, 2);
        Press(KeyCode.Alpha2);
        Assert.Equal(10f, BundlePackage.user.UserSpeed);

        // 화면(위 640px) 안에 들어온 노트만 보인다
        Assert.False(note.gameObject.activeSelf);
        Scene.RunUntil(800);
        Assert.True(note.gameObject.activeSelf);
        Scene.RunUntil(1400);
        Assert.False(note.gameObject.activeSelf);

        BundlePackage.user.UserSpeed = 1;
        Press(KeyCode.Alpha1);
        Assert.Equal(1f, BundlePackage.user.UserSpeed);
        Press(KeyCode.Alpha1);
        Assert.Equal("10.0", speedText.text);
    }
}
