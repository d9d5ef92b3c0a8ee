/*
 * Drives an eight-step supplier tutorial on top of TutorialPanel's step counter, talking panel and
 * notice-box helpers. Start finds the supplier decoration and sets maxStep. Each TutorialNext call
 * that finds the talking panel's text finished runs the setup for currentStep and advances it; the
 * call after step 7 destroys the panel. Steps 1 and 7 pan the main camera with DOTween and, when
 * the pan ends, place the notice box over a world object projected into canvas coordinates by the
 * two target-position properties. Step 6 has TutorialManager create the supplier unit that step 7
 * points at.
 */
using UnityEngine;
using DG.Tweening;

public class TutorialSupplier : TutorialPanel
{
    private SupplierDecoration _supplierDecoration;

    public TutorialSupplier()
    {
    }

    /// <summary>
    /// Projects a point offset from the supplier decoration into canvas space, with the origin at
    /// the canvas centre. The 0..1 viewport value is scaled by the canvas size and shifted by half,
    /// so on a canvas 1280 wide a viewport x of 0.75 gives 960 - 640 = 320. Returns Vector2.zero
    /// when no decoration was found.
    /// </summary>
    private Vector2 _supplierDecoTargetPosition
    {
        get 
        { 
            if (_supplierDecoration != null){
                Vector3 pos = _supplierDecoration.mainIsoObj.transform.position + new Vector3(10f, 50f, 0f);
                Vector2 vp = Camera.main.WorldToViewportPoint(pos);
                float x = vp.x * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x * 0.5f;
                float y = vp.y * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y * 0.5f;

                return new Vector2(x, y);
            }

            return Vector2.zero;
        }
    }

    /// <summary>
    /// Uses the same projection for the tutorial supplier unit with a smaller offset. It only gives
    /// a non-zero result once step 6 has called TutorialCreateSupplierUnit.
    /// </summary>
    private Vector2 _supplierUnitTargetPosition
    {
        get 
        { 
            if (Singleton<TutorialManager>.Instance.GetTutorialSupplierUnit() != null){
                Vector3 pos = Singleton<TutorialManager>.Instance.GetTutorialSupplierUnit().mainIsoObj.transform.position + new Vector3(0f, 45f, 0f);
                Vector2 vp = Camera.main.WorldToViewportPoint(pos);
                float x = vp.x * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.x * 0.5f;
                float y = vp.y * Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y - Singleton<TutorialManager>.Instance.rtCanvas.sizeDelta.y * 0.5f;

                return new Vector2(x, y);
            }

            return Vector2.zero;
        }
    }

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        // Eight steps, run as cases 0 to 7. The value is assigned before base.Start runs.
        maxStep = 8;

