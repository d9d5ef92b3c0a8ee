using UnityEngine;

/// <summary>
/// Calls into the game's Android Java plug-in; only reached on Android.
/// </summary>
public static class AndroidPlugin
{
    private const string pluginClassName = "com.restaurant.plugin.AndroidPlugin";

    public static void CopyMessgeToClipBord(string message)
    {
        using (AndroidJavaClass plugin = new AndroidJavaClass(pluginClassName))
        {
            plugin.CallStatic("CopyMessgeToClipBord", message);
        }
    }
}
