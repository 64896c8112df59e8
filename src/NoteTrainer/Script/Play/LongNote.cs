/*
 * A long note stretches from its head time to its tail time and counts as the head plus one combo
 * per beat, at least one. At 120 BPM a beat is 500 ms: a 1200 ms note counts 1 + 2 = 3, and a 100
 * ms note counts 1 + 1 = 2.
 */
using UnityEngine;

public class LongNote : Note
{
    // 머리 1 + 한 박자마다 1 (최소 1)
    public override int comboCount => 1 + System.Math.Max(1, (int)((data.tailMilliSec - data.headMilliSec) / (Music.Instance.notePerMilliSec * 4)));

    public override void UpdatePosition()
    {
        base.UpdatePosition();
        // The height uses the same pixels per ms as the position, so the tail lines up with its
        // time.
        float height = (float)((data.tailMilliSec - data.headMilliSec) * Music.Instance.pixelPerMilliSec);
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
    }

    // 머리를 쳐도 몸통은 HitEnd까지 보인다
    public override void HitSuccess() { }
}
