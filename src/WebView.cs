using UnityEngine;

/// <summary>
/// In-game web view. Off-device there is no native view to draw into, so it keeps the address and
/// its visibility and reports the page loaded.
/// </summary>
public class WebView : MonoBehaviour
{
    public System.Action<WebView> onLoadCompleteCallback;
    public System.Action<string> callback;

    public string url { get; private set; }

    public bool visibility { get; set; }

    public void LoadURL(string url)
    {
        this.url = url;
        if (onLoadCompleteCallback != null)
        {
            onLoadCompleteCallback(this);
        }
    }
}
