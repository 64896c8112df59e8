/*
 * Message popup with up to three buttons. Show sets the text, shows only the buttons that have
 * labels, and opens the panel. OnClickButton hides it, clears the shared window flag, and passes
 * the pressed index to the stored callback.
 */
using System;
using TMPro;
using UnityEngine;

public class Popup : Singleton<Popup>
{
    #region Serialize Field
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text messageText;
    [SerializeField] private TMP_Text[] buttonTexts;
    [SerializeField] private GameObject[] buttons;
    #endregion

    private Action<int> onClick;

    public void Show(string message)
    {
        // One-button form with no callback.
        Show(message, "확인", "", "", null);
    }

    public void Show(string message, string b0, string b1, string b2, Action<int> onClick)
    {
        // Replaces any earlier callback, so only the latest Show is answered.
        this.onClick = onClick;
        messageText.text = message;

        // 이름이 있는 버튼만 보여준다
        string[] labels = { b0, b1, b2 };
        for (int i = 0; i < buttons.Length; i++)
        {
            buttonTexts[i].text = labels[i];
            buttons[i].SetActive(!string.IsNullOrEmpty(labels[i]));
        }

        panel.SetActive(true);
        Windows.isShowing = true;
    }

    /// <summary>
    /// The panel is hidden before the callback runs, so the callback can show a new popup.
    /// </summary>
    public void OnClickButton(int index)
    {
        panel.SetActive(false);
        Windows.isShowing = false;
        onClick?.Invoke(index);
    }
}
