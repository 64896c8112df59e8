/*
 * Holds the editor slider and resets it to 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditSliderUI : Singleton<EditSliderUI>
{
    #region Serialize Field
    [SerializeField] private Slider slider;
    #endregion

    public void ResetSlider()
    {
        slider.value = 0;
    }
}
