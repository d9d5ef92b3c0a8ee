using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.UI_Page
{
    /// <summary>
    /// Opens and closes popups over the current main page and keeps the list of open popups.
    /// Pages and popups are prefabs under Resources: pageResourcesPath + "XPage" and
    /// popupResourcesPath + "PopupX".
    /// </summary>
    public class PageManager : Singleton<PageManager>
    {
        public const string pageResourcesPath = "Prefabs/Pages/";
        public const string popupResourcesPath = "Prefabs/Popups/";

        /// <summary>The open popups, in the order they were opened.</summary>
        public static List<PopupPage> popupList = new List<PopupPage>();
        /// <summary>The loading popup shown by the request layer; null when none is shown.</summary>
        public static LoadingPopupPage loadingPopup;

        private Canvas _rootCanvas;
        private MainPage _currMainPage;

        #region main page and canvas
        /// <summary>
        /// The scene's main page; a MainPage registers itself in its Awake. When it changes, the
        /// popups tagged Normal are closed; DoesNotGetDestroy and Overlay popups are kept.
        /// </summary>
        public MainPage currMainPage
        {
            get { return _currMainPage; }
            set
            {
                if (_currMainPage == value)
                    return;
                _currMainPage = value;

                foreach (PopupPage popup in popupList.ToArray())
                {
                    if (popup != null && popup.popupTag == PopupPage.PopupTag.Normal)
                    {
                        popupList.Remove(popup);
                        Destroy(popup.gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the canvas that popups are parented to.
        /// </summary>
        public void SetRootCanvas(Canvas canvas)
        {
            _rootCanvas = canvas;
        }

        /// <summary>
        /// The root canvas when set, else the current main page's canvas (or the page itself), else
        /// the scene object named "Canvas".
        /// </summary>
        private Transform GetPopupParent()
        {
            if (_rootCanvas != null)
                return _rootCanvas.transform;

            if (_currMainPage != null)
            {
                Canvas canvas = _currMainPage.GetComponentInParent<Canvas>();
                return canvas != null ? canvas.transform : _currMainPage.transform;
            }

            GameObject canvasObject = GameObject.Find("Canvas");
            return canvasObject != null ? canvasObject.transform : null;
        }
        #endregion

        #region popups
        public static PopupPage OpenPopup(string path, float fadeDuration = 0.3f, PopupPage.PopupTag tag = PopupPage.PopupTag.Normal)
        {
            GameObject prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("OpenPopup: no popup prefab at " + path);
                return null;
            }
            return OpenPopup(prefab.GetComponent<PopupPage>(), fadeDuration, tag);
        }

        /// <summary>
        /// Instantiates the popup prefab on top of the open popups (Overlay popups stay above the
        /// others), fades it in and returns the new popup.
        /// </summary>
        public static PopupPage OpenPopup(PopupPage prefab, float fadeDuration = 0.3f, PopupPage.PopupTag tag = PopupPage.PopupTag.Normal)
        {
            if (prefab == null)
            {
                Debug.LogError("OpenPopup: the prefab has no PopupPage");
                return null;
            }

            popupList.RemoveAll((PopupPage p) => { return p == null; });

            GameObject clone = Instantiate<GameObject>(prefab.gameObject);
            PopupPage popup = clone.GetComponent<PopupPage>();
            popup.popupTag = tag;

            Transform parent = Instance.GetPopupParent();
            if (parent != null)
                clone.transform.SetParent(parent, false);
            clone.transform.SetAsLastSibling();

            if (tag != PopupPage.PopupTag.Overlay)
            {
                foreach (PopupPage other in popupList)
                {
                    if (other.popupTag == PopupPage.PopupTag.Overlay && other.transform.parent == clone.transform.parent)
                        other.transform.SetAsLastSibling();
                }
            }

            popupList.Add(popup);
            popup.FadeIn(fadeDuration);
            PageManagerBroadcastEvent.OpenPopupPage(popup);
            return popup;
        }

        public static void ClosePopup(PopupPage popup, float fadeDuration)
        {
            if (popup != null)
                popup.FadeOut(fadeDuration);
        }

        /// <summary>
        /// Shows the loading popup (an Overlay) unless one is already shown, and returns it.
        /// </summary>
        public static LoadingPopupPage ShowLoadingPopup(string path)
        {
            if (loadingPopup == null)
            {
                PopupPage popup = OpenPopup(path, 0.3f, PopupPage.PopupTag.Overlay);
                loadingPopup = popup as LoadingPopupPage;
                if (popup != null && loadingPopup == null)
                {
                    Debug.LogError("ShowLoadingPopup: " + path + " is not a LoadingPopupPage");
                    popup.FadeOut(0f);
                }
            }
            return loadingPopup;
        }

        public static void CloseLoadingPopup()
        {
            ClosePopup(loadingPopup, 0.3f);
        }
        #endregion
    }
}
