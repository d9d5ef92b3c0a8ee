/*
 * Shows the first three screens of the friend mission tutorial through the shared TutorialPanel
 * step machine. Start runs step 0, and each later advancing TutorialNext call shows the next
 * screen. The call after step 2 finds currentStep equal to maxStep and destroys the panel without
 * recording any feature status.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TutorialFriendMissionPartOne : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        maxStep = 3;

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
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_1" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_nextstep1" ) );
                        _talkingPanel.transform.localPosition = new Vector3( 220, -229, 0 );
                        _talkingPanel.gameObject.SetActive( true );
                        break;
                    case 1:
                        // Bottom-centre anchors make (-255, 105) an offset from the bottom middle
                        // of the parent. With SetButtonPanelActive(false) below, the panel stops
                        // taking taps once this text finishes.
                        SetNoticeBoxPosition( new Vector2( -255f, 105f ), 0.5f, 0f, 0.5f, 0f );
                        SetDelayImageNoticeBox( new Vector2( 180f, 205f ) );

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_2" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_nextstep2" ) );
                        break;
                    case 2:
                        // Only the text changes here, so the box and the button state set by step
                        // 1 carry over.
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_3" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_nextstep3" ) );
                        break;
                    default:
                        break;
                }

                currentStep++;
            }
        }
    }
}
