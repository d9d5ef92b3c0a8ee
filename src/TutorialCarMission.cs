/*
 * Runs a two-screen dialogue tutorial on the shared TutorialPanel step machine. Start runs step 0,
 * and each later TutorialNext call that finds no text still updating shows the next screen. Once
 * currentStep reaches maxStep, that call instead records the CarMission feature as done and
 * destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TutorialCarMission : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // Must be set before base.Start, which runs the first step; left at 0, that first call
        // would already equal maxStep and end the tutorial at once.
        maxStep = 2;

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public override void TutorialNext()
    {
        base.TutorialNext();

        if( _talkingPanel.isUpdateText == false )
        {
            if( currentStep == maxStep )
            {
                // Reached on the third advancing call: steps 0 and 1 each add one, so currentStep
                // is 2 here.
                Singleton< TutorialManager >.Instance.UpdateTutorialFeatureStatus( TutorialManager.TutorialFeature.CarMission );
                Destroy( gameObject );
            }
            else
            {
                TutorialManager tutorialManager = Singleton< TutorialManager >.Instance;

                switch( currentStep )
                {
                    case 0:
                        SetDelayImageNoticeBox( Vector2.zero );
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_foodtruck_1" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_foodtruck_nextstep1" ) );
                        _talkingPanel.transform.localPosition = new Vector3( 220, -229, 0 );
                        _talkingPanel.gameObject.SetActive( true );
                        break;
                    case 1:
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_foodtruck_2" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_foodtruck_nextstep2" ) );
                        break;
                    default:
                        break;
                }
                
                currentStep++;
            }
        }
    }
}
