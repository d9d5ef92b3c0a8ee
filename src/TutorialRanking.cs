/*
 * Walks through a five-step explanation, one step per TutorialNext call, positioning a notice box
 * and the talking panel and showing localized text. A call while the talking panel reports
 * isUpdateText returns without advancing. After step 4, the next call records the Ranking feature
 * through TutorialManager.UpdateTutorialFeatureStatus and destroys the object.
 */
using DG.Tweening;
using UnityEngine;

public class TutorialRanking : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        maxStep = 5;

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
            // The feature status is updated before Destroy and only on this finishing path. A run
            // that never reaches the sixth call does not record it.
            Singleton<TutorialManager>.Instance.UpdateTutorialFeatureStatus(TutorialManager.TutorialFeature.Ranking);
            Destroy(gameObject);
            return;
        }

        var tutorialManager = Singleton<TutorialManager>.Instance;

        switch (currentStep)
        {
            case 0:
                SetDelayImageNoticeBox(Vector2.zero);
                SetButtonPanelActive(true);

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_1"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_nextstep1"));
                // Step 0 places the panel directly at (220, -229) and activates it. Steps 1 and 2
                // tween it up to (222, -5) and back down to (222, -229).
                _talkingPanel.transform.localPosition = new Vector3(220f, -229f, 0f);
                _talkingPanel.gameObject.SetActive(true);
                break;

            case 1:
                // The two boxes share x = -20 and a width of 950. The first is 95 tall at y =
                // -258, and the second is 320 tall at y = -64.
                SetNoticeBoxPosition(new Vector2(-20f, -258f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(950f, 95f));

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_2"), 
                    tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_nextstep2"));
                _talkingPanel.transform.DOLocalMove(new Vector2(222f, -5f), 0.2f);
                break;

            case 2:
                SetNoticeBoxPosition(new Vector2(-20f, -64f), 0.5f, 0.5f, 0.5f, 0.5f);
                SetDelayImageNoticeBox(new Vector2(950f, 320f));

                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_3"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_nextstep3"));
                _talkingPanel.transform.DOLocalMove(new Vector2(222f, -229f), 0.2f);
                break;

            case 3:
                // Steps 3 and 4 change only the text, leaving the box and panel as step 2 set
                // them.
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_4"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_nextstep4"));
                break;

            case 4:
                _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_5"),
                    tutorialManager.GetTutorialLocalizeText("Tutorial_ranking_nextstep5"));
                break;
        }

        currentStep++;
    }
}
