/*
 * Shows the speed lock mark whenever the speed option is inactive.
 */
using UnityEngine;

public class OptionSpeed : Singleton<OptionSpeed>
{
    #region Serialize Field
    [SerializeField] private GameObject lockMark;
    #endregion

    public void OnSwitchActive(bool isActive)
    {
        lockMark.SetActive(!isActive);
    }
}
