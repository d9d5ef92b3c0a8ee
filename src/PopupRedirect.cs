/*
 * A message popup with a title, message and redirect labels in two languages, plus a redirectPage
 * name for callers to read. Each text property is write-only and does nothing when its Text
 * reference is missing. Awake fills in the title and message references from fixed child paths
 * when they were not assigned in the inspector. The redirect labels are not looked up.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class PopupRedirect : PopupPage {
    /// <summary>
    /// Only stored here for callers to read; this class does not navigate anywhere itself.
    /// </summary>
    public string redirectPage = string.Empty;
    public Text textRedirectChinese;
    public Text textRedirectEnglish;
    public Text textTitle;
    public Text textMessage;

    public string title {
        set {
            if (this.textTitle != null) {
                this.textTitle.text = value;
            }
        }
    }

    public string message {
        set {
            if (this.textMessage != null) {
                this.textMessage.text = value;
            }
        }
    }

    public string redirectTextChinese {
        set {
            if (this.textRedirectChinese != null) {
                this.textRedirectChinese.text = value;
            }
        }
    }

    public string redirectTextEnglish {
        set {
            if (this.textRedirectEnglish != null) {
                this.textRedirectEnglish.text = value;
            }
        }
    }

    protected override void Awake() {
        base.Awake();

        // The lookup runs only for unassigned references. A missing child at this path makes
        // GetComponent throw on null.
        if (this.textTitle == null) {
            this.textTitle = this.transform.Find("ImageBG/TextTitle").GetComponent<Text>();
        }

        if (this.textMessage == null) {
            this.textMessage = this.transform.Find("ImageBG/TextMessage").GetComponent<Text>();
        }
    }

    protected override void Start() {
        base.Start();
    }
}
