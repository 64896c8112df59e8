/*
 * Music info window for the editor. Show copies the bundle's title, artist and BPM into the inputs
 * and opens the panel. OnConfirm writes them back only if the BPM parses as a positive number.
 * Either way, the window closes through Close, which tells the stored callback whether the info
 * was confirmed.
 */
using System;
using TMPro;
using UnityEngine;

public class EditMusicInfo : Singleton<EditMusicInfo>
{
    #region Serialize Field
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_InputField titleInput;
    [SerializeField] private TMP_InputField artistInput;
    [SerializeField] private TMP_InputField bpmInput;
    #endregion

    #region Local Variable
    private EditMusicBundle bundle;
    private Action<bool> onEnd;
    #endregion

    public void Show(bool isNew, EditMusicBundle bundle, Action<bool> onEnd)
    {
        this.bundle = bundle;
        this.onEnd = onEnd;

        titleInput.text = bundle.info.title;
        artistInput.text = bundle.info.artist;
        // The BPM is shown as text and only parsed back on confirm.
        bpmInput.text = bundle.info.bpm.ToString();

        panel.SetActive(true);
        Windows.isShowing = true;
    }

    public void OnConfirm()
    {
        // 0 이하의 BPM은 마디선을 끝없이 만든다
        if (!float.TryParse(bpmInput.text, out float bpm) || bpm <= 0)
        {
            // On rejection the window stays open and the bundle's info is left unchanged.
            Singleton<Popup>.Instance.Show("BPM은 숫자로 입력해주세요.");
            return;
        }

        // Title and artist are accepted as typed, including empty text.
        bundle.info.title = titleInput.text;
        bundle.info.artist = artistInput.text;
        bundle.info.bpm = bpm;
        Close(true);
    }

    public void OnCancel()
    {
        // The bundle's info is left as it was, and the callback gets false.
        Close(false);
    }

    private void Close(bool isConfirm)
    {
        panel.SetActive(false);
        // 콜백에서 다른 창을 열 수 있으므로 먼저 닫는다
        Windows.isShowing = false;
        onEnd?.Invoke(isConfirm);
    }
}
