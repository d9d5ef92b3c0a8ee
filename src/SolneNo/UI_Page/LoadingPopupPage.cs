namespace SolneNo.UI_Page
{
    /// <summary>
    /// The popup shown while requests run (PageManager.loadingPopup). Once it starts closing it is
    /// no longer the current loading popup, so the next request opens a new one.
    /// </summary>
    public class LoadingPopupPage : PopupPage
    {
        public override void FadeOut(float duration = 0.3f)
        {
            if (PageManager.loadingPopup == this)
                PageManager.loadingPopup = null;

            base.FadeOut(duration);
        }

        protected override void OnDestroy()
        {
            if (PageManager.loadingPopup == this)
                PageManager.loadingPopup = null;

            base.OnDestroy();
        }
    }
}
