/*
 * Generic UI icon cell. Awake caches child parts found by name: the icon image, amount text,
 * rarity stars, name, tick, selection frame, help marker and new badge. The setters below show,
 * hide or fill those parts. Pointer click, enter and exit events go to optional callbacks that
 * receive the icon itself. Assigning iconData swaps in that data's sprite, which IconData loads on
 * first access. The setters assume Awake has run.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

[RequireComponent(typeof(RectTransform))]
public class IconBase : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    protected RectTransform _rt;
    protected Image _imageBg;
    protected Image _imageIcon;
    protected CanvasGroup _canvasGroup;

    protected IconData _iconData;
    public virtual IconData iconData
    {
        get
        {
            return _iconData;
        }
        set
        {
            _iconData = value;
            // Exceptions while the sprite is read, such as from a null value, are logged rather
            // than thrown, so the data is stored but the old sprite stays visible.
            try{
                _imageIcon.sprite = _iconData.spriteIcon;
            }catch(Exception e){
                Debug.Log(e.Message);
            }
        }
    }

    protected Text _textAmount; //顯示物品數量
    protected Transform _tRarity; //稀有度
    protected Transform _tTick; //完成任務
    protected Image _imageSelected; //當物品為選取狀態
    protected Text _textName; //顯示物品名稱

    protected Image _imageHelp; //顯示是狀態需要help(反向)

    protected GameObject _newGo; //顯示物品是否為new新物品！

    public bool needBackground{
        set{
            _imageBg.enabled = value;
        }
    }

    public Sprite sprite{
        get{
            // The null checks let sprite be used before Awake has cached the icon image.
            if(_imageIcon != null){
                return _imageIcon.sprite;
            }
            return null;
        }
        set{
            if(_imageIcon != null){
                _imageIcon.sprite = value;
            }
        }
    }

    protected LayoutElement _layoutElemet;

    public bool selected{
        set{
            // These setters toggle the whole child GameObject, not just its component.
            _imageSelected.gameObject.SetActive(value);
        }
    }
    public bool completed{
        set{
            _tTick.gameObject.SetActive(value);
        }
    }
    public bool blockRaycast{
        set{
            _canvasGroup.blocksRaycasts = value;
        }
    }
    public bool help{
        set{
            _imageHelp.gameObject.SetActive(value);
        }
    }
    public bool isNew{
        set{
            _newGo.SetActive(value);
        }
    }

    public System.Action<IconBase> clickCallback;
    public System.Action<IconBase> enterCallback;
    public System.Action<IconBase> exitCallback;

	protected virtual void Awake()
	{
        _rt = GetComponent<RectTransform>();

        _imageBg = transform.GetComponent<Image>();
        _imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
        _textAmount = transform.Find("TextAmount").GetComponent<Text>();
        _tRarity = transform.Find("HLayoutRarity");
        _textName = transform.Find("TextName").GetComponent<Text>();
        _tTick = transform.Find("TickContent");
        _imageSelected = transform.Find("ImageSelected").GetComponent<Image>();
        _imageHelp = transform.Find("ImageHelp").GetComponent<Image>();


        // A CanvasGroup is added when none exists, so blockRaycast always has a target.
        _canvasGroup = GetComponent<CanvasGroup>();
        if(_canvasGroup == null){
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        // The LayoutElement is optional; SetSize does nothing without it.
        _layoutElemet = GetComponent<LayoutElement>();
        _newGo = transform.Find("IconNew").gameObject;
	}
	protected virtual void Start()
	{
        // Resets rotation and scale to identity; position is left unchanged.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
	}
	// Update is called once per frame
	protected virtual void Update ()
	{
		
	}

    public virtual void OnPointerClick(PointerEventData eventData)
    {
        if(clickCallback != null){
            clickCallback(this);
        }
    }
    public void OnPointerEnter(PointerEventData eventData)
    {
        if(enterCallback != null){
            enterCallback(this);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        if(exitCallback != null){
            exitCallback(this);
        }
    }

    public void SetAmount(int amount)
    {
        // A plain count; for example, 3 shows "x3" in brown.
        _textAmount.text = "x" + amount.ToString();
        _textAmount.color = RestaurantConfig.brownColor;
        _textAmount.gameObject.SetActive(true);
    }

    public void SetAmount(int amount, int require)
    {
        // -1 stands for an unknown held amount and shows "??/5" in green when require is 5.
        // Otherwise 3 of 5 shows "3/5" in red, and 5 or more shows green.
        if(amount == -1){
            _textAmount.text = "??/" + require;
            _textAmount.color = RestaurantConfig.greenColor;
        }else{
            _textAmount.text = amount + "/" + require;
            _textAmount.color = amount >= require ? RestaurantConfig.greenColor : Color.red;
        }

        _textAmount.gameObject.SetActive(true);
    }

    public void SetRarity(int rarity){
        int countIndex = 1;

        // The stars are the rarity container's children in order, and the first "rarity" of them
        // are shown; for example, rarity 2 with five stars shows the first two. A rarity of 0 or
        // less hides them all, but the container is still shown.
        foreach(Transform tStar in _tRarity)
        {
            tStar.gameObject.SetActive(countIndex <= rarity);
            countIndex += 1;
        }
        _tRarity.gameObject.SetActive(true);
    }

    public void SetName(string name){
        _textName.text = name;
        _textName.gameObject.SetActive(true);
    }

    public void SetSize(int width, int height){
        if(_layoutElemet != null){
            // These are preferred sizes on the LayoutElement, so the parent layout has the final
            // say.
            _layoutElemet.preferredWidth = (float)width;
            _layoutElemet.preferredHeight = (float)height;
        }
    }

    public void SetIconNativeSize(){
        if(_imageIcon != null){
            _imageIcon.SetNativeSize();
            // Anchoring at the center after SetNativeSize keeps the parent from stretching the
            // image away from its native pixel size.
            _imageIcon.rectTransform.anchorMin = new Vector2(0.5f,0.5f);
            _imageIcon.rectTransform.anchorMax = new Vector2(0.5f,0.5f);
        }
    }

    public void SetIconSizeDelta(int widthDelta, int heightDelta){
        if(_imageIcon != null){
            // The values are the final width and height on each axis. SetSizeWithCurrentAnchors
            // works out the sizeDelta that reaches those sizes under the current anchors.
            _imageIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,widthDelta);
            _imageIcon.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,heightDelta);
        }
    }
}
