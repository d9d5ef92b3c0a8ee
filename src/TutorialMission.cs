/*
 * Runs a ten-step walkthrough over another screen, one step per TutorialNext call. Each step
 * places a notice box, sets its image size, toggles the button panel and gives the talking panel a
 * localized line and a next-step label. Every call first runs the inherited TutorialNext, then
 * checks the talking panel and the shared currentStep and maxStep. Steps go in order from 0 to 9,
 * and one more call after step 9 destroys the object.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialMission : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // This is set before base.Start() so the base startup already reads ten. Cases 0 to 9 run
        // on ten calls, and the eleventh call reaches the destroy branch.
        maxStep = 10;

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void TutorialNext()
    {
        base.TutorialNext();

        // While the talking panel reports isUpdateText, the call returns before currentStep
        // changes. No step is skipped, and the same step runs on a later call.
        if (_talkingPanel.isUpdateText) return;

        // This check comes before the switch. Once ten steps have been shown, the next call
        // removes the tutorial object and returns without incrementing.
        if (currentStep == maxStep)
        {
            Destroy(gameObject);
            return;
        }

        var tutorialManager = Singleton<TutorialManager>.Instance;

        switch (currentStep)
        {
            case 0:
                // Step 0 passes 0 for the second and fourth trailing values. Every later step that
                // repositions the box passes 0.5 for all four.
                SetNoticeBoxPosition(new Vector2(486f, 58f), 0.5f, 0f, 0.5f, 0f);
                SetDelayImageNoticeBox(new Vector2(150f, 150f));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_1"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep1"));
                // Only step 0 snaps the panel into place and activates it. Later steps move it
                // with a 0.2-second DOTween DOLocalMove from wherever it is.
                _talkingPanel.transform.localPosition = new Vector3(0, -195, 0);                
                _talkingPanel.gameObject.SetActive(true);
                break;

            case 1:
                SetNoticeBoxPosition(new Vector2(-95, 100), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(120f, 120f));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_2"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep2"));
                // Steps 1 and 3 tween the panel to (221, -228), and steps 2 and 9 tween it to
                // (221, 55). Steps 4 to 8 leave it where step 3 put it.
                _talkingPanel.transform.DOLocalMove(new Vector2(221f, -228f), 0.2f);
                break;

            case 2:
                SetNoticeBoxPosition(new Vector2(18f, -150f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(140f, 70f));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_3"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep3"));
                _talkingPanel.transform.DOLocalMove(new Vector2(221f, 55f), 0.2f);
                break;

            case 3:
                SetNoticeBoxPosition(new Vector2(-52, 90), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(105, 120));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_4"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep4"));
                _talkingPanel.transform.DOLocalMove(new Vector2(221f, -228f), 0.2f);
                break;

            case 4:
                // Step 4 passes a zero size and makes no SetNoticeBoxPosition call of its own.
                // Step 8 does the same.
                SetDelayImageNoticeBox(Vector2.zero);
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_5"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep5"));
                break;

            case 5:
                SetNoticeBoxPosition(new Vector2(-22f, -16f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(313f, 522f));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_6"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep6"));
                break;

            case 6:
                // Steps 6 and 7 change neither the notice box position nor its size. They change
                // only the button panel, the text and the mission data.
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_7"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep7"));
                // Across steps 6, 7 and 8 the values passed are 2, 3 and 1, in that order. Each
                // call is made after that step's text is queued.
                Singleton<TutorialManager>.Instance.TutorialSetMissionData(2);
                break;

            case 7:
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_8"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep8"));
                Singleton<TutorialManager>.Instance.TutorialSetMissionData(3);
                break;

            case 8:
                SetDelayImageNoticeBox(Vector2.zero);
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_9"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep9"));
                Singleton<TutorialManager>.Instance.TutorialSetMissionData(1);
                break;

            case 9:
                SetNoticeBoxPosition(new Vector2(54f, -215f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(125f, 155f));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_mission_10"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_mission_nextstep10"));
                _talkingPanel.transform.DOLocalMove(new Vector2(221f, 55f), 0.2f);
                break;
        }

        // This is reached only after a case has run, so the counter advances by exactly one per
        // shown step.
        currentStep++;
    }
}
