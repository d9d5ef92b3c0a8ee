/*
 * Lets the player pick one of the unlocked clothes for a staff member and save it on the server.
 * Setting staffInstance builds one character preview per unlocked cloth and hands them to the
 * auto-positioning scroll. The scroll reports its stopped position through OnStopCallback into
 * _clothIndex. ButtonConfirm sends that choice; a successful reply, like ButtonBack, notifies a
 * StaffPage parent before closing the page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dorretra.Network;
using SolneNo.Audio;
using SolneNo.UI_Page;
using SimpleJSON;
using DG.Tweening;

public class ClothPage : SubPage, IRequestCallBack
{
	public AutoPositionScrollRect autoScrollRect;
	public GameObject uiCharacterGo;

	private StaffInstanceData _staffInstance;
	/// <summary>
	/// Assigning this is what fills the page; Start builds no content.
	/// </summary>
	public StaffInstanceData staffInstance
	{
		set
		{
			_staffInstance = value;
			UpdateContent ();
		}
	}
	private int _clothIndex;
	private List<GameObject> _listUICharacter = new List<GameObject> ();

	protected override void Awake ()
	{
		base.Awake ();
	}

	// Use this for initialization
	protected override void Start ()
	{
		base.Start ();
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();
	}

	private void UpdateContent()
	{
		foreach (int clothId in Singleton<GameDataManager>.Instance.userData.listUnlockCloth)
		{
			UICharacter instance = Instantiate (uiCharacterGo).GetComponent<UICharacter> ();
			instance.UpdateCharacter (_staffInstance.staffId, clothId);
			_listUICharacter.Add (instance.gameObject);
		}

		// _clothIndex is 1-based, unlike the 0-based start index passed to the scroll; if the
		// equipped cloth is not unlocked the first cloth is selected.
		int startIndex = Mathf.Max (0, Singleton<GameDataManager>.Instance.userData.listUnlockCloth.IndexOf (_staffInstance.equippedClothId));
		// With the equipped cloth third in the unlocked list, IndexOf gives 2, so the scroll
		// starts at 2 and _clothIndex becomes 3. A cloth not in the list gives -1, which is
		// clamped to 0.
		_clothIndex = startIndex + 1;
		autoScrollRect.SetContent (_listUICharacter, startIndex, 150, 0.8f, OnStopCallback, null, RestaurantAudio.Instance.defualtButtonClickSound);
	}

	public void OnStopCallback (int index)
	{
		// Replaces the selection with where the scroll stopped. ButtonConfirm subtracts one from
		// this value to read the unlocked list.
		_clothIndex = index;
	}

	public override void PageBtnClick (Button button)
	{
		base.PageBtnClick (button);

		switch (button.name)
		{
			case "ButtonConfirm" :
				Dictionary<string, string> dicParam = new Dictionary<string, string> ();
				dicParam.Add ("staff_instance_id", _staffInstance.id.ToString ());
				dicParam.Add ("cloth_id", Singleton<GameDataManager>.Instance.userData.listUnlockCloth [_clothIndex - 1].ToString ());
				Singleton<RestaurantRequest>.Instance.CallAPI ("https://game-server.example/api/staff/set-cloth", dicParam, this, true, true, true);
				break;

			case "ButtonMore" :
				OpenPage (PageManager.pageResourcesPath + "LuckyDrawPage", PageTransitionAniType.PlayTogether, true);
				break;

			case "ButtonBack" :
				// Only a StaffPage parent is notified before the page closes.
				if (parentPage.GetType () == typeof (StaffPage))
				{
					StaffPage staffPage = parentPage as StaffPage;
					staffPage.OnSubPageDestory ();
				}
				ClosePage (PageTransitionAniType.PlayTogether);
				break;
		}
	}

	RequestCallbackResult IRequestCallBack.ProcessRequestCallback (RequestQueueItem request, JSONNode jsonNode)
	{
		switch (request.url)
		{
			case "https://game-server.example/api/staff/set-cloth" :
				// On success the page closes the same way as ButtonBack. On failure it stays open.
				if (jsonNode ["error_code"].AsInt == 0)
				{
					if (parentPage.GetType () == typeof (StaffPage))
					{
						StaffPage staffPage = parentPage as StaffPage;
						staffPage.OnSubPageDestory ();
					}
					ClosePage (PageTransitionAniType.PlayTogether);
				}
				break;
				
		}
		return RequestCallbackResult.Continue;
	}
}
