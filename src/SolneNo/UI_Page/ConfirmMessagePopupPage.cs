/*
 * Shows a popup's title and message through write-only properties. Awake keeps any Text references
 * set in the inspector and looks up only the missing ones under the "ImageBG" child. The setters
 * skip a missing Text, so a prefab lacking one still opens without error.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SolneNo.UI_Page
{
    /// <summary>
    /// A popup showing a title and a message (the API error popup, staff level-up messages, ...).
    /// </summary>
    public class ConfirmMessagePopupPage : PopupPage
    {
        public Text textTitle;
        public Text textMessage;

        public string title
        {
            set
            {
                if (textTitle != null)
                    textTitle.text = value;
            }
        }

        public string message
        {
            set
            {
                if (textMessage != null)
                    textMessage.text = value;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            if (textTitle == null)
                textTitle = FindText("ImageBG/TextTitle");
            if (textMessage == null)
                textMessage = FindText("ImageBG/TextMessage");
        }

        /// <summary>
        /// Returns null when the path has no child or that child has no Text component.
        /// </summary>
        private Text FindText(string path)
        {
            Transform t = transform.Find(path);
            return t != null ? t.GetComponent<Text>() : null;
        }
    }
}
