/*
 * Updates the combo counter, hidden while the combo is 0, and the accuracy text, shown with two
 * decimals and a percent sign.
 */
using TMPro;
using UnityEngine;

public class ComboUI : Singleton<ComboUI>
{
    #region Serialize Field
    [SerializeField] private TMP_Text comboText;
    [SerializeField] private TMP_Text rateText;
    #endregion

    public void OnCombo(int combo)
    {
        comboText.text = combo.ToString();
        comboText.enabled = combo > 0;
    }

    public void OnRate(float rate)
    {
        rateText.text = rate.ToString("0.00") + "%";
    }
}
