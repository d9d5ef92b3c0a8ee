using UnityEngine;

namespace SolneNo.UI_Page
{
    /// <summary>
    /// A page opened over a main page with OpenPage and closed with ClosePage.
    /// </summary>
    public class SubPage : Page
    {
        [HideInInspector]
        public MainPage mainPage;

        protected override void Awake()
        {
            // The page opens over the scene's main page and knows it from its Awake on (LuckyDrawPage.Awake reads it).
            if (mainPage == null)
                mainPage = Singleton<PageManager>.Instance.currMainPage;
            base.Awake();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (mainPage != null)
                mainPage.OnSubPageDestroy(this);
        }
    }
}
