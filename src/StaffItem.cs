/*
 * Displays one staff member's icon, name and level, plus an active marker and a selected
 * background, and reports clicks to whoever assigned callback. Assigning staffInstnaceData
 * refreshes the display, while active and selected are write-only switches on the images.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class StaffItem : MonoBehaviour {
	
	public Sprite selectedSprite;
	public Sprite normalSprite;
	
	public Image imageIcon;
	public Image imageActive;
	public Image imageIconBg;
	public Image imageContentBg;
	public Text textName;
	public Text textLevel;
	
	private StaffInstanceData _staffInstnaceData;
	public Action<StaffItem> callback;
	
	#region property
	public StaffInstanceData staffInstnaceData {
		set {
			// Null is ignored, so the previous data and display stay in place.
			if (value != null) {
				_staffInstnaceData = value;
				
				UpdateContent();
			}
		}
		get {
			return _staffInstnaceData;
		}
	}
	
	public bool active {
		set {
			imageActive.gameObject.SetActive(value);
		}
	}
	
	public bool selected {
		set {
			// Both background images always share the same selected or normal sprite.
			imageIconBg.sprite = value ? selectedSprite : normalSprite;
			imageContentBg.sprite = value ? selectedSprite : normalSprite;
		}
	}
	#endregion
	
	#region MonoBehaviour
	private void Start() {
		
	}
	
	private void Update() {
		
	}
	#endregion
	
	#region private methods
	private void UpdateContent() {
		StaffData staff = _staffInstnaceData.staff;
		imageIcon.sprite = staff.spriteIcon;
		textName.text = staff.name;
		textLevel.text = _staffInstnaceData.level.ToString();
	}
	#endregion
	
	#region callback
	
	public void OnClick() {
		// With no callback assigned, a click does nothing.
		if (callback != null) {
			callback(this);
		}
	}
	#endregion
}
