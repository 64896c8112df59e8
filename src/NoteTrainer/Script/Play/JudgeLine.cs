/*
 * Represents one input lane. Setup creates the lane's note queue, reads its key from settings by
 * lane index, and spawns a private copy of the hit particle, which a coroutine later places on the
 * hit pivot. Press mirrors the key state to the lane image and an optional toggle, and HitEffect
 * replays the particle copy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JudgeLine : MonoBehaviour
{
    #region Serialize Field
    [SerializeField] private int index;
    [SerializeField] private RectTransform lineRect;
    [SerializeField] private Image lineImage;

    [SerializeField] private RectTransform hitPivot;
    [SerializeField] private ParticleSystem hitEffect;
    #endregion

    #region Global Variable
    public KeyCode mainKey { get; private set; }
    public Queue<Note> noteList { get; private set; }
    #endregion

    #region Local Variable
    private ParticleSystem effect;
    private Toggle button;
    #endregion

    private void Awake()
    {
        // The lane image stays hidden until Press(true) reports the key as held.
        lineImage.enabled = false;
    }

    public void Setup()
    {
        KEY key = KEY.Key4;
        noteList = new Queue<Note>();
        // The lane owns this instantiated copy, which is why OnDestroy destroys it separately.
        effect = Instantiate(hitEffect);

        mainKey = BundlePackage.setting.GetKey(key, index);

        StartCoroutine(IESetup());
    }

    private System.Collections.IEnumerator IESetup()
    {
        // The effect is positioned only after three end-of-frame waits, using hitPivot's position
        // at that moment.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Vector3 worldPos = Camera.main.ScreenToWorldPoint(hitPivot.position);
        // Zeroing z discards the depth that ScreenToWorldPoint derived from the pivot's z.
        worldPos.z = 0;
        effect.transform.position = worldPos;
    }

    private void OnDestroy()
    {
        if(effect != null)
        {
            Destroy(effect.gameObject);
        }
    }

    public void SetButton(Toggle button)
    {
        this.button = button;
        // A newly attached toggle always starts unpressed.
        this.button.isOn = false;
    }

    public void Press(bool isOn)
    {
        lineImage.enabled = isOn;
        if(button != null)
        {
            button.isOn = isOn;
        }
    }

    public void HitEffect()
    {
        effect.Play();
    }
}
