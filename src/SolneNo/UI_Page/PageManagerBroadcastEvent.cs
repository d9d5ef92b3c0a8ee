/*
 * Static events let any listener observe page and popup button clicks, opens and closes. Each
 * raise method checks for subscribers first, because invoking an event with no handlers would
 * throw a NullReferenceException.
 */
using System;
using UnityEngine.UI;

namespace SolneNo.UI_Page
{
    /// <summary>
    /// Page and popup events (clicks, opens and closes), raised by PageManager, Page and PopupPage.
    /// </summary>
    public static class PageManagerBroadcastEvent
    {
        /// <summary>
        /// A static event keeps its handlers until they are removed, so a destroyed listener that
        /// never unsubscribes is still called.
        /// </summary>
        public static event Action<Page, Button> eventOnPageButtonClick;
        public static event Action<PopupPage, Button> eventOnPopupButtonClick;
        public static event Action<Page> eventOnOpenPage;
        public static event Action<Page> eventOnClosePage;
        public static event Action<PopupPage> eventOnOpenPopupPage;
        public static event Action<PopupPage> eventOnClosePopupPage;

        public static void PageButtonClick(Page page, Button button)
        {
            if (eventOnPageButtonClick != null)
                eventOnPageButtonClick(page, button);
        }

        public static void PopupButtonClick(PopupPage popup, Button button)
        {
            if (eventOnPopupButtonClick != null)
                eventOnPopupButtonClick(popup, button);
        }

        public static void OpenPage(Page page)
        {
            if (eventOnOpenPage != null)
                eventOnOpenPage(page);
        }

        /// <summary>
        /// Page.ClosePage raises this when the page starts closing, before its fade and
        /// destruction.
        /// </summary>
        public static void ClosePage(Page page)
        {
            if (eventOnClosePage != null)
                eventOnClosePage(page);
        }

        public static void OpenPopupPage(PopupPage popup)
        {
            if (eventOnOpenPopupPage != null)
                eventOnOpenPopupPage(popup);
        }

        /// <summary>
        /// PopupPage.FadeOut raises this when the fade-out starts, while the popup still exists.
        /// </summary>
        public static void ClosePopupPage(PopupPage popup)
        {
            if (eventOnClosePopupPage != null)
                eventOnClosePopupPage(popup);
        }
    }
}
