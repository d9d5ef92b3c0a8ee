/*
 * Base step machine for the tutorial panels. Awake wires the talking panel, the notice box and its
 * arrow, and Start runs the first step through TutorialNext. Subclasses set maxStep and advance
 * currentStep after the base call, which calls SkipText while text is still updating. A step can
 * tell this object's button to stop taking taps once the current text ends, through the callback
 * the talking panel raises.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class TutorialPanel : MonoBehaviour
{
    protected CanvasScaler _canvasScaler;
    protected RectTransform _rtCanvas;
    protected Button _buttonPanel;
    protected TalkingPanel _talkingPanel;
    protected Image _imageNoticeBox;
    protected Image _imageArrow;
    protected int currentStep = 0;
    protected int maxStep = 0;

    protected bool _needButtonPanelInactive;

    protected virtual void Awake()
    {
        _canvasScaler = GameObject.Find( "Canvas" ).GetComponent<CanvasScaler>();
        _rtCanvas = GameObject.Find( "Canvas" ).GetComponent<RectTransform>();

        _buttonPanel = GetComponent<Button>();

        _talkingPanel = transform.Find( "TalkingPanel" ).GetComponent<TalkingPanel>();
        _talkingPanel.updateTextEndCallback = OnUpdateTextEndCallback;

        _imageNoticeBox = transform.Find( "NoticeBox" ).GetComponent<Image>();
        _imageArrow = transform.Find( "NoticeBox/ImageArrow" ).GetComponent<Image>();

        // Pulses the box between 1.1 and 1.0 scale, half a second each way, forever;
        // SetUpdate(true) keeps it running when Time.timeScale is zero.
        DOTween.Sequence().
            Append( _imageNoticeBox.rectTransform.DOScale( new Vector3( 1.1f, 1.1f, 1.1f ), 0.5f ) ).
            Append( _imageNoticeBox.rectTransform.DOScale( new Vector3( 1.0f, 1.0f, 1.0f ), 0.5f ) ).
            SetUpdate( true ).
            SetLoops( -1 );
    }

    protected virtual void Start()
    {
        if( _talkingPanel != null )
        {
            TutorialNext();
        }
    }

    protected virtual void Update()
    {
    }

    public virtual void TutorialNext()
    {
        if( _talkingPanel.isUpdateText )
        {
            _talkingPanel.SkipText();
        }
    }

    public virtual void TutorialSetStep( int step )
    {
        // A step equal to maxStep makes a subclass's TutorialNext end the tutorial at once.
        if( step <= maxStep )
        {
            currentStep = step;
            TutorialNext();
        }
    }

    public virtual void SetNoticeBoxPosition( Vector2 position, float anchorMaxX = 0.5f, float anchorMaxY = 0.5f, float anchorMinX = 0.5f, float anchorMinY = 0.5f )
    {
        if( _imageNoticeBox != null )
        {
            _imageNoticeBox.rectTransform.anchoredPosition = position;
            _imageNoticeBox.rectTransform.anchorMax = new Vector2( anchorMaxX, anchorMaxY );
            _imageNoticeBox.rectTransform.anchorMin = new Vector2( anchorMinX, anchorMinY );
        }
    }

    public virtual int CurrentStep()
    {
        return currentStep;
    }

    protected void SetDelayImageNoticeBox( Vector2 endSize, Vector2 startSize = default( Vector2 ), float delayTime = 0.2f )
    {
        _imageArrow.gameObject.SetActive( false );

        // With a non-zero target, the box snaps to startSize, fades to full alpha over delayTime,
        // grows to endSize over delayTime and then shows the arrow; with the defaults that is 0.4
        // seconds from zero size. A zero target sets the size at once and leaves the arrow hidden.
        if( endSize != Vector2.zero )
        {
            DOTween.Sequence()
                .Append( _imageNoticeBox.rectTransform.DOSizeDelta( startSize, 0f ) )
                .Append( _imageNoticeBox.DOFade( 1.0f, delayTime ) )
                .Append( _imageNoticeBox.rectTransform.DOSizeDelta( endSize, delayTime ) )
                .AppendCallback( () =>
                {
                    _imageArrow.gameObject.SetActive( true );
                } );
        }
        else
        {
            _imageNoticeBox.rectTransform.sizeDelta = endSize;
        }
    }

    protected void SetButtonPanelActive( bool active )
    {
        // The button is enabled right away; passing false only queues the disable for when the
        // text finishes, so it still takes taps while text is updating.
        _buttonPanel.interactable = true;
        _buttonPanel.image.raycastTarget = true;

        _needButtonPanelInactive = !active;
    }

    public void OnUpdateTextEndCallback()
    {
        if( _needButtonPanelInactive )
        {
            // With raycastTarget off, taps pass through to the UI beneath the panel.
            _buttonPanel.interactable = false;
            _buttonPanel.image.raycastTarget = false;

            _needButtonPanelInactive = false;
        }
    }
}
