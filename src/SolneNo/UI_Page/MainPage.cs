using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SolneNo.UI_Page
{
    /// <summary>
    /// The scene's root page (MainScene, FriendMainScene). It registers itself as the page
    /// manager's current main page and holds the sub pages opened over it.
    /// </summary>
    public class MainPage : Page
    {
        /// <summary>
        /// Parent of the sub pages; its Image is the dim background shown behind them. Found or
        /// created as the "SubPageParent" child when not assigned.
        /// </summary>
        public Transform subPageParent;
        [HideInInspector]
        public List<SubPage> subPageList = new List<SubPage>();

        protected override void Awake()
        {
            base.Awake();

            if (subPageParent == null)
            {
                subPageParent = transform.Find("SubPageParent");
                if (subPageParent == null)
                {
                    GameObject go = new GameObject("SubPageParent");
                    go.transform.SetParent(transform, false);
                    subPageParent = go.transform;
                }
            }
            // The dim background is off until a sub page opens.
            Image dimImage = subPageParent.GetComponent<Image>();
            if (dimImage == null)
                dimImage = subPageParent.gameObject.AddComponent<Image>();
            if (subPageList.Count == 0)
                dimImage.enabled = false;

            PageManager.Instance.currMainPage = this;
        }

        /// <summary>
        /// Called by a sub page when it is destroyed; overrides call base first and then read
        /// subPageList.
        /// </summary>
        public virtual void OnSubPageDestroy(SubPage subPage)
        {
            subPageList.Remove(subPage);
        }
    }
}
