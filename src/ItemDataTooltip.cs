/*
 * Shows a short text tooltip above an item icon saying where the item comes from, a facility
 * recipe or a supplier, and scales it in and out along an easing curve. Pointer enter goes through
 * OnItemDataSelected, which fills the text, places the tooltip and starts growing it. Pointer exit
 * goes through OnItemDataDeselect, which schedules a delayed shrink. Update runs the shared fade
 * state, and at the end of a shrink Hide moves the tooltip off screen and clears currItemDataId.
 * The info button opens the matching facility or supplier page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using EaseEquations;
using SolneNo.UI_Page;

public class ItemDataTooltip : MonoBehaviour 
{
	public Text descText;
	public Button infoBtn;

	public int currItemDataId = -1;

	public bool isFading = false;
	public float fadeDuration = 0.5f;
	public float delayFadeOut = 2f;
	public Ease ease = Ease.EaseOutExpo;
	
	/// <summary>
	/// +1 while growing, -1 while shrinking; _deltaTime moves between 0 and fadeDuration in that
	/// direction.
	/// </summary>
	private float _loopDirection = 1f;
	private RectTransform _selfRT;
	/// <summary>
	/// Seconds left to stay at full size before a shrink begins.
	/// </summary>
	private float _currDelay = 0f;
	private float _deltaTime;
	private float _fadeAniT;

	public MainPage mainPage
	{
		get
		{
			return PageManager.Instance.currMainPage;
		}
	}

	public bool isShown
	{
		get 
		{
			return currItemDataId != -1;
		}
	}

	// Use this for initialization
	void Start () 
	{
		_selfRT = transform as RectTransform;
		_selfRT.localScale = Vector3.zero;

		_deltaTime = 0f;
		_fadeAniT = 0f;
		_loopDirection = 1f;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Example with fadeDuration 0.5 and delayFadeOut 2: entering grows the scale over 0.5 s;
		// leaving holds full size for 2 s, shrinks over 0.5 s, then hides. A leave during the
		// growth sets _currDelay, so the direction flips only once growth reaches full size.
		if(isFading)
		{
			if(_loopDirection > 0f)
			{
				_deltaTime += Time.deltaTime * _loopDirection;
				_fadeAniT = _deltaTime/fadeDuration;
				if(_fadeAniT < 0f || _fadeAniT > 1f)
				{
					_fadeAniT = Mathf.Clamp01(_fadeAniT);
					_deltaTime = Mathf.Clamp(_deltaTime, 0f, fadeDuration);

					if(_currDelay > 0f)
					{
						_loopDirection = -1f;
					}
					else
					{
						isFading = false;
					}
				}
			}
			else
			{
				if(_currDelay > 0f)
				{
					_currDelay -= Time.deltaTime;
					// Returning early skips the scale update, so the tooltip stays at its current
					// size while the delay runs down.
					return;
				}
				else
				{
					_deltaTime += Time.deltaTime * _loopDirection;
					_fadeAniT = _deltaTime/fadeDuration;
					if(_fadeAniT < 0f || _fadeAniT > 1f)
					{
						_fadeAniT = Mathf.Clamp01(_fadeAniT);
						_deltaTime = Mathf.Clamp(_deltaTime, 0f, fadeDuration);
						Hide();
						isFading = false;
					}
				}
			}

			float t = EasingFunction.Easing(0f, 1f, _fadeAniT, ease);
			_selfRT.localScale = Vector3.one * t;
		}
	}

	void OnDisable()
	{
		Hide();
		isFading = false;
	}

	public void OnButtonClick(Button button)
	{
		RestaurantAudio.Instance.PlaySound("sound_2");
		// Only acts for a button named InfoBtn while an item is shown.
		if(button.name == "InfoBtn" && currItemDataId > -1)
		{
			ItemData currItemData = GameDataManager.Instance.GetItemDataById(currItemDataId);
			if(currItemData != null)
			{
				ItemData.ProduceByType produceByType = currItemData.GetProduceByType();
				if(produceByType == ItemData.ProduceByType.kFacility)
				{
					RecipeData recipeData = GameDataManager.Instance.GetRecipeDataByProduceItemId(currItemData.id);
					if(recipeData == null)
					{
						return;
					}
					FacilityInstanceData facilityInstanceData = GameDataManager.Instance.userData.listFacilityInstance.Find((FacilityInstanceData data)=>{ return data.facilityId == recipeData.facilityId;});
					// Opens the facility page only for an owned facility that is not in the
					// inventory, the same rule that sets infoBtn.interactable.
					if(facilityInstanceData != null && !facilityInstanceData.isInventory)
					{
						FacilityPage facilityPage = mainPage.OpenPage(PageManager.pageResourcesPath + "FacilityPage"
						                                              , PageTransitionAniType.PlayTogether, false) as FacilityPage;
						facilityPage.facilityInstanceData = facilityInstanceData;
						Hide();
						ClosePopup();
					}
				}
				else if(produceByType == ItemData.ProduceByType.kSupplier)
				{
					mainPage.OpenPage(PageManager.pageResourcesPath + "SupplierPage"
					                                              	, PageTransitionAniType.PlayTogether, false);
					Hide();
					ClosePopup();
				}
			}
		}
	}
	
	public void Hide()
	{
		currItemDataId = -1;
		//Just let it go out of the screen, no need to closeActive it. Or OnPointerEnterMenuItem will called after deactive exception
		_selfRT.anchoredPosition = Vector2.one * -1000f;
	}

	private void ClosePopup()
	{
		for(int i = 0; i < PageManager.popupList.Count; i++)
		{
			PopupPage popupPage = PageManager.popupList[i];
			if (popupPage != null)
			{
				Type t = popupPage.GetType();
				// Types are compared exactly, so subclasses of these popups are not faded out.
				if(t == typeof(PopupNPCMission))
				{
					popupPage.FadeOut();
				}
				else if(t == typeof(PopupSubMissionStar))
				{
					popupPage.FadeOut();
				}
				else if(t == typeof(PopupTransactionSetItem))
				{
					popupPage.FadeOut();
				}
				else
				{

				}
			}
		}
	}

	private void OnItemDataSelected(RectTransform rectTransform, int itemDataId)
	{
		if(!enabled)
		{
			return;
		}

		ItemData itemData = GameDataManager.Instance.GetItemDataById(itemDataId);
		// Hovering the item already shown does nothing. A different item takes over and grows from
		// the current _deltaTime instead of from zero.
		if(itemData != null && currItemDataId != itemData.id)
		{
			string desc = string.Empty;

			ItemData.ProduceByType produceByType = itemData.GetProduceByType();
			if(produceByType == ItemData.ProduceByType.kFacility)
			{
				RecipeData recipeData = GameDataManager.Instance.GetRecipeDataByProduceItemId(itemData.id);
				if(recipeData == null)
				{
					return;
				}
				FacilityData facilityData = GameDataManager.Instance.GetFacilityDataById(recipeData.facilityId);
				desc = string.Format("可於{0}製作", facilityData.name);

				// The button is interactable only when the user has a placed, non-inventory
				// instance of the producing facility.
				FacilityInstanceData facilityInstanceData = GameDataManager.Instance.userData.listFacilityInstance.Find((FacilityInstanceData data)=>{ return data.facilityId == recipeData.facilityId;});
				if(facilityInstanceData != null)
				{
					if(facilityInstanceData.isInventory)
					{
						infoBtn.interactable = false;
					}
					else
					{
						infoBtn.interactable = true;
					}
				}
				else
				{
					infoBtn.interactable = false;
				}
			}
			else if(produceByType == ItemData.ProduceByType.kSupplier)
			{
				desc = "可向供應商購買";
				infoBtn.interactable = true;
			}
			else
			{
				// Items produced neither by a facility nor by a supplier get no tooltip.
				return;
			}

			currItemDataId = itemData.id;

			// Anchors the tooltip at the top-centre of the hovered rect, converted to canvas
			// space; SetAsLastSibling draws it above its siblings.
			Vector2 topAnchor = Dorretra.Util.Util.GetCanvasPosition(rectTransform,new Vector2(0.5f, 1f));
			_selfRT.localPosition = new Vector3(topAnchor.x, topAnchor.y);
			_selfRT.SetAsLastSibling();

			descText.text = desc;
			_loopDirection = 1f;
			_currDelay = 0f;
			isFading = true;
		}
	}
	
	private void OnItemDataDeselect(int itemDataId)
	{
		if(!enabled)
		{
			return;
		}

		// Only the item currently shown can start the hide; -1 is ignored because it means nothing
		// is shown.
		if(itemDataId != -1 && currItemDataId == itemDataId)
		{
			if(isFading)
			{
				_currDelay = delayFadeOut;
			}
			else
			{
				_loopDirection = -1f;
				_currDelay = delayFadeOut;
				isFading = true;
			}
		}
	}

	public void SetupListener(IconBase iconBase)
	{
		if(iconBase == null)
			return;

		iconBase.enterCallback = OnPointerEnterIconBase;
		iconBase.exitCallback = OnPointerExitIconBase;
	}

	public void OnPointerEnterIconBase(IconBase iconBase)
	{
		// iconData must be an ItemData or null; any other type makes the cast throw.
		ItemData itemData = (ItemData)iconBase.iconData;
		if(itemData != null)
		{
			OnItemDataSelected(iconBase.transform as RectTransform, itemData.id);
		}
	}
	
	public void OnPointerExitIconBase(IconBase iconBase)
	{
		ItemData itemData = (ItemData)iconBase.iconData;
		if(itemData != null)
		{
			OnItemDataDeselect(itemData.id);
		}
	}

	/// <summary>
	/// Each call appends one enter entry and one exit entry to the trigger, so calling it twice on
	/// the same trigger registers both twice.
	/// </summary>
	public void SetupListener(EventTrigger trigger, int itemDataId)
	{
		if(trigger != null)
		{
			EventTrigger.Entry entry = new EventTrigger.Entry();
			entry.eventID = EventTriggerType.PointerEnter;
			entry.callback.AddListener((data)=>{OnPointerEnterTrigger((PointerEventData)data, trigger.transform as RectTransform, itemDataId);});
			trigger.triggers.Add(entry);
			
			EventTrigger.Entry entry2 = new EventTrigger.Entry();
			entry2.eventID = EventTriggerType.PointerExit;
			entry2.callback.AddListener((data)=>{OnPointerExitTrigger((PointerEventData)data, itemDataId);});
			trigger.triggers.Add(entry2);
		}
	}

	public void OnPointerEnterTrigger(PointerEventData pointer, RectTransform rt, int itemDataId)
	{
		OnItemDataSelected(rt, itemDataId);
	}
	
	public void OnPointerExitTrigger(PointerEventData pointer, int itemDataId)
	{
		OnItemDataDeselect(itemDataId);
	}
}
