using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using SolneNo.UI_Page;
using Dorretra.Config;

using SimpleJSON;

namespace Dorretra.Network
{
    /// <summary>
    /// The request layer: a queue that posts one request at a time as a form and hands each reply
    /// ({"error_code", "data", ...}) first to UpdateGameData and then to the request's listener.
    /// Replies arrive in request order. A transport error shows the error popup and sends the
    /// request again when the popup is closed.
    /// </summary>
    public class Request<T> : Singleton<T> where T : Request<T>
    {
        /// <summary>
        /// Urls the pages reach as RestaurantRequest.AppUrl.
        /// </summary>
        public static class AppUrl
        {
            public const string kFriendCompleteMission = RestaurantURL.FRIEND_COMPLETE_MISSION_API;
            public const string kFriendRejectMission = RestaurantURL.FRIEND_REJECT_MISSION_API;
            public const string kInventoryUnlock = RestaurantURL.USER_UNLOCK_API;
        }

        protected List<RequestQueueItem> _queueRequestList = new List<RequestQueueItem>();
        /// <summary>The request being sent, or the last one sent.</summary>
        protected RequestQueueItem currRequestItem;
        protected PopupPage _popupPageError;

        private bool _isProcessingQueue = false;
        private bool _isWaitingErrorPopup = false;
        private bool _resendRequest = false;
        private bool _closeLoadingPopupWhenIdle = false;
        private Dictionary<string, Texture2D> _imageCache = new Dictionary<string, Texture2D>();

        #region BASE
        /// <summary>
        /// The fields posted with every request; the game's own request class names them.
        /// </summary>
        protected virtual Dictionary<string, string> GetBaseParam
        {
            get { return new Dictionary<string, string>(); }
        }

        /// <summary>
        /// The request token: MD5 (lower-case hex) of the stored user id followed by the device id.
        /// </summary>
        protected virtual string GetPassword()
        {
            string userId = PlayerPrefs.GetString(DorretraSDKConfig.USER_ID_PREF, "-1");
            return Dorretra.Util.Util.MD5(userId + SystemInfo.deviceUniqueIdentifier);
        }

        protected string GetAPIPlatformFromUnityPlatform()
        {
            if (Application.platform == RuntimePlatform.Android)
                return "android";
            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return "ios";
            return "other";
        }

        /// <summary>
        /// Where the push-notification token is posted; there is none unless a subclass names it.
        /// </summary>
        public virtual string updatePushTokenAPI
        {
            get { return string.Empty; }
        }
        #endregion

        #region CALL API
        /// <summary>
        /// Queues a request to url with the parameters plus the base fields.
        /// </summary>
        public virtual RequestQueueItem CallAPI(string url, Dictionary<string, string> parameters, IRequestCallBack callbackListener, bool showLoadingPopup = true, bool showErrorPopup = true, bool autoCloseLoadingPopup = true)
        {
            if (parameters == null)
                parameters = new Dictionary<string, string>();
            foreach (KeyValuePair<string, string> pair in GetBaseParam)
            {
                if (!parameters.ContainsKey(pair.Key))
                    parameters.Add(pair.Key, pair.Value);
            }
            return CallAPI(new RequestQueueItem(url, parameters, callbackListener, showLoadingPopup, showErrorPopup, autoCloseLoadingPopup));
        }

        /// <summary>
        /// The older call form. The first flag has no default so that three-argument calls pick the
        /// overload above.
        /// </summary>
        public RequestQueueItem CallAPI(string url, Dictionary<string, string> parameters, IRequestCallBack callbackListener, bool displayRequestingMessage, bool displayApiErrorPopup = true, bool displayNetworkErrorPopup = true, bool showSoonOverLay = true)
        {
            return CallAPI(url, parameters, callbackListener, displayRequestingMessage && showSoonOverLay, displayApiErrorPopup || displayNetworkErrorPopup, true);
        }

        /// <summary>
        /// Appends the item to the queue, shows the loading popup when asked and starts the queue.
        /// </summary>
        public RequestQueueItem CallAPI(RequestQueueItem requestItem)
        {
            if (requestItem == null)
                return null;

            _queueRequestList.Add(requestItem);
            // While an error popup is open the loading popup waits for the request's turn.
            if (requestItem.showLoadingPopup && _popupPageError == null)
                ShowLoadingPopup();
            StartQueue();
            return requestItem;
        }

