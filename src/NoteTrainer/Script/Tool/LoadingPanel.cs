/*
 * Loading screen: a progress slider reset to 0 by Setup and then moved by UpdateSlider, plus a
 * background picked at random from the given sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingPanel : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private Slider slider;
    [SerializeField] private Image background;
    [SerializeField] private Sprite[] backgrounds;
    #endregion

    public void Setup()
    {
        slider.value = 0;
    }

    public void UpdateSlider(float value)
    {
        slider.value = value;
    }

    public void ActiveBackground()
    {
        background.sprite = backgrounds.GetRandom();
    }
}
