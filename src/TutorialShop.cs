/*
 * Runs a nine-step walkthrough, one step per TutorialNext call, and destroys the object on the
 * call after step 8. Steps 0 to 3 use the facility text keys and steps 4 to 8 the table keys.
 * Steps 2 and 7 tween the main camera and keep the notice box at zero size until the tween's
 * OnComplete places it beside the main scene's edit button. Those steps also set
 * TutorialManager.needBlockInput, and the step after each, 3 or 8, clears it. The flag therefore
 * stays set only across the camera-focused step.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialShop : TutorialPanel
{
    /// <summary>
    /// Adds (-90, 180, 0) to the edit button's RectTransform localPosition. The Vector3 result
    /// converts to Vector2 by dropping z, so a button at (400, -300) gives (310, -120). With no
    /// main scene it returns Vector2.zero.
    /// </summary>
    private Vector2 _dropButtonTargetPosition
    {
        get
        {
            if (Singleton<TutorialManager>.Instance.mainScene != null)
            {
                var localPosition = Singleton<TutorialManager>.Instance.mainScene.editButton.GetComponent<RectTransform>()
                        .localPosition + new Vector3(-90f, 180f, 0f);
                return localPosition;
            }

            return Vector2.zero;
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        maxStep = 9;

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

        if (currentStep == maxStep)
        {
            Destroy(gameObject);
            return;
        }

        // Camera.main is read on every call, though only steps 2 and 7 use it.
        var mainCamera = Camera.main;
        var tutorialManager = Singleton<TutorialManager>.Instance;

        switch (currentStep)
        {
            case 0:
                // Steps 0 and 4 place the box at (-486, 58), and steps 3 and 8 at the mirrored
                // (486, 58). All use 0.5, 0, 0.5, 0 as the trailing values.
                SetNoticeBoxPosition(new Vector2(-486, 58), 0.5f, 0, 0.5f, 0);
                SetDelayImageNoticeBox(new Vector2(150, 150));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_facility_1"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_facility_nextstep1"));
                _talkingPanel.transform.localPosition = new Vector3(125, -195, 0);
                _talkingPanel.gameObject.SetActive(true);
                break;

            case 1:
                SetNoticeBoxPosition(new Vector2(-388, 153), 0.5f, 0, 0.5f, 0);
                SetDelayImageNoticeBox(new Vector2(230f, 250f));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_facility_2"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_facility_nextstep2"));
                break;
            
            case 2:
                SetDelayImageNoticeBox(Vector2.zero);
                // The box is zero-sized first. OnComplete gives it its position and a 120 by 120
                // size only after the 0.5-second move to (0, 130, -200) ends.
                mainCamera.transform.DOMove(new Vector3(0f, 130f, -200f), 0.5f).OnComplete(OnComplete);
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_facility_3"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_facility_nextstep3"));
                // The flag is set after the text is queued and stays set until the next step
                // clears it.
                tutorialManager.needBlockInput = true;
                break;

            case 3:
                SetNoticeBoxPosition(new Vector2(486, 58), 0.5f, 0, 0.5f, 0);
                SetDelayImageNoticeBox(new Vector2(150, 150));
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_facility_4"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_facility_nextstep4"));
                _talkingPanel.transform.DOLocalMove(new Vector2(0f, -195f), 0.2f);
                // Clearing the flag here ends the block that began in step 2.
                tutorialManager.needBlockInput = false;
                break;
                
            case 4:
                SetNoticeBoxPosition(new Vector2(-486, 58), 0.5f, 0, 0.5f, 0);
                SetDelayImageNoticeBox(new Vector2(150, 150));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_table_1"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_table_nextstep1"));
                // Step 4 starts the table part and moves the panel back to (125, -195), where step
                // 0 placed it.
                _talkingPanel.transform.DOLocalMove(new Vector2(125, -195), 0.2f);
                break;
            
            case 5:
                SetNoticeBoxPosition(new Vector2(82, 342), 0.5f, 0, 0.5f, 0);
                SetDelayImageNoticeBox(new Vector2(120, 120));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_table_2"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_table_nextstep2"));
                break;
            
            case 6:
                // Step 6 repeats step 1's box: (-388, 153) at 230 by 250.
                SetNoticeBoxPosition(new Vector2(-388, 153), 0.5f, 0, 0.5f, 0);
                SetDelayImageNoticeBox(new Vector2(230f, 250f));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_table_3"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_table_nextstep3"));
                break;
            
            case 7:
                SetDelayImageNoticeBox(Vector2.zero);
                // This follows step 2's pattern but moves to (0, 25, -200). The shared OnComplete
                // targets the same edit-button offset after both moves.
                mainCamera.transform.DOMove(new Vector3(0, 25, -200), 0.5f).OnComplete(OnComplete);
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_table_4"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_table_nextstep4"));
                _talkingPanel.transform.DOLocalMove(new Vector2(0f, -195f), 0.2f);
                tutorialManager.needBlockInput = true;
                break;

            case 8:
                SetNoticeBoxPosition(new Vector2(486, 58), 0.5f, 0, 0.5f, 0);
                SetDelayImageNoticeBox(new Vector2(150, 150));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_table_5"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_table_nextstep5"));
                tutorialManager.needBlockInput = false;
                break;
        }

        currentStep++;
    }

    /// <summary>
    /// Both camera tweens use this callback. It reads _dropButtonTargetPosition at call time, so
    /// the button position after the move is the one used.
    /// </summary>
    public void OnComplete()
    {
        SetNoticeBoxPosition(_dropButtonTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
        SetDelayImageNoticeBox(new Vector2(120, 120));
    }

}
