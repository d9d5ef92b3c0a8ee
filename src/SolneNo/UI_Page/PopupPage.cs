using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolneNo.UI_Page
{
    /// <summary>
    /// A popup opened by PageManager.OpenPopup. It fades in (FadeIn -> Active), reports its
    /// buttons through popupResultButton, and on FadeOut fades away, calls
    /// popupFadeOutResultButton with the last pressed button and destroys itself. The fades run
    /// through onPopupUpdate, which Update invokes every frame.
    /// </summary>
    public class PopupPage : Page
    {
        public enum PopupTag
        {
            /// <summary>Closed when the main page changes.</summary>
            Normal,
            /// <summary>Kept when the main page changes (payment, level-up, NPC popups).</summary>
            DoesNotGetDestroy,
            /// <summary>Kept on top of every other popup.</summary>
            Overlay
        }

        public enum PageState
        {
            Active,
            FadeIn,
            FadeOut
        }

        public static class PopupState
        {
            public const PageState kOpen = PageState.Active;
        }

        public delegate void PopupResultButton(PopupPage popup, Button button);

        public PopupResultButton popupResultButton;
        public PopupResultButton popupFadeOutResultButton;
        public event Action<PopupPage> onPopupUpdate;

        [HideInInspector]
        public PopupTag popupTag = PopupTag.Normal;

        protected Image dimBG;
        protected RectTransform rectContent;
        protected float _currFadeTime;
        protected float _fadeDuration;
        protected float _originDimBGAlphaValue;
        protected Button _lastBtnClick;
        protected PageState _popupPageState = PageState.Active;

        public PageState popupPageState
        {
            get { return _popupPageState; }
        }

        #region unity methods
        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        /// <summary>
        /// Fills the popup once its opener has set it up (PopupPayment sets its tab before base.Start).
        /// </summary>
        protected override void Start()
        {
            base.Start();
            UpdateContent();
        }

        protected override void Update()
        {
            base.Update();

            if (onPopupUpdate != null)
                onPopupUpdate(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            PageManager.popupList.Remove(this);
        }
        #endregion

        #region popup methods
        /// <summary>
        /// Finds the dim background ("DimBG"), the content ("Content") and the CanvasGroup, and
        /// records the dim background's designed alpha.
        /// </summary>
        protected void Init()
        {
            CacheCanvasGroup();

            if (dimBG == null)
            {
                Transform dim = transform.Find("DimBG");
                if (dim != null)
                    dimBG = dim.GetComponent<Image>();
            }
            if (rectContent == null)
            {
                Transform content = transform.Find("Content");
                rectContent = content != null ? content.GetComponent<RectTransform>() : GetComponent<RectTransform>();
            }
            _originDimBGAlphaValue = dimBG != null ? dimBG.color.a : 0f;
        }

        public virtual void UpdateContent()
        {
        }

        /// <summary>
        /// A button of the popup that does not close it by itself. Subclasses call base first and
        /// then decide whether to report it through popupResultButton.
        /// </summary>
        public virtual void ButtonClick(Button button)
        {
            _lastBtnClick = button;
            PageManagerBroadcastEvent.PopupButtonClick(this, button);
        }

        /// <summary>
        /// A closing button: reports it through popupResultButton and fades the popup out.
        /// </summary>
        public virtual void OutputButtonClick(Button button)
        {
            if (_popupPageState == PageState.FadeOut)
                return;

            _lastBtnClick = button;
            PageManagerBroadcastEvent.PopupButtonClick(this, button);

            if (popupResultButton != null)
                popupResultButton(this, button);

            FadeOut();
        }

        public virtual void FadeIn(float duration)
        {
            if (_popupPageState != PageState.Active)
                return;

            _popupPageState = PageState.FadeIn;
            _fadeDuration = duration;
            _currFadeTime = 0f;
            SetFadeValue(0f);

            onPopupUpdate += FadeInAniUpdate;
        }

        public virtual void FadeOut(float duration = 0.3f)
        {
            if (_popupPageState == PageState.FadeOut)
                return;

            onPopupUpdate -= FadeInAniUpdate;
            _popupPageState = PageState.FadeOut;
            _fadeDuration = duration;
            _currFadeTime = 0f;
            if (canvasGroup != null)
                canvasGroup.interactable = false;

            PageManagerBroadcastEvent.ClosePopupPage(this);

            onPopupUpdate += FadeOutAniUpdate;
        }

        protected virtual void FadeInAniUpdate(PopupPage popup)
        {
            _currFadeTime += Time.deltaTime;
            float t = _fadeDuration > 0f ? _currFadeTime / _fadeDuration : 1f;
            SetFadeValue(Mathf.Clamp01(t));

            if (t >= 1f)
            {
                onPopupUpdate -= FadeInAniUpdate;
                _popupPageState = PageState.Active;
            }
        }

        protected virtual void FadeOutAniUpdate(PopupPage popup)
        {
            _currFadeTime += Time.deltaTime;
            float t = _fadeDuration > 0f ? _currFadeTime / _fadeDuration : 1f;
            SetFadeValue(Mathf.Clamp01(1f - t));

            if (t >= 1f)
            {
                onPopupUpdate -= FadeOutAniUpdate;

                if (popupFadeOutResultButton != null)
                    popupFadeOutResultButton(this, _lastBtnClick);

                PageManager.popupList.Remove(this);
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Sets the dim background's alpha (scaled by its designed alpha) and the content's alpha.
        /// </summary>
        private void SetFadeValue(float alpha)
        {
            if (dimBG != null)
            {
                Color c = dimBG.color;
                c.a = alpha * _originDimBGAlphaValue;
                dimBG.color = c;
            }
            if (canvasGroup != null)
                canvasGroup.alpha = alpha;
        }
        #endregion
    }
}
