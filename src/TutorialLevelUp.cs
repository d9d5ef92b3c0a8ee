/*
 * Runs a two-screen level-up tutorial on the shared TutorialPanel step machine. Start runs step 0
 * with a centred notice box and a clickable panel. Step 1 moves the box and lets the panel stop
 * taking taps after its text ends, and the next advancing call finds currentStep equal to maxStep
 * and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TutorialLevelUp : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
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
                Destroy( gameObject );
            }
            else
            {
                TutorialManager tutorialManager = Singleton< TutorialManager >.Instance;

                switch( currentStep )
                {
                    case 0:
                        SetNoticeBoxPosition( new Vector2( 0f, -25f ) );
                        SetDelayImageNoticeBox( new Vector2( 445f, 260f ) );

                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_levelup_1" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_levelup_nextstep1" ) );
                        _talkingPanel.transform.localPosition = new Vector3( 222, -228, 0 );
                        _talkingPanel.gameObject.SetActive( true );
                        break;
                    case 1:
                        // Default anchors are centred, so (122, -215) is right of and below the
                        // parent's middle.
                        SetNoticeBoxPosition( new Vector2( 122, -215 ) );
                        SetDelayImageNoticeBox( new Vector2( 200f, 120f ) );

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_levelup_2" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_levelup_nextstep2" ) );
                        // Tweened over 0.2 seconds from (222, -228), where step 0 placed it, up to
                        // (222, 47).
                        _talkingPanel.transform.DOLocalMove( new Vector2( 222f, 47f ), 0.2f );
                        break;
                    default:
                        break;
                }

                currentStep++;
            }
        }
    }
}
