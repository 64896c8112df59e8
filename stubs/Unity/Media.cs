// Stand-in for the Unity engine: only what the project calls. Audio, textures, sprites and file loading through UnityWebRequest (sizes only, no sound or picture).
using System;
using System.IO;
using NVorbis;
using StbImageSharp;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; }
        public int frequency { get; }
        public int channels { get; }
        public float length => (float)samples / frequency;

        internal AudioClip(int samples, int frequency, int channels) => (this.samples, this.frequency, this.channels) = (samples, frequency, channels);
    }

    public enum AudioType
    {
        OGGVORBIS,
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public bool isPlaying { get; private set; }
        public int timeSamples { get; set; }

        public void Play() => isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
            timeSamples = 0;
        }

        // 재생 중이면 프레임 시간만큼 진행, 끝에서 멈춘다
        internal void Advance(float deltaTime)
        {
            if (!isPlaying || clip == null) return;
            int next = timeSamples + (int)Math.Round(deltaTime * clip.frequency);
            // A non-looping clip stops advancing at its end but isPlaying stays true, unlike
            // Unity, which clears isPlaying when the clip finishes.
            timeSamples = loop ? next % clip.samples : Math.Min(next, clip.samples);
        }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        internal Texture2D(int width, int height) => (this.width, this.height) = (width, height);
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rect and pivot are ignored and the sprite keeps only its texture, unlike Unity,
        /// which uses both.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError }

        readonly string path;
        readonly Func<byte[], Object> decode;
        internal Object content;

        public bool isDone { get; private set; }
        public Result result { get; private set; }

        internal UnityWebRequest(string url, Func<byte[], Object> decode)
        {
            path = url.StartsWith("file://") ? url.Substring("file://".Length) : url;
            this.decode = decode;
        }

        // 로컬 파일을 바로 읽는다
        public void SendWebRequest()
        {
            if (File.Exists(path))
            {
                content = decode(File.ReadAllBytes(path));
                result = Result.Success;
            }
            else
            {
                result = Result.ConnectionError;
            }
            isDone = true;
        }

        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, bytes =>
        {
            ImageResult image = ImageResult.FromMemory(bytes);
            return new Texture2D(image.Width, image.Height);
        });
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, bytes =>
        {
            using (var reader = new VorbisReader(new MemoryStream(bytes)))
            {
                return new AudioClip((int)reader.TotalSamples, reader.SampleRate, reader.Channels);
            }
        });
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www) => (Texture2D)www.content;
    }

    public static class DownloadHandlerAudioClip
    {
        public static AudioClip GetContent(UnityWebRequest www) => (AudioClip)www.content;
    }
}
