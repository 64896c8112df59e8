/*
 * Shows score and speed on the gear and exposes its lane toggles.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GearBase : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private TMP_Text scoreText;
    [SerializeField] private TMP_Text speedText;
    [SerializeField] private Toggle[] gearButtons;
    #endregion

    public void Setup()
    {
        // Starts at score 0 and the user's current speed.
        OnScore(0);
        OnSpeed(BundlePackage.user.UserSpeed);
    }

    public Toggle[] GetGearButtons()
    {
        return gearButtons;
    }

    public void OnScore(int score)
    {
        scoreText.text = score.ToString();
    }

    public void OnSpeed(float speed)
    {
        // One decimal, so 3 shows as "3.0".
        speedText.text = speed.ToString("0.0");
    }
}
