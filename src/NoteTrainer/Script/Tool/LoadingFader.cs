/*
 * Keeps a loading panel alive across scene loads and then fades it away. Active shows the panel
 * and exempts the object from scene unloading, and FadeOut lowers the canvas group alpha to zero
 * before destroying the object.
 */
using System.Collections;
using UnityEngine;

public class LoadingFader : Singleton<LoadingFader>
{
    #region Serialize Field
    [SerializeField] private LoadingPanel panel;
    [SerializeField] private CanvasGroup group;
    #endregion

    private void Start()
    {
        panel.gameObject.SetActive(false);
    }

    public void Setup()
    {
        panel.Setup();
        panel.UpdateSlider(1);
    }

    public void Active()
    {
        panel.ActiveBackground();
        panel.gameObject.SetActive(true);
        // Keeps the fader through scene loads until IEFadeOut destroys it.
        DontDestroyOnLoad(gameObject);
    }

    public void FadeOut()
    {
        StartCoroutine(IEFadeOut());
    }

    private IEnumerator IEFadeOut()
    {
        float max = 1.5f;
        float time = max;
        while(time > 0)
        {
            // Alpha falls linearly from 1 to 0 over 1.5 s, reaching 0.5 after 0.75 s.
            time = Mathf.Clamp(time - Time.deltaTime, 0, max);
            group.alpha = time / max;

            yield return null;
        }

        Destroy(gameObject);
    }
}
