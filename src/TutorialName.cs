/*
 * Runs a four-step walkthrough that points at a name decoration on the map, and a fifth call
 * destroys the object. Start finds the NameDecoration before the base startup runs. It takes it
 * from the main scene's map controller when there is one, or by object name otherwise. In step 1
 * the main camera tweens to a fixed spot. When that move ends, OnComplete places the notice box at
 * the decoration's projected position, so the highlight matches where the decoration now appears.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialName : TutorialPanel
{
    private NameDecoration _nameDecoration;
    
    /// <summary>
    /// Projects a point offset (-10, 50, 0) from the decoration's mainIsoObj through Camera.main
    /// into viewport coordinates, where 0 to 1 spans the view. It then scales by the canvas size
    /// and subtracts half of it, which gives an offset from the canvas centre. For example, a
    /// 1920x1080 canvas and viewport (0.75, 0.25) give x = 1440 - 960 = 480 and y = 270 - 540 =
    /// -270. The cast to Vector2 drops the viewport depth.
    /// </summary>
    private Vector2 _nameDecorationTargetPosition
    {
        get
        {
            var worldPos = _nameDecoration.mainIsoObj.transform.position + new Vector3(-10f, 50f, 0f);
            var pos = (Vector2)Camera.main.WorldToViewportPoint(worldPos);
            var screenPivotX = pos.x * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x * 0.5f;
            var screenPivotY = pos.y * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y * 0.5f;
            return new Vector2(screenPivotX, screenPivotY);
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        maxStep = 4;

        // The decoration is resolved only while the field is still null, and always before
        // base.Start() runs.
        if (_nameDecoration == null)
        {
            if (Singleton<TutorialManager>.Instance.mainScene != null)
            {
                _nameDecoration = Singleton<TutorialManager>.Instance.mainScene.mapController.nameDecoration;
            }
            else
            {
                _nameDecoration = GameObject.Find("Banner_70001(Clone)").GetComponent<NameDecoration>();
            }
        }
        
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

        var tutorialManager = Singleton<TutorialManager>.Instance;

        switch (currentStep)
        {
            case 0:
                SetDelayImageNoticeBox(Vector2.zero);
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_name_1"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_name_nextstep1"));
                _talkingPanel.transform.localPosition = new Vector3(0f, -195f, 0f);
                _talkingPanel.gameObject.SetActive(true);
                break;

            case 1:
                var mainCamera = Camera.main;
                SetDelayImageNoticeBox(Vector2.zero);
                // The box is given a zero size first and is placed only in OnComplete, after the
                // 0.5-second move. The projection reads Camera.main's position, so a value taken
                // mid-move would not match the final view.
                mainCamera.transform.DOMove(new Vector3(0f, 175f, -200f), 0.5f).OnComplete(OnComplete);
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_name_2"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_name_nextstep2"));
                break;

            case 2:
                SetNoticeBoxPosition(new Vector2(0, -220), 0.5f, 1, 0.5f, 1);
                SetDelayImageNoticeBox(new Vector2(220, 120));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_name_3"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_name_nextstep3"));
                break;

            case 3:
                // Step 3 moves the box to (280, -285) and tweens the panel to (265, -195). Like
                // step 2, it uses 1 for the second and fourth trailing values.
                SetNoticeBoxPosition(new Vector2(280, -285), 0.5f, 1, 0.5f, 1);
                SetDelayImageNoticeBox(new Vector2(150, 150));
                SetButtonPanelActive(false);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_name_4"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_name_nextstep4"));
                _talkingPanel.transform.DOLocalMove(new Vector2(265, -195), 0.2f);
                break;
        }

        currentStep++;
    }
    
    /// <summary>
    /// DOTween calls this when the step 1 camera tween completes. It reads the projected position
    /// at that moment and restores a 150 by 150 box.
    /// </summary>
    public void OnComplete()
    {
        SetNoticeBoxPosition(_nameDecorationTargetPosition, 0.5f, 0.5f, 0.5f, 0.5f);
        SetDelayImageNoticeBox(new Vector2(150, 150));
    }
}