        // Prefers the decoration held by the main scene's map controller. Without a main scene it
        // searches the scene for an object named Supplier(Clone), and GetComponent on a null
        // result throws if that object is absent.
        if (_supplierDecoration == null)
        {
            if (Singleton<TutorialManager>.Instance.mainScene != null)
            {
                _supplierDecoration = Singleton<TutorialManager>.Instance.mainScene.mapController.supplierDecoration;
            }
            else
            {
                _supplierDecoration = GameObject.Find("Supplier(Clone)").GetComponent<SupplierDecoration>();
            }
        }

        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();
    }

    public override void TutorialNext()
    {
        // After the base call, the step logic is skipped while the talking panel reports
        // isUpdateText, so such a call does not advance currentStep.
        base.TutorialNext();

        if (!_talkingPanel.isUpdateText)
        {
            if (currentStep == maxStep)
            {
                // Reached on the call after step 7 has run, when currentStep equals maxStep.
                GameObject.Destroy(this.gameObject);
            }
            else
            {
                Camera mainCam = Camera.main;
                TutorialManager tutorialManager = Singleton<TutorialManager>.Instance;
                switch (currentStep)
                {
                    case 0:
                    {
                        SetDelayImageNoticeBox(Vector2.zero, Vector2.zero, 0.2f);
                        SetButtonPanelActive(true);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_1"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep1"));
                        _talkingPanel.transform.localPosition = new Vector3(0f, -195f, 0f);
                        _talkingPanel.gameObject.SetActive(true);
                    }
                        break;
                    case 1:
                    {
                        SetDelayImageNoticeBox(Vector2.zero, Vector2.zero, 0.2f);
                        // The property is read inside the tween's completion callback, so the
                        // projection uses the camera's final position rather than its position
                        // when the pan began.
                        mainCam.transform.DOMove(new Vector3(32f, 82f, -200f), 0.5f).OnComplete( () => { OnComplete(_supplierDecoTargetPosition, new Vector2(180f, 180f)); });
                        SetButtonPanelActive(false);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_2"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep2"));
                        _talkingPanel.transform.DOLocalMove(new Vector2(200f, -195f), 0.2f);
                        // Set for the pan and highlight, and cleared again in step 2.
                        tutorialManager.needBlockInput = true;
                    }
                        break;
                    case 2:
                    {
                        SetNoticeBoxPosition(new Vector2(-78f, 203f), 0.5f, 0.5f, 0.5f, 0.5f);
                        SetDelayImageNoticeBox(new Vector2(225f, 110f), Vector2.zero, 0.2f);
                        SetButtonPanelActive(false);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_3"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep3"));
                        tutorialManager.needBlockInput = false;
                    }
                        break;
                    case 3:
                    {
                        SetNoticeBoxPosition(new Vector2(-308f, -233f), 0.5f, 0.5f, 0.5f, 0.5f);
                        SetDelayImageNoticeBox(new Vector2(210f, 110f), Vector2.zero, 0.2f);
                        SetButtonPanelActive(false);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_4"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep4"));
                    }
                        break;
                    case 4:
                    {
                        SetNoticeBoxPosition(new Vector2(390f, 150f), 0.5f, 0.5f, 0.5f, 0.5f);
                        SetDelayImageNoticeBox(new Vector2(155f, 155f), Vector2.zero, 0.2f);
                        SetButtonPanelActive(false);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_5"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep5"));
                        _talkingPanel.transform.DOLocalMove(new Vector2(0f, -195f), 0.2f);
                    }
                        break;
                    case 5:
                    {
                        SetNoticeBoxPosition(new Vector2(-86f, -107f), 0.5f, 0.5f, 0.5f, 0.5f);
                        SetDelayImageNoticeBox(new Vector2(240f, 80f), Vector2.zero, 0.2f);
                        SetButtonPanelActive(false);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_6"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep6"));
                        _talkingPanel.transform.DOLocalMove(new Vector2(285f, -235f), 0.2f);
                        // Moves this panel to the end of its parent's child list, so it draws over
                        // its siblings from here on.
                        this.transform.SetAsLastSibling();
                    }
                        break;
                    case 6:
                    {
                        SetDelayImageNoticeBox(Vector2.zero, Vector2.zero, 0.2f);
                        SetButtonPanelActive(true);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_7"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep7"));
                        _talkingPanel.transform.DOLocalMove(new Vector2(0f, -195f), 0.2f);
                        // Creates the unit that the next step pans to and highlights through
                        // _supplierUnitTargetPosition.
                        tutorialManager.TutorialCreateSupplierUnit();
                    }
                        break;
                    case 7:
                    {
                        SetDelayImageNoticeBox(Vector2.zero, Vector2.zero, 0.2f);
                        // Works like step 1 but aims at the new supplier unit with a 120 by 180
                        // box. needBlockInput stays true, since the only later call destroys the
                        // panel.
                        mainCam.transform.DOMove(new Vector3(45f, 23f, -200f), 0.5f).OnComplete( () => { OnComplete(_supplierUnitTargetPosition, new Vector2(120f, 180f)); });
                        SetButtonPanelActive(false);
                        _talkingPanel.InputText(tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_8"), tutorialManager.GetTutorialLocalizeText("Tutorial_supplier_nextstep8"));
                        tutorialManager.needBlockInput = true;
                    }
                        break;
                    default:
                        break;
                }

                // Advances after every case, so each step runs once and in order.
                currentStep += 1;
            }   
        }
    }

    /// <summary>
    /// Tween completion handler that moves the notice box to targetPos and sizes it, using the same
    /// helpers the fixed-position steps use.
    /// </summary>
    public void OnComplete(Vector2 targetPos, Vector2 size)
    {
        SetNoticeBoxPosition(targetPos, 0.5f, 0.5f, 0.5f, 0.5f);
        SetDelayImageNoticeBox(size, Vector2.zero, 0.2f);
    }
}
