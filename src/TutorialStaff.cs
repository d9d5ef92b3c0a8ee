/*
 * Runs a thirteen-step walkthrough, one step per TutorialNext call, showing a notice box, the
 * button panel and localized text. The last step uses the end-of-tutorial keys. On the call after
 * step 12, it clears TutorialManager's language data, asks the main scene, if present, to show its
 * next news, and destroys the object. A step advances only when the talking panel does not report
 * isUpdateText.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialStaff : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // Cases 0 to 12 are the thirteen shown steps, and the fourteenth call finishes.
        maxStep = 13;

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void TutorialNext()
    {
        base.TutorialNext();

        if (_talkingPanel.isUpdateText) return;

        // This is fetched before the maxStep check because the finishing branch needs it as well
        // as the switch.
        var tutorialManager = Singleton<TutorialManager>.Instance;

        if (currentStep == maxStep)
        {
            // On finish, the language data is cleared first, then news is shown only if mainScene
            // is not null, then the object is destroyed. A null main scene skips only the news
            // call.
            tutorialManager.ClearLanguageData();
            if (tutorialManager.mainScene != null)
            {
                tutorialManager.mainScene.ShowNextNews();
            }
            Destroy(gameObject);
            return;
        }

        switch (currentStep)
        {
            case 0:
                SetNoticeBoxPosition(new Vector2(-38f, 58f), 0.5f, 0f, 0.5f, 0f);
                SetDelayImageNoticeBox(new Vector2(150f, 150f));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_1"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep1"));
                // Step 0 snaps the panel to (0, 15) and activates it. Later steps tween the panel
                // to the side opposite the box. For example, step 1 puts the box at x = -337 and
                // the panel at x = 211, and step 5 puts the box at x = 344 and the panel at x =
                // -208.
                _talkingPanel.transform.localPosition = new Vector3(0f, 15f, 0f);
                _talkingPanel.gameObject.SetActive(true);
                break;

            case 1:
                SetNoticeBoxPosition(new Vector2(-337f, -15f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(300f, 470f));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_2"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep2"));
                _talkingPanel.transform.DOLocalMove(new Vector2(211f, -202f), 0.2f);
                break;

            case 2:
                SetNoticeBoxPosition(new Vector2(-71f, -236f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(150f, 150f));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_3"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep3"));
                _talkingPanel.transform.DOLocalMove(new Vector2(211f, 36f), 0.2f);
                break;

            case 3:
                // Step 3 keeps step 2's 150 by 150 size and y of -236 but shifts x from -71 to 65.
                // It leaves the panel where step 2 moved it.
                SetNoticeBoxPosition(new Vector2(65f, -236f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(150f, 150f));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_4"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep4"));
                break;

            case 4:
                // Step 4 sets a zero size with no new position.
                SetDelayImageNoticeBox(Vector2.zero);
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_5"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep5"));
                break;
                
            case 5:
                SetNoticeBoxPosition(new Vector2(344f, 10f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(353, 400));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_6"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep6"));
                _talkingPanel.transform.DOLocalMove(new Vector2(-208f, -210f), 0.2f);
                break;
            
            case 6:
                // Step 6 changes only the text, keeping step 5's box, panel and button state.
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_7"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep7"));
                break;
                
            case 7:
                SetNoticeBoxPosition(new Vector2(-336f, 63f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(305f, 71f));
                // Steps 7 and 8 turn the button panel off, and step 9 turns it back on.
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_8"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep8"));
                _talkingPanel.transform.DOLocalMove(new Vector2(211f, -202f), 0.2f);
                break;
            
            case 8:
                SetNoticeBoxPosition(new Vector2(240f, -268f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(195f, 92f));
                SetButtonPanelActive(false);
                
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_9"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep9"));
                _talkingPanel.transform.DOLocalMove(new Vector2(-208f, -210f), 0.2f);
                break;
            
            case 9:
                // Step 9 zero-sizes the box and centres the panel at (0, -120). Steps 10 to 12
                // then change only the text.
                SetDelayImageNoticeBox(Vector2.zero);
                SetButtonPanelActive(true);
                
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_10"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep10"));
                _talkingPanel.transform.DOLocalMove(new Vector2(0f, -120f), 0.2f);
                break;
            
            case 10:
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_11"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep11"));
                break;
            
            case 11:
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_staff_12"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_staff_nextstep12"));
                break;
            
            case 12:
                // The last shown step switches to the Tutorial_end keys, and the next call takes
                // the finishing branch.
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_end_1"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_end_nextstep1"));
                break;
        }

        // This runs after every shown case, so currentStep reaches 13 after step 12.
        currentStep++;
    }
}
