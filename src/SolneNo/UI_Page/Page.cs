using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SolneNo.UI_Page
{
    /// <summary>
    /// Base of main pages, sub pages and popups. Sub pages are opened from any page and live under
    /// the main page's subPageParent; their transitions fade the page's CanvasGroup.
    /// </summary>
    public class Page : MonoBehaviour
    {
        /// <summary>Length of the sub page open and close fades, in seconds.</summary>
        public const float kTransitionDuration = 0.2f;

        [HideInInspector]
        public CanvasGroup canvasGroup;
        /// <summary>The page that opened this one.</summary>
        [HideInInspector]
        public Page parentPage;

        protected bool _isClosing = false;

        #region unity methods
        protected virtual void Awake()
        {
            CacheCanvasGroup();
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnDestroy()
        {
        }
        #endregion

        #region page methods
        /// <summary>
        /// Click handler wired to the page's buttons; subclasses switch on button.name after calling
        /// base.
        /// </summary>
        public virtual void PageBtnClick(Button button)
        {
            PageManagerBroadcastEvent.PageButtonClick(this, button);
        }

        public virtual void UpdatePageContent()
        {
        }

        /// <summary>
        /// Called on a sub page when its open transition has finished.
        /// </summary>
        public virtual void OnTransitionEnd(PageTransitionData transitionData)
        {
        }

        /// <summary>
        /// Opens the sub page prefab at the Resources path under the main page's subPageParent, with
        /// this page as its parent. With clearCurrChild the pages this page opened before are closed
        /// first.
        /// </summary>
        public virtual Page OpenPage(string path, PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether, bool clearCurrChild = false)
        {
            MainPage main = GetMainPage();
            if (main == null)
            {
                Debug.LogError("OpenPage " + path + ": there is no main page");
                return null;
            }

            GameObject prefab = Resources.Load(path) as GameObject;
            if (prefab == null)
            {
                Debug.LogError("OpenPage: no page prefab at " + path);
                return null;
            }

            if (clearCurrChild)
            {
                List<SubPage> children = main.subPageList.FindAll((SubPage p) => { return p != null && p.parentPage == this; });
                foreach (SubPage child in children)
                {
                    child.ClosePage(transitionType);
                }
            }

            GameObject clone = Instantiate<GameObject>(prefab);
            clone.transform.SetParent(main.subPageParent, false);
            clone.transform.SetAsLastSibling();

            SubPage page = clone.GetComponent<SubPage>();
            if (page == null)
            {
                Debug.LogError("OpenPage: the prefab at " + path + " has no SubPage");
                Destroy(clone);
                return null;
            }
            page.parentPage = this;
            page.mainPage = main;
            main.subPageList.Add(page);

            page.PlayOpenTransition(transitionType);
            PageManagerBroadcastEvent.OpenPage(page);
            return page;
        }

        /// <summary>
        /// Plays the close transition and destroys the page. A page closes once; the main page's
        /// subPageList is updated when the page is destroyed, so callers may close pages while
        /// iterating that list.
        /// </summary>
        public virtual void ClosePage(PageTransitionAniType transitionType = PageTransitionAniType.PlayTogether)
        {
            if (_isClosing)
                return;
            _isClosing = true;

            PageManagerBroadcastEvent.ClosePage(this);

            if (canvasGroup == null || transitionType == PageTransitionAniType.None)
            {
                Destroy(gameObject);
                return;
            }

            canvasGroup.interactable = false;
            canvasGroup.DOFade(0f, kTransitionDuration).OnComplete(() =>
            {
                if (this != null)
                    Destroy(gameObject);
            });
        }
        #endregion

        #region internal
        protected void CacheCanvasGroup()
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
                if (canvasGroup == null)
                    canvasGroup = gameObject.AddComponent<CanvasGroup>();
            }
        }

        /// <summary>
        /// The main page that owns the sub pages opened from this page.
        /// </summary>
        protected MainPage GetMainPage()
        {
            MainPage main = this as MainPage;
            if (main == null && this is SubPage)
                main = (this as SubPage).mainPage;
            if (main == null)
                main = PageManager.Instance.currMainPage;
            return main;
        }

        internal void PlayOpenTransition(PageTransitionAniType transitionType)
        {
            PageTransitionData data = new PageTransitionData(this, transitionType, true);
            if (canvasGroup == null || transitionType == PageTransitionAniType.None)
            {
                OnTransitionEnd(data);
                return;
            }

            canvasGroup.alpha = 0f;
            canvasGroup.DOFade(1f, kTransitionDuration).OnComplete(() =>
            {
                if (this != null && !_isClosing)
                    OnTransitionEnd(data);
            });
        }
        #endregion
    }
}
