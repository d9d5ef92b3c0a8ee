using UnityEngine;

/// <summary>
/// Unity Ads game ids per store platform.
/// </summary>
public static class UnityAdsConfig
{
    private const string iosGameId = "1000001";
    private const string androidGameId = "1000002";

    public static string GetGameId()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer ? iosGameId : androidGameId;
    }

    public static bool IsTestMode()
    {
        return Debug.isDebugBuild;
    }
}