        private void StartQueue()
        {
            if (!_isProcessingQueue)
            {
                _isProcessingQueue = true;
                StartCoroutine(ProcessRequestQueue());
            }
        }

        private IEnumerator ProcessRequestQueue()
        {
            while (_queueRequestList.Count > 0)
            {
                // An open error popup holds the queue until it is closed.
                while (_popupPageError != null)
                    yield return null;
                if (_queueRequestList.Count == 0)
                    break;

                RequestQueueItem item = _queueRequestList[0];
                currRequestItem = item;
                if (item.showLoadingPopup)
                    ShowLoadingPopup();

                // Sent on the next frame, once the caller's own code has run.
                yield return null;

                WWW www = new WWW(item.url, CreateForm(item.parameters));
                while (!www.isDone)
                    yield return null;

                JSONClass reply = null;
                if (string.IsNullOrEmpty(www.error))
                {
                    reply = ParseReply(www.text);
                    if (reply == null)
                        item.connectionError = "invalid reply";
                }
                else
                {
                    item.connectionError = www.error;
                }
                www.Dispose();

                if (reply == null)
                {
                    Debug.LogWarning("Request " + item.url + " failed: " + item.connectionError);
                    Guard(() => CheckErrorAndShowErrorPopup(item));
                    CloseLoadingPopupForError(item);

                    // Closing the error popup (OnCloseErrorPopupAniFinish) sends the request again;
                    // without a popup the request is dropped.
                    _isWaitingErrorPopup = true;
                    _resendRequest = false;
                    while (_popupPageError != null)
                        yield return null;
                    _isWaitingErrorPopup = false;

                    if (_resendRequest)
                    {
                        _resendRequest = false;
                        continue;
                    }
                    FinishRequest(item);
                    continue;
                }

                item.apiErrorCode = reply[DorretraSDKConfig.KEY_ERROR_CODE].AsInt;
                item.apiErrorDescription = reply["error_description"];

                // Game data first, so the listener sees it applied.
                JSONNode data = reply[DorretraSDKConfig.KEY_DATA];
                Guard(() => UpdateGameData(item.url, data is JSONClass ? data : new JSONClass()));
                if (item.callbackListener != null)
                    Guard(() => item.callbackListener.ProcessRequestCallback(item, reply));
                Guard(() => CheckErrorAndShowErrorPopup(item));
                CloseLoadingPopupForError(item);

                FinishRequest(item);
            }
            _isProcessingQueue = false;
        }

        /// <summary>
        /// Marks the item done and takes it off the queue. The loading popup is closed once the
        /// queue is empty, if this or an earlier request asked for it to close automatically.
        /// </summary>
        private void FinishRequest(RequestQueueItem item)
        {
            item.isDone = true;
            _queueRequestList.Remove(item);
            if (item.autoCloseLoadingPopup)
                _closeLoadingPopupWhenIdle = true;
            if (_closeLoadingPopupWhenIdle && _queueRequestList.Count == 0)
            {
                _closeLoadingPopupWhenIdle = false;
                PageManager.CloseLoadingPopup();
            }
        }

        /// <summary>
        /// An error popup must not sit under the loading popup: the loading popup closes while an
        /// error popup is shown, or on any error when the item asks for auto-close. The next
        /// request that wants it opens it again.
        /// </summary>
        private void CloseLoadingPopupForError(RequestQueueItem item)
        {
            bool failed = !string.IsNullOrEmpty(item.connectionError) || item.apiErrorCode > 0;
            if (_popupPageError != null || (failed && item.autoCloseLoadingPopup))
                PageManager.CloseLoadingPopup();
        }

        private static WWWForm CreateForm(Dictionary<string, string> parameters)
        {
            WWWForm form = new WWWForm();
            foreach (KeyValuePair<string, string> pair in parameters)
            {
                form.AddField(pair.Key, pair.Value ?? string.Empty);
            }
            return form;
        }

