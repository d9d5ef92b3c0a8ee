using System.Collections.Generic;

namespace Dorretra.Network
{
    /// <summary>
    /// One queued request: what to post, who gets the reply, which popups to show, and the result.
    /// </summary>
    public class RequestQueueItem
    {
        public string url;
        public Dictionary<string, string> parameters;
        public IRequestCallBack callbackListener;
        public bool showLoadingPopup;
        public bool showErrorPopup;
        public bool autoCloseLoadingPopup;

        /// <summary>The reply's error_code; 0 is success, negative codes are soft failures.</summary>
        public int apiErrorCode;
        public string apiErrorDescription;
        /// <summary>The transport error; null or empty when the server answered.</summary>
        public string connectionError;
        /// <summary>Set once the reply has been processed.</summary>
        public bool isDone;

        public RequestQueueItem(string url, Dictionary<string, string> parameters, IRequestCallBack callbackListener, bool showLoadingPopup, bool showErrorPopup, bool autoCloseLoadingPopup)
        {
            this.url = url;
            this.parameters = parameters ?? new Dictionary<string, string>();
            this.callbackListener = callbackListener;
            this.showLoadingPopup = showLoadingPopup;
            this.showErrorPopup = showErrorPopup;
            this.autoCloseLoadingPopup = autoCloseLoadingPopup;
        }
    }
}
