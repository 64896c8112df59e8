/*
 * Displays health as a fill ratio and tints the bar by how much remains.
 */
using UnityEngine;
using UnityEngine.UI;
public class HpBar : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private Image hpImage;
    [SerializeField] private Color safeColor;
    [SerializeField] private Color warningColor;
    [SerializeField] private Color dangerColor;
    #endregion

    public void UpdateHp(float hp, float maxHp)
    {
        // rate 0.3 or less uses dangerColor and up to 0.7 warningColor, e.g. 25 of 100 is danger,
        // 50 warning, 80 safe.
        float rate = hp / maxHp;
        hpImage.fillAmount = rate;
        if(rate <= 0.3f)
        {
            hpImage.color = dangerColor;
        }
        else if(rate <= 0.7f)
        {
            hpImage.color = warningColor;
        }
        else
        {
            hpImage.color = safeColor;
        }
    }
}
