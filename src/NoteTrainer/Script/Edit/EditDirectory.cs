/*
 * File-name dialog for the editor. Open fills the title, the button label, the list of the
 * folder's sheet names and a default name, then shows the panel. OnConfirm or OnCancel hides it
 * and passes the typed name, or an empty string, to the callback stored by Open. It shares the
 * Windows.isShowing flag with the other editor windows and the popup.
 */
using System;
using TMPro;
using UnityEngine;

public class EditDirectory : Singleton<EditDirectory>
{
    public enum TYPE { Save, Load }
    public enum EXTENTION { File }

    #region Serialize Field
    [SerializeField] private GameObject panel;
    [SerializeField] private GameObject cancelButton;
    [SerializeField] private TMP_Text titleText;
    [SerializeField] private TMP_Text buttonText;
    [SerializeField] private TMP_Text listText;
    [SerializeField] private TMP_InputField fileInput;
    #endregion

    private Action<string> onEnd;

    /// <summary>
    /// Same as the longer overload with an empty default file name.
    /// </summary>
    public void Open(string title, string button, string folder, TYPE type, EXTENTION extention, bool isCancel, Action<string> onEnd)
    {
        Open(title, button, folder, string.Empty, type, extention, isCancel, onEnd);
    }

    public void Open(string title, string button, string folder, string defaultFile, TYPE type, EXTENTION extention, bool isCancel, Action<string> onEnd)
    {
        this.onEnd = onEnd;

        titleText.text = title;
        buttonText.text = button;
        listText.text = string.Join("\n", MusicDB.GetSheetNames(folder));
        fileInput.text = defaultFile;
        // Hides the cancel button when cancelling isn't allowed.
        cancelButton.SetActive(isCancel);

        panel.SetActive(true);
        Windows.isShowing = true;
    }

    public void OnConfirm()
    {
        Close(fileInput.text);
    }

    public void OnCancel()
    {
        // Callers receive an empty string on cancel, so an empty name has to be treated as no
        // choice.
        Close(string.Empty);
    }

    /// <summary>
    /// The window is hidden and the flag cleared before the callback, so the callback can open
    /// another window.
    /// </summary>
    private void Close(string fileName)
    {
        panel.SetActive(false);
        Windows.isShowing = false;
        onEnd?.Invoke(fileName);
    }
}
