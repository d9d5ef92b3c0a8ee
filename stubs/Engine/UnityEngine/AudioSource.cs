// Stand-in for Unity's AudioSource: plays its clip silently on the frame loop (time advances; playback ends after clip.length unless looping).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;

        bool playing;

        /// <summary>Playback position in seconds.</summary>
        internal float time { get; set; }

        public bool isPlaying { get { return playing; } }

        /// <summary>Starts the clip from the beginning; with no clip nothing plays (Unity only warns).</summary>
        public void Play()
        {
            time = 0f;
            playing = clip != null;
            if (clip == null) Debug.LogWarning("AudioSource.Play: no clip (" + name + ")");
        }

        public void Stop()
        {
            playing = false;
            time = 0f;
        }

        // Audio runs in real time, so the unscaled delta is used (a paused timeScale does not pause it).
        internal override bool HasEngineUpdate { get { return true; } }

        internal override void EngineUpdate()
        {
            if (!playing) return;
            time += Time.unscaledDeltaTime;
            float length = clip == null ? 0f : clip.length;
            if (time < length) return;
            if (loop && length > 0f) time %= length;
            else Stop();
        }
    }
}
