/*
 * Shows the text for the latest judgement. OnJudge sets the wording and gradient by judge index,
 * plays the animation and resets a 1.5 s timer. A coroutine started in Start counts that timer
 * down only while the game is unpaused and hides the text when it reaches zero.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class JudgeUI : Singleton<JudgeUI>
{
    [System.Serializable]
    public struct JudgeColor
    {
        public Color upColor;
        public Color downColor;
    }

    #region Serialize Field
    [SerializeField] private TMP_Text judgeText;
    [SerializeField] private Animation anim;

    [SerializeField] private JudgeColor[] judgeColors;
    #endregion

    /// <summary>
    /// Indexed by the JUDGE value, as judgeColors is, so both arrays must cover every judge passed
    /// to OnJudge.
    /// </summary>
    string[] judgeKorea = { "레게노", "킹아", "굳", "수듄", "응 아니야" };

    float showTime = 0;
    private void Start()
    {
        StartCoroutine(ShowTime());
    }

    private IEnumerator ShowTime()
    {
        while (true)
        {
            if (Generator.isPauseGame == false)
            {
                showTime = Mathf.Clamp(showTime - Time.deltaTime, 0, 10);
                judgeText.enabled = showTime > 0;
            }
            yield return null;
        }
    }

    public void OnJudge(JUDGE judge)
    {
        int index = (int)judge;
        judgeText.text = judgeKorea[index];
        judgeText.enabled = true;

        anim.Play();
        JudgeColor judgeColor = judgeColors[index];
        // The top corners take the judge's two colors and the bottom corners stay white.
        judgeText.colorGradient = new VertexGradient(judgeColor.upColor, judgeColor.downColor, Color.white, Color.white);

        showTime = 1.5f;
    }
}
