/*
 * Walks the player through cooking at a facility in five screens, moving the camera to a fixed
 * spot and pointing the notice box at the facility's on-screen position. Start looks the facility
 * up by object name, then the shared step machine runs step 0. That step starts a camera tween
 * whose completion callback, OnComplete, places the box once the camera has stopped. Steps 0, 1
 * and 4 set TutorialManager's needBlockInput, and step 4 also asks the manager to create the
 * facility collect item.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TutorialFacility : TutorialPanel
{
    private FacilityDecoration _facilityDecoration;

    /// <summary>
    /// Converts a point 35 units above the facility's main object to an offset from the canvas
    /// centre: viewport coordinates (0 to 1) times the canvas size, minus half that size. Example:
    /// viewport (0.75, 0.5) on a 1280 by 720 canvas gives (960 - 640, 360 - 360) = (320, 0). This
    /// matches the box only while its anchors are centred, as SetNoticeBoxPosition's defaults make
    /// them, and it returns zero when no facility is set.
    /// </summary>
    private Vector2 _facilityTargetPosition
    {
        get
        {
            if( _facilityDecoration != null )
            {
                Vector3 targetPos = _facilityDecoration.mainIsoObj.transform.transform.position + new Vector3( 0f, 35f, 0f );
                Vector2 ViewportPosition = Camera.main.WorldToViewportPoint( targetPos );

                Vector2 worldObject_ScreenPosition =
                    new Vector2(
                        ( ( ViewportPosition.x * Singleton< TutorialManager >.Instance.rtCanvas.sizeDelta.x ) - ( Singleton< TutorialManager >.Instance.rtCanvas.sizeDelta.x * 0.5f ) ),
                        ( ( ViewportPosition.y * Singleton< TutorialManager >.Instance.rtCanvas.sizeDelta.y ) - ( Singleton< TutorialManager >.Instance.rtCanvas.sizeDelta.y * 0.5f ) ) );

                return worldObject_ScreenPosition;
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
        maxStep = 6;

        if ( _facilityDecoration == null)
        {
            // Requires an object named exactly Facility_2(Clone), carrying FacilityDecoration, to
            // exist when Start runs.
            _facilityDecoration = GameObject.Find("Facility_2(Clone)").GetComponent<FacilityDecoration>();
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

        if( _talkingPanel.isUpdateText == false )
        {
            if( currentStep == maxStep )
            {
                Destroy( gameObject );
            }
            else
            {
                Camera mainCamera = Camera.main;
                TutorialManager tutorialManager = Singleton< TutorialManager >.Instance;

                switch( currentStep )
                {
                    case 0:
                        SetDelayImageNoticeBox( Vector2.zero );
                        // The box is sized to zero above and only placed by OnComplete after this
                        // 0.5 second move, so the facility's screen position is read with the
                        // camera at its final spot.
                        mainCamera.transform.DOMove( new Vector3( -24f, 113f, -200f ), 0.5f ).OnComplete( OnComplete );
                        tutorialManager.needBlockInput = true;

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( Singleton< TutorialManager >.Instance.GetTutorialLocalizeText( "Tutorial_cook_1" ), Singleton< TutorialManager >.Instance.GetTutorialLocalizeText( "Tutorial_cook_nextstep1" ) );
                        _talkingPanel.transform.localPosition = new Vector3( 200, -195, 0 );
                        _talkingPanel.gameObject.SetActive( true );
                        break;
                    case 1:
                        // Anchors the box at bottom centre, so (-340, 150) is measured from the
                        // bottom middle of its parent; step 2's default call puts the anchors back
                        // at the centre.
                        SetNoticeBoxPosition( new Vector2( -340f, 150f ), 0.5f, 0f, 0.5f, 0f );
                        SetDelayImageNoticeBox( new Vector2( 190f, 85f ) );

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_2" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_nextstep2" ) );
                        _talkingPanel.transform.DOLocalMove( new Vector2( 180, -195f ), 0.2f );
                        tutorialManager.needBlockInput = false;
                        break;
                    case 2:
                        SetNoticeBoxPosition( new Vector2( 390f, 150f ) );
                        SetDelayImageNoticeBox( new Vector2( 155f, 155f ) );

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_3" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_nextstep3" ) );
                        break;
                    case 3:
                        SetNoticeBoxPosition( new Vector2( -86f, -107f ) );
                        SetDelayImageNoticeBox( new Vector2( 240f, 80f ) );

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_4" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_nextstep4" ) );
                        _talkingPanel.transform.DOLocalMove( new Vector2( 285, -235f ), 0.2f );
                        // As the last sibling, this panel is drawn above the other children of its
                        // parent.
                        transform.SetAsLastSibling();
                        break;
                    case 4:
                        SetNoticeBoxPosition( _facilityTargetPosition );
                        SetDelayImageNoticeBox( new Vector2( 130f, 190f ) );

                        SetButtonPanelActive( false );
                        _talkingPanel.InputText( tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_5" ), tutorialManager.GetTutorialLocalizeText( "Tutorial_cook_nextstep5" ) );
                        _talkingPanel.transform.DOLocalMove( new Vector2( 0f, -195f ), 0.2f );
                        tutorialManager.TutorialCreateFacilityCollectItem();
                        tutorialManager.needBlockInput = true;
                        break;
                    // Step 5 has no case, so that call only moves currentStep to 6 and leaves step
                    // 4's screen in place; the following call destroys the panel.
                    default:
                        break;
                }

                currentStep++;
            }
        }
    }

    public void OnComplete()
    {
        SetNoticeBoxPosition( _facilityTargetPosition );
        SetDelayImageNoticeBox( new Vector2( 130f, 140f ) );
    }
}
