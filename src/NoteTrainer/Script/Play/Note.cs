/*
 * One note object. SetNote places it horizontally by lane, centered on the gear, and vertically by
 * its head time. The hit methods hide or gray its image. LongNote overrides the sizing and the hit
 * handling.
 */
using UnityEngine;
using UnityEngine.UI;

public class Note : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private Image image;
    #endregion

    private const float LANE_WIDTH = 100;

    #region Global Variable
    public RectTransform rectTransform => transform as RectTransform;
    public NoteData data { get; private set; }
    public NOTE type => data.type;
    // 동시에 치는 노트는 같은 값
    public int noteIndex => (int)data.headMilliSec;
    public virtual int comboCount => 1;
    #endregion

    public void SetNote(KEY key, NoteData data, bool isEditMode)
    {
        this.data = data;
        // Lanes are centered: with four keys, indexes 0 to 3 give x = -150, -50, 50, 150; with six
        // keys, -250 to 250.
        float x = (data.index - (key.ToCount() - 1) / 2f) * LANE_WIDTH;
        transform.localPosition = new Vector3(x, 0, 0);
        UpdatePosition();
    }

    public virtual void UpdatePosition()
    {
        Vector3 position = transform.localPosition;
        // The y position is the head time times the pixel scale. At 0.75 px per ms, a note at 2000
        // ms sits at 1500 px.
        position.y = (float)(data.headMilliSec * Music.Instance.pixelPerMilliSec);
        transform.localPosition = position;
    }

    public void ResetNote()
    {
        // Restores a reused note to visible white.
        image.enabled = true;
        image.color = Color.white;
    }

    public virtual void HitSuccess()
    {
        image.enabled = false;
    }

    public void HitFail()
    {
        // A missed note stays visible, drawn gray.
        image.color = Color.gray;
    }

    public void OneAwayLongNote()
    {
        image.color = Color.gray;
    }

    public void HitEnd()
    {
        image.enabled = false;
    }
}
