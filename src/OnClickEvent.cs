/*
 * Passes a mouse press on this object to OnClick, with the object's name.
 */
using UnityEngine;
using System;

public class OnClickEvent : MonoBehaviour {

	public Action<string> OnClick;

	void OnMouseDown() {

		OnClick(this.name);
	}
}
