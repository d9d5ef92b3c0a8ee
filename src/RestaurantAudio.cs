/*
 * Plays game audio through AudioManager by clip name, taking clips from an assigned AssetBundle
 * when possible and otherwise loading them by Resources path. Instance lazily puts itself as a
 * component on the AudioManager's object and runs Init once. Init subscribes to page-manager
 * events so that opening or closing pages and popups, and clicking their buttons, play fixed
 * sounds. Each name-based call tries the bundle first and falls back to the AudioConfig folder
 * path if the bundle is missing or lacks the clip. The mute properties only forward to
 * AudioManager's static flags.
 */
using SolneNo.Audio;
using SolneNo.UI_Page;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RestaurantAudio : MonoBehaviour
{
    private static RestaurantAudio _instance;
    /// <summary>
    /// Reuses a component already on the AudioManager object before adding one. Init runs only if
    /// it has not, so event handlers are not subscribed twice.
    /// </summary>
    public static RestaurantAudio Instance
    {
        get
        {
            if (_instance == null)
            {
                AudioManager audioManager = Singleton<AudioManager>.Instance;
                _instance = audioManager.GetComponent<RestaurantAudio>();
                if (_instance == null)
                {
                    _instance = audioManager.gameObject.AddComponent<RestaurantAudio>();
                }

                if (!_instance.isInited)
                {
                    _instance.Init(audioManager);
                }
            }
            return _instance;
        }
    }

    public AudioManager audioManager;

    private bool _isInited;
    public bool isInited
    {
        get { return _isInited; }
    }

    public bool isSoundMuted
    {
        get { return AudioManager.isSoundMute; }
        set { AudioManager.isSoundMute = value; }
    }

    public bool isBgmMuted
    {
        get { return AudioManager.isBgmMute; }
        set { AudioManager.isBgmMute = value; }
    }

    private AssetBundle _assetBundle;
    /// <summary>
    /// The setter also reloads the default click sound, so assigning a bundle switches that sound
    /// to the bundle copy. Assigning null sends it back to the Resources path.
    /// </summary>
    public AssetBundle assetBundle
    {
        get { return _assetBundle; }
        set
        {
            _assetBundle = value;
            LoadDefualtClickSound();
        }
    }

    /// <summary>
    /// is set Assetbundle reference
    /// </summary>
    public bool IsSetupAssetBundle
    {
        get { return _assetBundle != null; }
    }

    /// <summary>
    /// Clips already loaded from the bundle, keyed by clip name; filled and pruned only in
    /// LoadClipFromBundle.
    /// </summary>
    private Dictionary<string, AudioClip> _dictBundleAudioClip = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Cached click sound, refreshed when the bundle changes and reloaded on demand if it is null.
    /// </summary>
    public AudioClip defualtButtonClickSound;

    /// <summary>
    /// Subscribes six PageManagerBroadcastEvent handlers; OnDestroy removes the same six when
    /// _isInited is set.
    /// </summary>
    public void Init(AudioManager audioManager)
    {
        this.audioManager = audioManager;

        PageManagerBroadcastEvent.eventOnPageButtonClick += OnPageButtonClick;
        PageManagerBroadcastEvent.eventOnPopupButtonClick += OnPopupButtonClick;

        PageManagerBroadcastEvent.eventOnOpenPage += OnOpenPage;
        PageManagerBroadcastEvent.eventOnClosePage += OnClosePage;

        PageManagerBroadcastEvent.eventOnOpenPopupPage += OnOpenPopupPage;
        PageManagerBroadcastEvent.eventOnClosePopupPage += OnClosePopupPage;

        _isInited = true;
    }

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnDestroy()
    {
        if (_isInited)
        {
            PageManagerBroadcastEvent.eventOnPageButtonClick -= OnPageButtonClick;
            PageManagerBroadcastEvent.eventOnPopupButtonClick -= OnPopupButtonClick;

            PageManagerBroadcastEvent.eventOnOpenPage -= OnOpenPage;
            PageManagerBroadcastEvent.eventOnClosePage -= OnClosePage;

            PageManagerBroadcastEvent.eventOnOpenPopupPage -= OnOpenPopupPage;
            PageManagerBroadcastEvent.eventOnClosePopupPage -= OnClosePopupPage;
        }
    }

    /// <summary>
    /// 從AssetBundle中取得AudioClip
    /// </summary>
    public AudioClip LoadClipFromBundle(string clipName)
    {
        if (string.IsNullOrEmpty(clipName))
        {
            return null;
        }

        AudioClip audioClip = null;
        if (IsSetupAssetBundle)
        {
            if (_dictBundleAudioClip.ContainsKey(clipName))
            {
                audioClip = _dictBundleAudioClip[clipName];
                if (audioClip == null)
                {
                    _dictBundleAudioClip.Remove(clipName);
                }
            }

            if (audioClip == null)
            {
                audioClip = _assetBundle.LoadAsset<AudioClip>(clipName);
                if (audioClip != null)
                {
                    _dictBundleAudioClip.Add(clipName, audioClip);
                }
            }
        }

        return audioClip;
    }

    /// <summary>
    /// Uses the bundle clip when a bundle is set, otherwise loads "AudioClips/SFX/sound_2" through
    /// AudioManager. If the bundle lacks the clip, the field ends up null.
    /// </summary>
    private void LoadDefualtClickSound()
    {
        if (IsSetupAssetBundle)
        {
            defualtButtonClickSound = LoadClipFromBundle(AudioConfig.ButtonClickSound);
        }
        else
        {
            defualtButtonClickSound = Singleton<AudioManager>.Instance.LoadAudioClip(AudioConfig.SfxFolderPath + AudioConfig.ButtonClickSound, false);
        }
    }

    /// <summary>
    /// Falls back to the BGM folder path, so "landing_bgm" is checked as
    /// "AudioClips/BGM/landing_bgm" when the bundle does not supply the clip.
    /// </summary>
    public bool IsBgmPlaying(string clipName)
    {
        if (IsSetupAssetBundle)
        {
            AudioClip clip = LoadClipFromBundle(clipName);
            if(clip != null)
            {
                return audioManager.IsBgmPlaying(clip);
            }
        }
        return audioManager.IsBgmPlaying(AudioConfig.BgmFolderPath + clipName);
    }

    public AudioController PlayBgm(string clipName, float volume = 1.0f)
    {
        return PlayBgm(clipName, volume, 0, 0);
    }

    /// <summary>
    /// Zero delay and fade from the short overload mean the music starts at once; the fallback path
    /// is built under the BGM folder.
    /// </summary>
    public AudioController PlayBgm(string clipName, float volume, float delay, float fadeTime)
    {
        if (IsSetupAssetBundle)
        {
            AudioClip clip = LoadClipFromBundle(clipName);
            if (clip != null)
            {
                return audioManager.PlayBgm(clip, volume, delay, fadeTime);
            }
        }
        return audioManager.PlayBgm(AudioConfig.BgmFolderPath + clipName, volume, delay, fadeTime);
    }


    public bool IsBgmPlaying(AudioClip clip)
    {
        return audioManager.IsBgmPlaying(clip);
    }

    public AudioController PlayBgm(AudioClip clip, float volume = 1.0f)
    {
        return audioManager.PlayBgm(clip, volume, 0, 0);
    }

    public AudioController PlayBgm(AudioClip clip, float volume, float delay, float fadeTime)
    {
        return audioManager.PlayBgm(clip, volume, delay, fadeTime);
    }

    /// <summary>
    /// When no bundle clip is found, the SFX folder path is used, e.g. "sound_4" becomes
    /// "AudioClips/SFX/sound_4".
    /// </summary>
    public AudioController PlaySound(string clipName, float volume = 1.0f, bool loop = false, bool autoDestroy = true, Transform parentTransform = null)
    {
        if (IsSetupAssetBundle)
        {
            AudioClip clip = LoadClipFromBundle(clipName);
            if (clip != null)
            {
                return audioManager.PlaySound(clip, volume, loop, autoDestroy, parentTransform);
            }
        }
        return audioManager.PlaySound(AudioConfig.SfxFolderPath + clipName, volume, loop, autoDestroy, parentTransform);
    }

    public AudioController PlaySound(string clipName, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true, Transform parentTransform = null)
    {
        if (IsSetupAssetBundle)
        {
            AudioClip clip = LoadClipFromBundle(clipName);
            if (clip != null)
            {
                return audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, parentTransform);
            }
        }
        return audioManager.PlaySound(AudioConfig.SfxFolderPath + clipName, volume, loop, fadeDelay, fadeTime, autoDestroy, parentTransform);
    }

    public AudioController PlaySound(string clipName, Vector3 position, float volume = 1.0f, bool loop = false, bool autoDestroy = true)
    {
        return PlaySound(clipName, position, volume, loop, 0, 0, autoDestroy);
    }

    /// <summary>
    /// Plays with no parent and then moves the returned controller's transform to the given world
    /// position. A null controller skips the move and is returned as is.
    /// </summary>
    public AudioController PlaySound(string clipName, Vector3 position, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true)
    {
        AudioController audioController = null;
        if (IsSetupAssetBundle)
        {
            AudioClip clip = LoadClipFromBundle(clipName);
            if (clip != null)
            {
                audioController = audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, null);
            }
            else
            {
                audioController = audioManager.PlaySound(AudioConfig.SfxFolderPath + clipName, volume, loop, fadeDelay, fadeTime, autoDestroy, null);
            }
        }
        else
        {
            audioController = audioManager.PlaySound(AudioConfig.SfxFolderPath + clipName, volume, loop, fadeDelay, fadeTime, autoDestroy, null);
        }

        if (audioController != null)
        {
            audioController.transform.position = position;
        }

        return audioController;
    }

    public AudioController PlaySound(AudioClip clip, float volume = 1.0f, bool loop = false, bool autoDestroy = true, Transform parentTransform = null)
    {
        return audioManager.PlaySound(clip, volume, loop, autoDestroy, parentTransform);
    }

    public AudioController PlaySound(AudioClip clip, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true, Transform parentTransform = null)
    {
        return audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, parentTransform);
    }

    public AudioController PlaySound(AudioClip clip, Vector3 position, float volume = 1.0f, bool loop = false, bool autoDestroy = true)
    {
        return PlaySound(clip, position, volume, loop, 0, 0, autoDestroy);
    }

    public AudioController PlaySound(AudioClip clip, Vector3 position, float volume, bool loop, float fadeDelay, float fadeTime, bool autoDestroy = true)
    {
        AudioController audioController = audioManager.PlaySound(clip, volume, loop, fadeDelay, fadeTime, autoDestroy, null);
        if (audioController != null)
        {
            audioController.transform.position = position;
        }
        return audioController;
    }

    /// <summary>
    /// Fire-and-forget two-dimensional effect; unlike PlaySound it gives the caller no controller.
    /// </summary>
    public void PlaySfx2D(string clipName, float volume = 1.0f)
    {
        if (IsSetupAssetBundle)
        {
            AudioClip clip = LoadClipFromBundle(clipName);
            if (clip != null)
            {
                audioManager.PlaySfx2D(clip, volume);
                return;
            }
        }
        audioManager.PlaySfx2D(AudioConfig.SfxFolderPath + clipName, volume);
    }

    public void PlaySfx2D(AudioClip clip, float volume = 1.0f)
    {
        audioManager.PlaySfx2D(clip, volume);
    }

    /// <summary>
    /// Retries loading the cached click sound first. If that still yields null, it plays by name,
    /// which tries the bundle and then the SFX path again.
    /// </summary>
    public void PlayDefualtButtonClickSound()
    {
        if (defualtButtonClickSound == null)
        {
            LoadDefualtClickSound();
        }

        if (defualtButtonClickSound != null)
        {
            PlaySfx2D(defualtButtonClickSound);
        }
        else
        {
            PlaySfx2D(AudioConfig.ButtonClickSound);
        }
    }

    #region Click Sound

    private void OnOpenPage(Page page)
    {
        PlaySfx2D(AudioConfig.OpenUISound);
    }

    private void OnClosePage(Page page)
    {
        PlaySfx2D(AudioConfig.CloseUISound);
    }

    private void OnOpenPopupPage(PopupPage popup)
    {
        PlaySfx2D(AudioConfig.OpenUISound);
    }

    private void OnClosePopupPage(PopupPage popup)
    {
        PlaySfx2D(AudioConfig.CloseUISound);
    }

    /// <summary>
    /// Instantiated buttons carry a "(Clone)" suffix, which is removed before matching. The
    /// case-sensitive substring checks run in order: "Confirm", "Yes" or "Hire" play the yes sound
    /// before any "Back", "Cancel" or "Refuse" check. For example, "BackButton(Clone)" becomes
    /// "BackButton" and plays the no sound, while "backButton" gets the default click.
    /// </summary>
    private void OnPageButtonClick(Page page, Button button)
    {
        string buttonName = button.name.Replace("(Clone)", string.Empty);

        if (buttonName.Contains("Confirm") || buttonName.Contains("Yes") || buttonName.Contains("Hire"))
        {
            PlaySfx2D(AudioConfig.ButtonYesSound);
        }
        else if (buttonName.Contains("Back") || buttonName.Contains("Cancel") || buttonName.Contains("Refuse"))
        {
            PlaySfx2D(AudioConfig.ButtonNoSound);
        }
        else
        {
            PlayDefualtButtonClickSound();
        }
    }

    /// <summary>
    /// Uses the same name rules as page buttons, so buttons with the same name sound the same on
    /// pages and popups.
    /// </summary>
    private void OnPopupButtonClick(PopupPage popup, Button button)
    {
        string buttonName = button.name.Replace("(Clone)", string.Empty);

        if (buttonName.Contains("Confirm") || buttonName.Contains("Yes") || buttonName.Contains("Hire"))
        {
            PlaySfx2D(AudioConfig.ButtonYesSound);
        }
        else if (buttonName.Contains("Back") || buttonName.Contains("Cancel") || buttonName.Contains("Refuse"))
        {
            PlaySfx2D(AudioConfig.ButtonNoSound);
        }
        else
        {
            PlayDefualtButtonClickSound();
        }
    }

    #endregion Click Sound
}
