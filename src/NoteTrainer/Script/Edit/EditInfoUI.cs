/*
 * Shows the song's title, artist and BPM together with the current sheet's file name, mode, level
 * and maker in one text block, one item per line.
 */
using TMPro;
using UnityEngine;

public class EditInfoUI : Singleton<EditInfoUI>
{
    #region Serialize Field
    [SerializeField] private TMP_Text infoText;
    #endregion

    public void Setup(EditMusicBundle bundle)
    {
        MusicInfo info = bundle.info;
        MusicSheet sheet = bundle.sheet;
        infoText.text = $"제목: {info.title}\n아티스트: {info.artist}\nBPM: {info.bpm}\n"
            + $"파일: {sheet.fileName}\n난이도: {sheet.mode}\n레벨: {sheet.level}\n제작자: {sheet.Maker}";
    }
}
