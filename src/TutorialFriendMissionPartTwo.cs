/*
 * Continues the friend mission tutorial over four screens on the shared TutorialPanel step
 * machine. Start runs step 0, which anchors the notice box at bottom centre and lets the panel
 * stop taking taps after its text ends. When the call after step 3 finds currentStep equal to
 * maxStep, it records FriendMissionPartTwo as done with TutorialManager and then destroys the
 * panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TutorialFriendMissionPartTwo : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // Four screens, cases 0 to 3; the fifth advancing call ends the tutorial.
        maxStep = 4;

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
                Singleton< TutorialManager >.Instance.UpdateTutorialFeatureStatus( TutorialManager.TutorialFeature.FriendMissionPartTwo );
                Destroy( gameObject );
            }
            else
            {
                TutorialManager tutorialManager = Singleton< TutorialManager >.Instance;

                switch( currentStep )
                {
                    case 0:
                        SetNoticeBoxPosition( new Vector2( -485f, 70f ), 0.5f, 0f, 0.5f, 0f );
                        SetDelayImageNoticeBox( new Vector2( 150f, 150f ) );

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_4" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_nextstep4" ) );
                        _talkingPanel.transform.localPosition = new Vector3( 220, -229, 0 );
                        _talkingPanel.gameObject.SetActive( true );
                        break;
                    case 1:
                        // This call uses the default anchors and so moves them back to the centre;
                        // (0, -27) is then an offset from the parent's middle, not from step 0's
                        // bottom-centre anchor.
                        SetNoticeBoxPosition( new Vector2( 0f, -27f ) );
                        SetDelayImageNoticeBox( new Vector2( 760f, 365f ) );

                        // Clears the pending disable queued by step 0, so the panel stays
                        // clickable after this text ends; steps 2 and 3 change only the text and
                        // keep this state.
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_5" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_nextstep5" ) );
                        break;
                    case 2:
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_6" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_nextstep6" ) );
                        break;
                    case 3:
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_7" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_friendmission_nextstep7" ) );
                        break;
                    default:
                        break;
                }

                currentStep++;
            }
        }
    }
}
