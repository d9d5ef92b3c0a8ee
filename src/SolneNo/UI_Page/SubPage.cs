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

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (mainPage != null)
                mainPage.OnSubPageDestroy(this);
        }
    }
}
