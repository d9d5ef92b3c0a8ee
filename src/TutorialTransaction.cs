/*
 * Runs a seven-step transaction tutorial on TutorialPanel, following the supplier tutorial's
 * pattern but without camera pans or input blocking. Each TutorialNext call that finds the talking
 * panel's text finished shows the text for currentStep and advances it. After step 6, the next
 * call reports the Transaction feature to TutorialManager and destroys the panel.
 */
using UnityEngine;
using SQLite4Unity3d;
using DG.Tweening;

public class TutorialTransaction : TutorialPanel
{
    public TutorialTransaction()
    {
    }

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        // Cases 0 to 6 run in turn, and the call after them finishes the tutorial.
        maxStep = 7;
        
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    public override void TutorialNext()
    {
        base.TutorialNext();

        if (!_talkingPanel.isUpdateText)
        {
            if (currentStep == maxStep)
            {
                // Only reached after all seven steps, so the feature status changes after the last
                // text has been shown.
                Singleton<TutorialManager>.Instance.UpdateTutorialFeatureStatus(TutorialManager.TutorialFeature.Transaction);
                GameObject.Destroy(this.gameObject);
            }
            else
            {
                TutorialManager tutorialManager = Singleton<TutorialManager>.Instance;
                switch (currentStep)
                {
                    case 0:
                    {
                        SetDelayImageNoticeBox(Vector2.zero, Vector2.zero, 0.2f);
                        SetButtonPanelActive(true);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_1"), tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_nextstep1"));
                        // Sets the panel's starting position directly before showing it; the later
                        // move in step 4 is tweened.
                        _talkingPanel.transform.localPosition = new Vector3(220f, -229f, 0f);
                        _talkingPanel.gameObject.SetActive(true);
                    }
                        break;
                    case 1:
                    {
                        // Steps 1, 3, 5 and 6 change only the text, so the highlight and panel
                        // position from the previous step stay in place.
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_2"), tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_nextstep2"));
                    }
                        break;
                    case 2:
                    {
                        SetNoticeBoxPosition(new Vector2(-171f, 50f), 0.5f, 0.5f, 0.5f, 0.5f);
                        SetDelayImageNoticeBox(new Vector2(185f, 230f), Vector2.zero, 0.2f);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_3"), tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_nextstep3"));
                    }
                        break;
                    case 3:
                    {
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_4"), tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_nextstep4"));
                    }
                        break;
                    case 4:
                    {
                        // Unlike the other notice-box calls in both tutorials, two of the four
                        // trailing arguments here are 0 rather than 0.5.
                        SetNoticeBoxPosition(new Vector2(-18f, 104f), 0.5f, 0.0f, 0.5f, 0.0f);
                        SetDelayImageNoticeBox(new Vector2(180f, 205f), Vector2.zero, 0.2f);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_5"), tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_nextstep5"));
                        // Slides the talking panel over 0.2 seconds to where it stays for the
                        // remaining steps.
                        _talkingPanel.transform.DOLocalMove(new Vector2(220f, 57f), 0.2f);
                    }
                        break;
                    case 5:
                    {
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_6"), tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_nextstep6"));
                    }
                        break;
                    case 6:
                    {
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_7"), tutorialManager.GetTutorialLocalizeText("Tutorial_transaction_nextstep7"));
                    }
                        break;
                    default:
                        break;
                }
                
                // Advances after every case, including the text-only ones.
                currentStep += 1;
            }   
        }
    }
}
