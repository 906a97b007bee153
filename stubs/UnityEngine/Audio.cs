// Stand-in for the Unity engine: AudioSource and AudioListener, kept as state; Play is reported to the host through Engine.played.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float vol = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        [field: NonSerialized] public bool isPlaying { get; private set; }

        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }

        // As in Unity, a disabled source or one on an inactive object does not play.
        public void Play()
        {
            if (!enabled || !gameObject.activeInHierarchy) return;
            isPlaying = true;
            Engine.played?.Invoke(this);
        }

        public void Stop() { isPlaying = false; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
    }
}
