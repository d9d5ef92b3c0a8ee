/*
 * Drives one scripted tutorial sequence of 25 steps on top of TutorialPanel. Each TutorialNext
 * call, once the shared talking panel has finished typing, applies the layout for currentStep and
 * then increments it; the call after step 24 destroys the tutorial object. Steps resize and move
 * the inherited _imageNoticeBox highlight, some sliding it in with DOTween From tweens. They also
 * switch the talking panel and the CanvasGroup's raycast blocking, so clicks either reach the
 * tutorial or pass through to the UI underneath.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins;

public class TutorialExample : TutorialPanel{
    /// <summary>
    /// CanvasGroup on the same object; several steps toggle its blocksRaycasts.
    /// </summary>
    CanvasGroup _canvasGroup;
    protected override void Awake() {
        base.Awake();
        _canvasGroup = GetComponent<CanvasGroup>();
    }
    protected override void Start()
    {
        // maxStep is assigned before base.Start so the value is already in place while the base
        // Start runs.
        maxStep = 25;
        base.Start();
    }
    protected override void Update() {
        base.Update();
    }
    public override void TutorialNext()
    {
        base.TutorialNext();
        Debug.Log("12345");
        // While the text is still typing, nothing below runs and currentStep is unchanged, so the
        // same step is applied on a later call.
        if (_talkingPanel.isUpdateText == false) {
            // Steps 0 to 24 are the cases below; after case 24 the increment makes currentStep 25,
            // so the following call destroys the tutorial.
            if (currentStep == maxStep) {
                Destroy(this.gameObject);
            }
            else{
                switch (currentStep)
                {
                    case 0:
                        // Typing an empty message ends on the next tick: lenght goes to 1, is
                        // clamped back to 0, updateTextEndCallback fires and the next-step prompt
                        // is shown.
                        _talkingPanel.InputText(string.Empty,string.Empty);
                        break;
                    case 1:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100f,100f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-255f,-420f);
                        // With blocksRaycasts off the tutorial no longer catches clicks, so the
                        // player can press the highlighted control beneath; the talking panel is
                        // hidden for these steps.
                        _canvasGroup.blocksRaycasts = false;
                        _talkingPanel.gameObject.SetActive(false);
                        break;
                    case 2:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(240f,100f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-187f,-135f);
                        // From() starts the box at (453,-135) and slides it 640 units left to the
                        // position set above over 0.5 s; the other slide-ins use the same 640-unit
                        // offset, e.g. step 12 goes from -767 to -127.
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(453f,-135f), 0.5f).From();
                        break;
                    case 3:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(520f , 110f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0f,0f);
                        // SetDelay(0.5f) holds this slide for half a second before it plays.
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(640f,0f), 0.5f).From().SetDelay(0.5f);
                        break;
                    case 4:
                        _talkingPanel.gameObject.SetActive(true);
                        // A zero sizeDelta collapses the highlight box, and raycasts are blocked
                        // again so input goes to the tutorial while the talking panel is back.
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(0f,0f);
                        _canvasGroup.blocksRaycasts = true;
                        break;
                    case 5:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360f,360f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-125f,25f);
                        break;
                    // Steps 6 to 8 change no layout; they still run base.TutorialNext and advance
                    // the counter.
                    case 6:
                        break;
                    case 7:
                        break;
                    case 8:
                        break;
                    case 9:
                        // From here to step 24 no case reactivates the talking panel or turns
                        // raycast blocking back on.
                        _talkingPanel.gameObject.SetActive(false);
                        _canvasGroup.blocksRaycasts = false;
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100f,100f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-127f,153f);
                        break;
                    // Steps 10 to 21 repeat a three-step pattern: this slide-in box at (-250,160),
                    // then a 360-wide bar near the centre, then a 100x100 box that slides in from
                    // the left at a position that differs per round (steps 12, 15, 18, 21).
                    case 10:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110f,110f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250f,160f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390,160), 0.5f).From();
                        break;
                    case 11:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360f,85f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0f,-27f);
                        break;
                    case 12:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100f,100f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-127f,22f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-767,22), 0.5f).From();
                        break;
                    case 13:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110f,110f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250f,160f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390,160), 0.5f).From();
                        break;
                    case 14:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360f,85f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0f,-20f);
                        break;
                    case 15:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100f,100f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-263f,20f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-903,20), 0.5f).From();
                        break;
                    case 16:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110f,110f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250f,160f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390,160), 0.5f).From();
                        break;
                    case 17:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360f,85f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0f,-27f);
                        break;
                    case 18:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100f,100f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(5f,21f);
                        // This slide also starts 11 units higher (y 32 against 21), so the box
                        // drifts down slightly as it moves.
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-634,32), 0.5f).From();
                        break;
                    case 19:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110f,110f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250f,160f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390,160), 0.5f).From();
                        break;
                    case 20:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360f,85f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0f,-27f);
                        break;
                    case 21:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(100f,100f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-127f,-106f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-767,-106), 0.5f).From();
                        break;
                    case 22:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(110f,110f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(-250f,160f);
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(390,160), 0.5f).From();
                        break;
                    case 23:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(360f,85f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(0f,-27f);
                        break;
                    case 24:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(240f,175f);
                        _imageNoticeBox.rectTransform.anchoredPosition = new Vector2(185f,60f);
                        // The last highlight slides in from the left by 640 units; the call after
                        // this one destroys the tutorial.
                        _imageNoticeBox.rectTransform.DOAnchorPos(new Vector2(-455f,60f), 0.5f).From();
                        break;
                    // Any currentStep outside 0 to 24 that is not 25 only collapses the highlight
                    // box, and the counter still advances below.
                    default:
                        _imageNoticeBox.rectTransform.sizeDelta = new Vector2(0f,0f);
                        break;
                }
                currentStep ++;
            }
        }
    }
}
