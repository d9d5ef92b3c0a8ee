/*
 * Names of the audio bundle, the Resources folders for audio and the clip names used for
 * background music and sound effects. RestaurantAudio looks a clip name up in the bundle first
 * and, if that fails, prefixes the BGM or SFX folder path here to load it by path.
 */
using UnityEngine;

public class AudioConfig
{
    public const string assetBundleName = "audio";

    /// <summary>
    /// The folder paths end in "/" because callers join them directly to a clip name, as in
    /// "AudioClips/SFX/" + "sound_2".
    /// </summary>
    public const string AudioClipFolderPath = "AudioClips/";
    public const string BgmFolderPath = "AudioClips/BGM/";
    public const string SfxFolderPath = "AudioClips/SFX/";

    public const string LandingBgm = "landing_bgm";     //登入頁
    public const string IngameBgm = "in_game_bgm2";     //遊戲中

    //SFX
    public const string ButtonClickSound = "sound_2";
    public const string ButtonYesSound = "sound_13";
    public const string ButtonNoSound = "sound_14";

    public const string OpenUISound = "sound_4";
    public const string CloseUISound = "sound_5";

    public const string TearPaperSound = "sound_15";

    public const string CompleteDailyMissionSound = "sound_22";
    public const string CompleteAllDailyMissionSound = "sound_23";
    public const string FlipPaperSound = "sound_24";

    public const string LuckDrawSound = "sound_16";

    public const string CompleteMissionSound = "sound_25";
    public const string LevelupSound = "sound_12";

    public const string DropItemSound = "sound_7";

    public const string GetCoinSound = "sound_8";
    public const string GetExpSound = "sound_9";
    public const string GetRealCoinSound = "sound_10";
    public const string GetCouponSound = "sound_11";
    public const string GetItemSound = "sound_6";

    public const string DropWallDecoSound = "sound_17";
    public const string DropDecoSound = "sound_18";
    public const string DropFloorSound = "sound_19";
    public const string StoreSound = "sound_20";
    public const string SellSound = "sound_21";

    public const string FacilityDoneSound = "sound_26";

    public const string TramSound = "sound_27";
    public const string TaxiSound = "sound_28";
}
