/*
 * Shows a web page in a popup. The url setter only stores the address. Update loads it once the
 * popup reaches the open state and then clears it, so each assigned address is loaded a single
 * time. The web view becomes visible only after its load-complete callback. The close button hides
 * it again.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupWebview : PopupPage
{
    private string _url;
    public WebView webView;

    public string url
    {
        set
        {
            _url = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (webView == null)
        {
            // Used only when the inspector left webView empty. The callbacks below are wired in
            // either case.
            webView = this.transform.Find("ImageBg/WebView").GetComponent<WebView>();
        }
        webView.onLoadCompleteCallback = OnOpenWebViewLoadComplete;
        webView.callback = WebViewCallback;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // Waiting for kOpen keeps the load from starting while the popup is still opening.
        if(_url != null && _popupPageState == PopupState.kOpen)
        {
            Debug.Log("load url");
            webView.LoadURL(_url);
            _url = null;
        }
    }

    /// <summary>
    /// Virtual so a subclass can change what happens after a page loads. This version only makes
    /// the view visible.
    /// </summary>
    protected virtual void OnOpenWebViewLoadComplete(WebView _webView)
    {
        _webView.visibility = true;
    }

    protected void CloseWebView()
    {
        webView.visibility = false;
    }

    private void WebViewCallback(string msg)
    {
    }

    /// <summary>
    /// Hides the web view as the close button is handled, so the page does not stay shown after the
    /// popup closes.
    /// </summary>
    public override void OutputButtonClick(Button button)
    {
        base.OutputButtonClick(button);

        if (button.name == "ButtonClose")
        {
            CloseWebView();
        }
    }
}