        /// <summary>
        /// The reply as a JSON object, or null when it is not one.
        /// </summary>
        private static JSONClass ParseReply(string text)
        {
            try
            {
                return JSON.Parse(text) as JSONClass;
            }
            catch (Exception e)
            {
                Debug.LogWarning("Request: reply is not JSON: " + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Runs a step of reply handling; an exception is logged so that the queue goes on.
        /// </summary>
        private static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        private void ShowLoadingPopup()
        {
            DorretraConfig config = Singleton<DorretraConfigManager>.Instance.config;
            if (config != null && !string.IsNullOrEmpty(config.popupLoading))
                PageManager.ShowLoadingPopup(config.popupLoading);
        }
        #endregion

        #region ERROR HANDLING
        /// <summary>
        /// Opens the API error popup for a transport error or a positive error code when the item
        /// asks for error popups. Closing it after a transport error sends the request again.
        /// </summary>
        protected virtual void CheckErrorAndShowErrorPopup(RequestQueueItem requestItem)
        {
            if (!requestItem.showErrorPopup)
                return;

            bool connectionFailed = !string.IsNullOrEmpty(requestItem.connectionError);
            if (!connectionFailed && requestItem.apiErrorCode <= 0)
                return;

            DestroyErrorPopup();
            _popupPageError = PageManager.OpenPopup(Singleton<DorretraConfigManager>.Instance.config.popupAPIError);
            ConfirmMessagePopupPage popup = _popupPageError as ConfirmMessagePopupPage;
            if (popup != null)
            {
                popup.title = "Error";
                popup.message = connectionFailed ? requestItem.connectionError : ("(" + requestItem.apiErrorCode + ") " + requestItem.apiErrorDescription);
            }
            if (_popupPageError != null)
            {
                if (connectionFailed)
                    _popupPageError.popupFadeOutResultButton = OnCloseErrorPopupAniFinish;
                else
                    _popupPageError.popupFadeOutResultButton = (PopupPage p, Button b) => { DestroyErrorPopup(); };
            }
        }

        protected void DestroyErrorPopup()
        {
            if (_popupPageError != null)
                Destroy(_popupPageError.gameObject);
            _popupPageError = null;
        }

        /// <summary>
        /// Closes the error popup and sends the current request again.
        /// </summary>
        public void OnCloseErrorPopupAniFinish(PopupPage popup, Button button)
        {
            DestroyErrorPopup();

            RequestQueueItem item = currRequestItem;
            if (item == null)
                return;
            item.connectionError = null;
            item.apiErrorCode = 0;
            item.apiErrorDescription = null;
            item.isDone = false;

            if (_isWaitingErrorPopup)
            {
                _resendRequest = true;
                return;
            }
            if (!_queueRequestList.Contains(item))
                _queueRequestList.Insert(0, item);
            if (item.showLoadingPopup)
                ShowLoadingPopup();
            StartQueue();
        }

        /// <summary>
        /// Closing the popup for a rejected token; the base only closes it.
        /// </summary>
        public virtual void OnClosePwdErrorPopupAniFinish(PopupPage popup, Button button)
        {
            DestroyErrorPopup();
        }
        #endregion

        #region DATA
        /// <summary>
        /// Applies a reply's game data (the reply's "data" object; empty when data is not an
        /// object). Called before the listener, also when the error code is not 0.
        /// </summary>
        public virtual void UpdateGameData(string url, JSONNode jsonNode)
        {
        }

        /// <summary>
        /// Downloads the image at url (kept in memory by url) into target.texture, then calls
        /// callback with the texture (null when the download failed).
        /// </summary>
        public IEnumerator LoadImageFromUrlAutoUpdate(RawImage target, string url, Action<Texture2D> callback = null)
        {
            Texture2D texture;
            if (!_imageCache.TryGetValue(url, out texture) || texture == null)
            {
                WWW www = new WWW(url);
                while (!www.isDone)
                    yield return null;

                if (string.IsNullOrEmpty(www.error))
                {
                    texture = www.texture;
                    _imageCache[url] = texture;
                }
                else
                {
                    Debug.LogWarning("LoadImageFromUrlAutoUpdate " + url + ": " + www.error);
                    texture = null;
                }
                www.Dispose();
            }

            if (texture != null && target != null)
                target.texture = texture;
            if (callback != null)
                callback(texture);
        }
        #endregion
    }
}
