// Stand-in for the Unity engine: only what the project calls. UI components (UnityEngine.UI, TMPro), the video player and UnityEvents.
using UnityEngine;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public float fillAmount = 1;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Slider : Behaviour
    {
        public float value;
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = string.Empty;
        public VertexGradient colorGradient;
    }

    public class TMP_InputField : Behaviour
    {
        public string text = string.Empty;
    }

    public struct VertexGradient
    {
        /// <summary>
        /// The four colors are dropped and the struct holds nothing, unlike TMPro, which stores all
        /// four corners.
        /// </summary>
        public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight) { }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour
    {
        public string url;

        public void Play() { }
        public void Stop() { }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0, T1>
    {
        UnityAction<T0, T1> calls;

        public void AddListener(UnityAction<T0, T1> call) => calls += call;
        public void Invoke(T0 arg0, T1 arg1) => calls?.Invoke(arg0, arg1);
    }
}
