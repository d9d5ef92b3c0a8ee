using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.Audio
{
    /// <summary>
    /// Plays BGM and sounds. Every sound is an AudioController on its own object, under the given
    /// parent or under this manager. One BGM plays at a time, looping; a new one cross-fades with
    /// the old. The mute flags are kept in PlayerPrefs and silence current and future sounds.
    /// </summary>
    public class AudioManager : Singleton<AudioManager>
    {
        private const string SoundMutePrefKey = "AudioManager_isSoundMute";
        private const string BgmMutePrefKey = "AudioManager_isBgmMute";

        public static bool isSoundMute
        {
            get { return PlayerPrefs.GetInt(SoundMutePrefKey, 0) == 1; }
            set
            {
                PlayerPrefs.SetInt(SoundMutePrefKey, value ? 1 : 0);
                PlayerPrefs.Save();
                ApplyMuteToAll();
            }
        }

        public static bool isBgmMute
        {
            get { return PlayerPrefs.GetInt(BgmMutePrefKey, 0) == 1; }
            set
            {
                PlayerPrefs.SetInt(BgmMutePrefKey, value ? 1 : 0);
                PlayerPrefs.Save();
                ApplyMuteToAll();
            }
        }

        /// <summary>
        /// Clips loaded with keep = true, by Resources path.
        /// </summary>
        private Dictionary<string, AudioClip> _keptClips = new Dictionary<string, AudioClip>();

        private AudioController _bgmController;
        private string _bgmPath;

        private static void ApplyMuteToAll()
        {
            foreach (AudioController controller in FindObjectsOfType<AudioController>())
            {
                controller.ApplyMute();
            }
        }

        /// <summary>
        /// Resources.Load of the clip; keep caches it in the manager for later loads.
        /// </summary>
        public AudioClip LoadAudioClip(string resourcesPath, bool keep = false)
        {
            if (string.IsNullOrEmpty(resourcesPath))
                return null;

            AudioClip clip;
            if (_keptClips.TryGetValue(resourcesPath, out clip) && clip != null)
                return clip;

            clip = Resources.Load<AudioClip>(resourcesPath);
            if (clip == null)
            {
                Debug.LogWarning("AudioManager LoadAudioClip: no clip at " + resourcesPath);
            }
            else if (keep)
            {
                _keptClips[resourcesPath] = clip;
            }
            return clip;
        }

        public bool IsBgmPlaying(AudioClip clip)
        {
            return clip != null && _bgmController != null && !_bgmController.isFadingOut && _bgmController.clip == clip;
        }

        public bool IsBgmPlaying(string resourcesPath)
        {
            return !string.IsNullOrEmpty(resourcesPath) && _bgmController != null && !_bgmController.isFadingOut && _bgmPath == resourcesPath;
        }

        public AudioController PlayBgm(AudioClip clip, float volume, float delay, float fadeTime)
        {
            return PlayBgm(clip, null, volume, delay, fadeTime);
        }

        public AudioController PlayBgm(string resourcesPath, float volume, float delay, float fadeTime)
        {
            if (IsBgmPlaying(resourcesPath))
                return PlayBgm(_bgmController.clip, resourcesPath, volume, delay, fadeTime);
            return PlayBgm(LoadAudioClip(resourcesPath), resourcesPath, volume, delay, fadeTime);
        }

        /// <summary>
        /// The BGM already playing keeps playing (at the new volume). Otherwise the current BGM fades
        /// out over fadeTime while the new one starts after delay and fades in over fadeTime.
        /// </summary>
        private AudioController PlayBgm(AudioClip clip, string resourcesPath, float volume, float delay, float fadeTime)
        {
            if (clip == null)
                return null;

            if (IsBgmPlaying(clip))
            {
                _bgmController.volume = volume;
                if (resourcesPath != null)
                    _bgmPath = resourcesPath;
                return _bgmController;
            }

            if (_bgmController != null)
                _bgmController.FadeOut(fadeTime);

            _bgmController = Spawn(clip, null);
            _bgmController.Play(clip, volume, true, delay, fadeTime, false, true);
            _bgmPath = resourcesPath;
            return _bgmController;
        }

        public AudioController PlaySound(AudioClip clip, float volume, bool loop, bool autoDestroy, Transform parent)
        {
            return PlaySound(clip, volume, loop, 0f, 0f, autoDestroy, parent);
        }

        public AudioController PlaySound(string resourcesPath, float volume, bool loop, bool autoDestroy, Transform parent)
        {
            return PlaySound(LoadAudioClip(resourcesPath), volume, loop, 0f, 0f, autoDestroy, parent);
        }

        /// <summary>
        /// Spawns a controller (under parent when given) that starts after fadeDelay seconds and fades
        /// in over fadeTime seconds. Null when there is no clip.
        /// </summary>
        public AudioController PlaySound(AudioClip clip, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy, Transform parent)
        {
            if (clip == null)
                return null;

            AudioController controller = Spawn(clip, parent);
            controller.Play(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, false);
            return controller;
        }

        public AudioController PlaySound(string resourcesPath, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy, Transform parent)
        {
            return PlaySound(LoadAudioClip(resourcesPath), volume, loop, fadeDelay, fadeTime, autoDestroy, parent);
        }

        /// <summary>
        /// A one-shot 2D sound that removes itself when done.
        /// </summary>
        public void PlaySfx2D(AudioClip clip, float volume)
        {
            PlaySound(clip, volume, false, 0f, 0f, true, null);
        }

        public void PlaySfx2D(string resourcesPath, float volume)
        {
            PlaySfx2D(LoadAudioClip(resourcesPath), volume);
        }

        private AudioController Spawn(AudioClip clip, Transform parent)
        {
            GameObject go = new GameObject("Audio_" + clip.name);
            go.transform.SetParent(parent != null ? parent : transform, false);
            return go.AddComponent<AudioController>();
        }
    }
}
