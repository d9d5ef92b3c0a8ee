namespace SolneNo.UI_Page
{
    /// <summary>
    /// Describes a finished page transition; passed to Page.OnTransitionEnd.
    /// </summary>
    public class PageTransitionData
    {
        public Page page;
        public PageTransitionAniType transitionType;
        public bool isOpen;

        public PageTransitionData(Page page, PageTransitionAniType transitionType, bool isOpen)
        {
            this.page = page;
            this.transitionType = transitionType;
            this.isOpen = isOpen;
        }
    }
}
