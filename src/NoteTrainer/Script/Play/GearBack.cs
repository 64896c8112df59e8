/*
 * Gear background: sets a white or black backdrop, sets up each judge line, and links each line to
 * the gear's toggle at the same index.
 */
using UnityEngine;
using UnityEngine.UI;

public class GearBack : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private Image background;
    [SerializeField] private JudgeLine[] judgeLines;
    #endregion

    public void Setup(bool isWhite)
    {
        background.color = isWhite ? Color.white : Color.black;
        foreach (JudgeLine line in judgeLines)
        {
            line.Setup();
        }
    }

    public void SetupButtons(Toggle[] buttons)
    {
        // buttons must have at least as many entries as there are judge lines.
        for (int i = 0; i < judgeLines.Length; i++)
        {
            judgeLines[i].SetButton(buttons[i]);
        }
    }

    public JudgeLine[] GetJudgeLines()
    {
        return judgeLines;
    }
}
