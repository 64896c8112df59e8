/*
 * Draws a bar line per four-beat measure. Setup replaces all bars using the current Music timing.
 * OnMove shows only the bars that are ahead of the play position and within the visible height.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeatBarManager : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private RectTransform barPrefab;
    [SerializeField] private Transform barParent;
    #endregion

    // Generator가 보여주는 화면 높이
    private const float SHOW_HEIGHT = 1380;

    #region Local Variable
    private readonly List<RectTransform> bars = new List<RectTransform>();
    private double measureMilliSec;
    #endregion

    /// <summary>
    /// Destroys any previous bars first, so calling Setup again doesn't stack duplicates.
    /// </summary>
    public void Setup()
    {
        foreach (RectTransform bar in bars)
        {
            Destroy(bar.gameObject);
        }
        bars.Clear();

        Music music = Music.Instance;
        // notePerMilliSec is one sixteenth note, so ×16 is four beats. At 120 BPM, 125 ms × 16 =
        // 2000 ms.
        measureMilliSec = music.notePerMilliSec * 16;
        // Includes a bar at 0 and one at endMilliSec if it falls on a measure. A 120 s song at 120
        // BPM gets 61 bars.
        for (double ms = 0; ms <= music.endMilliSec; ms += measureMilliSec)
        {
            RectTransform bar = Instantiate(barPrefab, barParent);
            // At speed 3 (0.75 px per ms), the bar at 2000 ms sits at 1500 px.
            bar.localPosition = new Vector3(0, (float)(ms * music.pixelPerMilliSec), 0);
            bars.Add(bar);
        }
        OnMove();
    }

    public void OnMove()
    {
        double current = Generator.deltaCurrentMilliSec;
        for (int i = 0; i < bars.Count; i++)
        {
            // A bar's time is recomputed from its index, which matches the spacing Setup used.
            double ms = i * measureMilliSec;
            bool active = ms > current && (ms - current) * Music.Instance.pixelPerMilliSec < SHOW_HEIGHT;
            bars[i].gameObject.SetActive(active);
        }
    }
}
