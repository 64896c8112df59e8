using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PartsTests : TestBase
{
    static Sprite NewSprite(Texture2D texture) => Sprite.Create(texture, new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));

    [Fact]
    public void GearBundleGivesInnerNoteSpritesForTheMiddleLanesAndAGameOverClip()
    {
        Texture2D texture = Program.Load().Single().album.texture;
        Sprite[] sprites = Enumerable.Range(0, 8).Select(i => NewSprite(texture)).ToArray();
        GearBundle.NoteSprite Pair(int i) => new GearBundle.NoteSprite { Out = sprites[i], In = sprites[i + 1] };
        GearBundle gear = Scene.Set(new GearBundle(), "singleNote", Pair(0), "longNote", Pair(2), "singleNoteC", Pair(4), "longNoteC", Pair(6));

        Assert.Equal(new[] { 0, 1, 1, 0 }, Enumerable.Range(0, 4).Select(i => System.Array.IndexOf(sprites, gear.GetSingleNote(KEY.Key4, i, false))));
        Assert.Equal(new[] { 2, 3, 2, 2, 3, 2 }, Enumerable.Range(0, 6).Select(i => System.Array.IndexOf(sprites, gear.GetLongNote(KEY.Key6, i, false))));
        Assert.Same(sprites[5], gear.GetSingleNote(KEY.Key4, 2, true));
        Assert.Same(sprites[6], gear.GetLongNote(KEY.Key4, 3, true));

        AudioClip clip = null;
        MusicDB.LoadAudioClip(Paths.GetMusicFilePath("Sample", "Sample", "ogg"), loaded => clip = loaded);
        gear.audio = new GearBundle.GearAudio { gameOver = new[] { clip } };
        Assert.Same(clip, gear.audio.GetGameOver());
    }

    [Fact]
    public void HpBarFillsAndColoursByTheShareLeft()
    {
        GameObject go = new GameObject("HpBar");
        Image image = go.AddComponent<Image>();
        HpBar bar = Scene.Set(go.AddComponent<HpBar>(), "hpImage", image, "safeColor", Color.white, "warningColor", Color.gray, "dangerColor", Color.black);

        (float, Color) Show(float hp) { bar.UpdateHp(hp, 200); return (image.fillAmount, image.color); }
        Assert.Equal((0.3f, Color.black), Show(60));
        Assert.Equal((0.7f, Color.gray), Show(140));
        Assert.Equal((0.705f, Color.white), Show(141));
    }

    [Fact]
    public void LoadingFaderSurvivesASceneChangeAndFadesOutOverOneAndAHalfSeconds()
    {
        Engine.Clear();
        Sprite background = NewSprite(Program.Load().Single().album.texture);
        GameObject go = new GameObject("LoadingFader");
        GameObject panelObject = new GameObject("Panel");
        panelObject.transform.SetParent(go.transform);
        Slider slider = panelObject.AddComponent<Slider>();
        Image image = panelObject.AddComponent<Image>();
        LoadingPanel panel = Scene.Set(panelObject.AddComponent<LoadingPanel>(), "slider", slider, "background", image, "backgrounds", new[] { background });
        CanvasGroup group = go.AddComponent<CanvasGroup>();
        LoadingFader fader = Scene.Set(go.AddComponent<LoadingFader>(), "panel", panel, "group", group);
        Engine.Frame(Scene.FRAME);
        Assert.False(panelObject.activeSelf);

        fader.Active();
        Engine.Clear();
        Assert.True(fader && panelObject.activeSelf);
        Assert.Same(background, image.sprite);
        fader.Setup();
        Assert.Equal(1f, slider.value);

        fader.FadeOut();
        for (int i = 0; i < 44; i++) Engine.Frame(Scene.FRAME);
        Assert.Equal(0.5f, group.alpha, 2);
        for (int i = 0; i < 47; i++) Engine.Frame(Scene.FRAME);
        Assert.Equal(0f, group.alpha);
        Assert.False(fader);
    }
}
