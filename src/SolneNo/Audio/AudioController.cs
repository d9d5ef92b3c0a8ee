using UnityEngine;

namespace SolneNo.Audio
{
    /// <summary>
    /// One playing sound or BGM: wraps a single AudioSource on its own object. Playback may start
    /// after a delay and fade in; FadeOut fades it and removes the object. With autoDestroy the
    /// object is destroyed when playback ends. The source follows AudioManager's mute flag (BGM or
    /// sound) every frame.
    /// </summary>
    public class AudioController : MonoBehaviour
    {
        private enum State { Waiting, FadingIn, Playing, FadingOut, Stopped }

        private AudioSource _audioSource;
        private State _state = State.Stopped;
        private bool _isBgm;
        private bool _autoDestroy;
        private float _volume = 1f;
        private float _delay;
        private float _fadeTime;
        private float _timer;
        private float _fadeOutFrom;

        public AudioClip clip
        {
            get { return _audioSource != null ? _audioSource.clip : null; }
        }

        public bool isBgm
        {
            get { return _isBgm; }
        }

        public bool isFadingOut
        {
            get { return _state == State.FadingOut || _state == State.Stopped; }
        }

        public float volume
        {
            get { return _volume; }
            set
            {
                _volume = value;
                if (_state == State.Playing && _audioSource != null)
                    _audioSource.volume = value;
            }
        }

        /// <summary>
        /// Plays the clip at volume after delay seconds, fading in over fadeTime seconds.
        /// </summary>
        public void Play(AudioClip clip, float volume, bool loop, float delay, float fadeTime, bool autoDestroy, bool isBgm)
        {
            if (_audioSource == null)
                _audioSource = gameObject.AddComponent<AudioSource>();

            _audioSource.clip = clip;
            _audioSource.loop = loop;
            _isBgm = isBgm;
            _autoDestroy = autoDestroy;
            _volume = volume;
            _delay = delay;
            _fadeTime = fadeTime;
            _timer = 0f;
            ApplyMute();

            if (delay > 0f)
            {
                _audioSource.volume = 0f;
                _state = State.Waiting;
            }
            else
            {
                StartPlayback();
            }
        }

        /// <summary>
        /// Fades out over fadeTime seconds, then stops and removes this object.
        /// </summary>
        public void FadeOut(float fadeTime)
        {
            if (_state == State.Stopped)
                return;

            if (fadeTime <= 0f || _state == State.Waiting)
            {
                Stop();
                return;
            }

            _fadeOutFrom = _audioSource.volume;
            _fadeTime = fadeTime;
            _timer = 0f;
            _state = State.FadingOut;
        }

        public void Stop()
        {
            _state = State.Stopped;
            if (_audioSource != null)
                _audioSource.Stop();
            Destroy(gameObject);
        }

        public void ApplyMute()
        {
            if (_audioSource != null)
                _audioSource.mute = _isBgm ? AudioManager.isBgmMute : AudioManager.isSoundMute;
        }

        private void StartPlayback()
        {
            _timer = 0f;
            _audioSource.volume = _fadeTime > 0f ? 0f : _volume;
            _audioSource.Play();
            _state = _fadeTime > 0f ? State.FadingIn : State.Playing;
        }

        // Sound runs in real time, so fades use the unscaled delta.
        private void Update()
        {
            if (_audioSource == null)
                return;

            switch (_state)
            {
                case State.Waiting:
                    _timer += Time.unscaledDeltaTime;
                    if (_timer >= _delay)
                        StartPlayback();
                    break;
                case State.FadingIn:
                    _timer += Time.unscaledDeltaTime;
                    _audioSource.volume = Mathf.Lerp(0f, _volume, _timer / _fadeTime);
                    if (_timer >= _fadeTime)
                        _state = State.Playing;
                    break;
                case State.FadingOut:
                    _timer += Time.unscaledDeltaTime;
                    _audioSource.volume = Mathf.Lerp(_fadeOutFrom, 0f, _timer / _fadeTime);
                    if (_timer >= _fadeTime)
                        Stop();
                    break;
            }

            ApplyMute();

            if (_autoDestroy && (_state == State.Playing || _state == State.FadingIn) && !_audioSource.isPlaying)
            {
                _state = State.Stopped;
                Destroy(gameObject);
            }
        }
    }
}
