/*
 * Lets the player edit their display name and send it to the server. Start fills the input with
 * the stored user name and hooks the end of editing to enable the confirm button. The confirm
 * click sends the name request, and ProcessRequestCallback updates the name decoration and closes
 * the page on success. Both the input and confirm handlers also advance the tutorial when it is at
 * step 0 and on the expected sub-step.
 */
using UnityEngine;
using System.Collections.Generic;
using SolneNo.UI_Page;
using UnityEngine.UI;
using Dorretra.Network;

public class NamePage : SubPage, IRequestCallBack {
    public InputField inputFieldName;
    public NameDecoration nameDeco;

    public Button buttonConfirm;

    protected override void Awake() {
        base.Awake();


    }



    // Use this for initialization
    protected override void Start() {
        base.Start();

        // Falls back to a child lookup when nothing was assigned in the inspector.
        if (inputFieldName == null) {
            inputFieldName = transform.Find("InputField").GetComponent<InputField>();
        }

        inputFieldName.text = Singleton<GameDataManager>.Instance.userData.name;


        // onEndEdit fires when editing ends, not on each keystroke, so the confirm button state is
        // only refreshed at that moment.
        inputFieldName.onEndEdit.AddListener((text) => {
            InputFieldChanged();
        });


    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    private void InputFieldChanged() {
        // An empty name disables confirm, and tutorial sub-step 3 advances only once a non-empty
        // name has been entered.
        buttonConfirm.interactable = inputFieldName.text.Length > 0;
        if (inputFieldName.text.Length > 0 && Singleton<TutorialManager>.Instance.IsTutorial()) {
            if (Singleton<TutorialManager>.Instance.tutorialStep == 0) {
                if (Singleton<TutorialManager>.Instance.CurrentStep() == 3) {
                    Singleton<TutorialManager>.Instance.TutorialNext();
                }
            }
        }
    }

    public override void PageBtnClick(Button button) {
        base.PageBtnClick(button);
        switch (button.name) {
            case "ButtonComfirm":
                Dictionary<string, string> param = new Dictionary<string, string>();

                param.Add("name", inputFieldName.text);

                // This request string is also the key that ProcessRequestCallback switches on, so
                // the two must stay identical.
                Singleton<RestaurantRequest>.Instance.CallAPI("https://api.example/api/user/edit-name", param, this, true, true, true);

                // The tutorial advances when the request is sent, before any reply arrives. On
                // sub-step 4 it also marks step 0 as finished.
                if (Singleton<TutorialManager>.Instance.IsTutorial()) {
                    if (Singleton<TutorialManager>.Instance.tutorialStep == 0) {
                        if (Singleton<TutorialManager>.Instance.CurrentStep() == 4) {
                            Singleton<TutorialManager>.Instance.TutorialNext();
                            Singleton<TutorialManager>.Instance.FinishTutorialStep(0);
                        }
                    }
                }
                break;
            case "ButtonBack":
                ClosePage(PageTransitionAniType.PlayTogether);
                break;
        }
    }

    RequestCallbackResult IRequestCallBack.ProcessRequestCallback(RequestQueueItem request, SimpleJSON.JSONNode jsonNode) {
        switch (request.url) {
            case "https://api.example/api/user/edit-name":
                if (jsonNode["error_code"].AsInt == 0) {
                    // The label is filled from the stored userData name, not from the input field
                    // text.
                    nameDeco.textMeshName.text = Singleton<GameDataManager>.Instance.userData.name;
                    ClosePage(PageTransitionAniType.PlayTogether);
                } else {
                    Debug.Log("https://api.example/api/friend/complete-mission" + " : " + request.apiErrorCode);
                }
                break;
        }
        // Continue is returned for every request, whether or not its url matched a case.
        return RequestCallbackResult.Continue;
    }
}
