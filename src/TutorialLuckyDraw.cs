/*
 * Guides the player through the lucky draw in eleven screens on the shared TutorialPanel step
 * machine. Steps 0 to 5 show only dialogue, with no notice box and a panel that stays clickable.
 * Steps 6 to 8 point the box at fixed spots and let the panel stop taking taps once the text ends.
 * Step 9 hides both the box and the talking panel, and step 10 shows them again with a last
 * message; the call after that finds currentStep equal to maxStep and destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TutorialLuckyDraw : TutorialPanel
{
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        // Eleven steps, cases 0 to 10. Start runs case 0, ten more advancing calls show the rest,
        // and the twelfth call in all ends the tutorial.
        maxStep = 11;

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
                        // A zero size collapses the box at once and keeps the arrow off, so these
                        // opening screens point at nothing.
                        SetDelayImageNoticeBox( Vector2.zero );
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_1" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep1" ) );
                        _talkingPanel.transform.localPosition = new Vector3( 0, -195, 0 );
                        _talkingPanel.gameObject.SetActive( true );
                        break;
                    case 1:
                        SetDelayImageNoticeBox( Vector2.zero );
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_2" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep2" ) );
                        break;
                    case 2:
                        SetDelayImageNoticeBox( Vector2.zero );
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_3" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep3" ) );
                        break;
                    case 3:
                        SetDelayImageNoticeBox( Vector2.zero );
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_4" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep4" ) );
                        break;
                    case 4:
                        SetDelayImageNoticeBox( Vector2.zero );
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_5" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep5" ) );
                        break;
                    case 5:
                        SetDelayImageNoticeBox( Vector2.zero );
                        SetButtonPanelActive( true );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_6" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep6" ) );
                        break;
                    case 6:
                        // Anchors the box at bottom centre: (110, 58) is an offset from the bottom
                        // middle of the parent.
                        SetNoticeBoxPosition( new Vector2( 110, 58 ), 0.5f, 0f, 0.5f, 0f );
                        SetDelayImageNoticeBox( new Vector2( 150f, 150f ) );
                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_7" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep7" ) );
                        _talkingPanel.transform.DOLocalMove( new Vector2( 0, -30 ), 0.2f );
                        break;
                    case 7:
                        // The default anchors are centred again, so (89, -240) is measured from
                        // the parent's middle, not from step 6's bottom-centre anchor.
                        SetNoticeBoxPosition( new Vector2( 89, -240 ) );
                        SetDelayImageNoticeBox( new Vector2( 235f, 115f ) );
                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_8" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep8" ) );
                        break;
                    case 8:
                        SetNoticeBoxPosition( new Vector2( -86, -120 ) );
                        SetDelayImageNoticeBox( new Vector2( 257f, 84f ) );
                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_9" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep9" ) );
                        _talkingPanel.transform.DOLocalMove( new Vector2( 0, 155f ), 0.2f );
                        // Moves this panel to the end of its parent's children so it is drawn
                        // above its siblings.
                        transform.SetAsLastSibling();
                        break;
                    case 9:
                        // Writes no text and leaves the button alone, so the button state from
                        // step 8 carries over while both the box and the talking panel are hidden.
                        SetDelayImageNoticeBox( Vector2.zero );
                        _imageNoticeBox.gameObject.SetActive( false );
                        _talkingPanel.gameObject.SetActive( false );
                        break;
                    case 10:
                        // Restores bottom-centre anchors; the box is reactivated while its size
                        // tween runs, and the talking panel gets its text and slide to (0, 55)
                        // before being made active again.
                        SetNoticeBoxPosition( new Vector2( 0, 67 ), 0.5f, 0f, 0.5f, 0f );
                        SetDelayImageNoticeBox( new Vector2( 205f, 100f ) );
                        _imageNoticeBox.gameObject.SetActive( true );
                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_10" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_gacha_nextstep10" ) );
                        _talkingPanel.transform.DOLocalMove( new Vector2( 0, 55 ), 0.2f );
                        _talkingPanel.gameObject.SetActive( true );
                        break;
                    // Not reached in step order, because a currentStep of 11 is caught by the
                    // maxStep check above; a negative step passed to TutorialSetStep lands here
                    // and only increments.
                    default:
                        break;
                }

                currentStep++;
            }
        }
    }
}
