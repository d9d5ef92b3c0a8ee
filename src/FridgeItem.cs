/*
 * Shows up to three inventory items side by side, each cell with an icon, an amount label and an
 * event trigger for an item tooltip. Setting any of the three item properties redraws all three
 * cells, and a null item hides that cell's icon. Clicks are forwarded through callback with the
 * item of the clicked cell, picked from the digit in the button's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class FridgeItem : MonoBehaviour
{
	/// <summary>
	/// Triggers, labels and icons fall back to the fixed children Content/Item1 to Content/Item3 in
	/// Awake when not assigned in the Inspector.
	/// </summary>
	public EventTrigger eventTrigger1;
	public EventTrigger eventTrigger2;
	public EventTrigger eventTrigger3;
	public Text textAmount1;
	public Text textAmount2;
	public Text textAmount3;
	public Image imageIcon1;
	public Image imageIcon2;
	public Image imageIcon3;
	/// <summary>
	/// Receives the clicked cell's item, which is null for an empty cell.
	/// </summary>
	public Action<ItemInstanceData> callback;

	private ItemInstanceData _itemInstance1;
	private ItemInstanceData _itemInstance2;
	private ItemInstanceData _itemInstance3;
	/// <summary>
	/// When false, cells still clear their triggers but no tooltip is registered.
	/// </summary>
	public bool setTooltips = true;

	public ItemInstanceData itemInstance1 {
		get {
			return _itemInstance1;
		}
		set {
			_itemInstance1 = value;
			UpdateContent ();
		}
	}	

	public ItemInstanceData itemInstance2 {
		get {
			return _itemInstance2;
		}
		set {
			_itemInstance2 = value;
			UpdateContent ();
		}
	}	
	
	public ItemInstanceData itemInstance3 {
		get {
			return _itemInstance3;
		}
		set {
			_itemInstance3 = value;
			UpdateContent ();
		}
	}	
	
	void Awake ()
	{
		if (eventTrigger1 == null) {
			GameObject go1 = transform.Find ("Content/Item1").gameObject;
			eventTrigger1 = go1.GetComponent<EventTrigger> ();
			// A missing EventTrigger is added so tooltip registration has a component to fill.
			if (eventTrigger1 == null) {
				eventTrigger1 = go1.AddComponent<EventTrigger> ();
			}
		}
		if (eventTrigger2 == null) {
			GameObject go2 = transform.Find ("Content/Item2").gameObject;
			eventTrigger2 = go2.GetComponent<EventTrigger> ();
			if (eventTrigger2 == null) {
				eventTrigger2 = go2.AddComponent<EventTrigger> ();
			}
		}
		if (eventTrigger3 == null) {
			GameObject go3 = transform.Find ("Content/Item3").gameObject;
			eventTrigger3 = go3.GetComponent<EventTrigger> ();
			if (eventTrigger3 == null) {
				eventTrigger3 = go3.AddComponent<EventTrigger> ();
			}
		}
		if (textAmount1 == null){
			textAmount1 = transform.Find ("Content/Item1/Image/Text").GetComponent<Text> ();
		}
		if (textAmount2 == null){
			textAmount2 = transform.Find ("Content/Item2/Image/Text").GetComponent<Text> ();
		}
		if (textAmount3 == null){
			textAmount3 = transform.Find ("Content/Item3/Image/Text").GetComponent<Text> ();
		}
		if (imageIcon1 == null) {
			imageIcon1 = transform.Find ("Content/Item1/Image").GetComponent<Image> ();
		}
		if (imageIcon2 == null) {
			imageIcon2 = transform.Find ("Content/Item2/Image").GetComponent<Image> ();
		}
		if (imageIcon3 == null) {
			imageIcon3 = transform.Find ("Content/Item3/Image").GetComponent<Image> ();
		}		
		// Resets rotation to identity and scale to one on this row.
		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	void Start ()
	{
		
	}

	void Update ()
	{

	}

	void UpdateContent ()
	{
		// Triggers are cleared before each redraw so repeated assignments do not stack tooltip
		// entries; an empty cell keeps no trigger.
		eventTrigger1.triggers.Clear ();
		if (_itemInstance1 == null) {
			// The amount label is a child of the icon, so hiding the icon also hides the old
			// amount.
			imageIcon1.gameObject.SetActive (false);
		} else {
			imageIcon1.gameObject.SetActive (true);
			textAmount1.text = _itemInstance1.amount.ToString ();
			imageIcon1.sprite = _itemInstance1.item.spriteIcon;
			// Registration goes through the current main page, which must be a MainScene.
			if(setTooltips){
				(Singleton<SolneNo.UI_Page.PageManager>.Instance.currMainPage as MainScene).RegistItemDataTooltip (eventTrigger1, _itemInstance1.item.id);		
			}
		}
		
		eventTrigger2.triggers.Clear ();
		if (_itemInstance2 == null) {
			imageIcon2.gameObject.SetActive (false);
		} else {
			imageIcon2.gameObject.SetActive (true);
			textAmount2.text = _itemInstance2.amount.ToString ();
			imageIcon2.sprite = _itemInstance2.item.spriteIcon;
			if(setTooltips){
				(Singleton<SolneNo.UI_Page.PageManager>.Instance.currMainPage as MainScene).RegistItemDataTooltip (eventTrigger2, _itemInstance2.item.id);		
			}
		}
		
		eventTrigger3.triggers.Clear ();
		if (_itemInstance3 == null) {
			imageIcon3.gameObject.SetActive (false);
		} else {
			imageIcon3.gameObject.SetActive (true);
			textAmount3.text = _itemInstance3.amount.ToString ();
			imageIcon3.sprite = _itemInstance3.item.spriteIcon;
			if(setTooltips){
				(Singleton<SolneNo.UI_Page.PageManager>.Instance.currMainPage as MainScene).RegistItemDataTooltip (eventTrigger3, _itemInstance3.item.id);		
			}
		}
	}

	/// <summary>
	/// Cells are matched by the first of 1, 2 or 3 found in the button name, checked in that order;
	/// nothing is sent when callback is unset or no digit matches.
	/// </summary>
	public void OnItemClick (Button button)
	{
		if (callback != null) {
			if (button.name.Contains ("1")) {
				callback (_itemInstance1);
			} else if (button.name.Contains ("2")) {
				callback (_itemInstance2);
			} else if (button.name.Contains ("3")) {
				callback (_itemInstance3);
			}
		}
	}
}
