/*
 * Puts a message into the shared popup panel, shows it, and starts a coroutine that hides the
 * panel two seconds later; each call starts its own timer.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class SystemPopup : Singleton<SystemPopup>
{
    #region Serialize Field
    [SerializeField] private GameObject panel;
    [SerializeField] private TMP_Text messageText;
    #endregion

    public void Show(string message)
    {
        messageText.text = message;
        panel.SetActive(true);
        StartCoroutine(IEHide());
    }

    private IEnumerator IEHide()
    {
        yield return new WaitForSeconds(2);
        panel.SetActive(false);
    }
}
