/*
 * Displays one mission card and keeps it in step with the mission's timing tiers and the player's
 * stock. Assigning missionData rebuilds the card through the UpdateMissionContent coroutine. That
 * coroutine picks the excellent, good or normal tier from elapsed server time, and Update counts
 * remainTime down and reruns it when a tier ends or a pending mission starts. Assigning
 * friendMissionData instead builds a single-requirement card whose rewards come from the item's
 * price. Button presses go to callback, Refresh re-checks stock against the existing rows, and
 * MissionAnimation swaps in a new mission behind a paper-toss tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using SolneNo.Utility;
using SolneNo.Localization;

public class MissionItem : MonoBehaviour
{
	/// <summary>
	/// Sprites and colours per reward tier; the friend card always uses the good tier's sprites and
	/// colour.
	/// </summary>
	public Sprite friendMissionBgSprite;
	public Sprite friendMissionPaperSprite;
	public Sprite excellentServe;
	public Sprite goodServe;
	public Sprite normalServe;
	public Color excellentColor;
	public Color goodColor;
	public Color normalColor;
	public Sprite excellentCancel;
	public Sprite goodCancel;
	public Sprite normalCancel;
	public GameObject missionRequireItemGO;
	/// <summary>
	/// Each entry is tinted with the tier colour on its Button image if it has a Button, else its
	/// Image, else its Text; objects with none of these are left alone.
	/// </summary>
	public List<GameObject> listChangeColorGO = new List<GameObject> ();
	public Button buttonCancel;
	public Button buttonServe;
	public Text textName;
	public Text textFriendName;
	public Text textReward;
	public Text textExp;
	public Text textNextMissionTime;
	public Image imageBg;
	public Image imagePaper;
	public Image imageLine;
	public Transform requirementContent;
	public Transform missionContent;
	public Outline outlineServe;
	/// <summary>
	/// Cleared when any required item is short of the needed amount; MissionPage reads it to choose
	/// between a normal serve and the premium-currency popup.
	/// </summary>
	public bool canServe = true;

	private MissionData _missionData;
	private FriendMissionData _friendMissionData;
	/// <summary>
	/// Requirement rows keyed by item id, filled by UpdateMissionContent so Refresh can update
	/// counts in place without rebuilding rows.
	/// </summary>
	private Dictionary<int, MissionRequireItem> _dicRequire = new Dictionary<int, MissionRequireItem> ();
	/// <summary>
	/// Seconds until the next tier change or until the mission starts; while it is zero or below,
	/// the countdown in Update does nothing.
	/// </summary>
	private float remainTime = 0;
	/// <summary>
	/// True while the mission has not started yet: the card shows only the countdown and
	/// OnButtonClick ignores presses.
	/// </summary>
	private bool showNextMission = false;
	private CanvasGroup canvasGroupImageBg;

	/// <summary>
	/// Experience for the current tier, or -1 before any content is built; MissionPage copies it to
	/// MainScene when serving.
	/// </summary>
	public int rewardExp = -1;

	private Color currentColor = Color.white;
	public System.Action<Button,MissionItem> callback;

	public MissionData missionData {
		get {
			return _missionData;
		} 
		set {
			// A null mission destroys the whole card rather than leaving it empty; any other value
			// rebuilds the content.
			if (value != null) {
				_missionData = value;
				StartCoroutine (UpdateMissionContent ());
			} else {
				Destroy (gameObject);
			}
		}
	}

	public FriendMissionData friendMissionData {
		get {
			return _friendMissionData;
		} 
		set {
			// The friend layout is built at once, without a coroutine.
			_friendMissionData = value;
			UpdateFriendMissionContent ();
		} 
	}

	// Use this for initialization
	void Start ()
	{
		// Fields left unassigned are looked up by child path under this card.
		if (textName == null) {
			textName = transform.Find ("TopContent/VLayout/TextName").GetComponent<Text> ();
		}
		if (textReward == null) {
			textReward = transform.Find ("RewardContent/TextReward").GetComponent<Text> ();
		}
		if (textExp == null) {
			textExp = transform.Find ("RewardContent/TextExp").GetComponent<Text> ();
		}
		if (textNextMissionTime == null) {
			textNextMissionTime = transform.Find ("TextNextMissionTime").GetComponent<Text> ();
		}
		if (requirementContent == null) {
			requirementContent = transform.Find ("RequirementContent");
		}
		if (buttonServe == null) {
			buttonServe = transform.Find ("ButtonContent/ButtonServing").GetComponent<Button> ();
		}
		if (canvasGroupImageBg == null) {
			canvasGroupImageBg = imagePaper.GetComponent<CanvasGroup> ();
		}
         
		// Clears any rotation and scale left on the card so it sits upright at its natural size in
		// the list.
		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	// Update is called once per frame
	void Update ()
	{
		// remainTime is counted down only while positive; when it crosses zero the content is
		// rebuilt, which recomputes remainTime for the next state or sets -1 after the last tier.
		// If the countdown was on screen, the paper fades in from transparent over half a second
		// as the mission appears.
		if (remainTime > 0) {
			remainTime -= Time.deltaTime;
			if (showNextMission) {
				textNextMissionTime.text = Mathf.RoundToInt (remainTime).ToString ();
			}
			if (remainTime <= 0) {
				if (showNextMission) {
					canvasGroupImageBg.alpha = 0;
					canvasGroupImageBg.DOFade (1, 0.5f);
				}
				StartCoroutine (UpdateMissionContent ());
			}
		}
	}

	/// <summary>
	/// Builds the friend-mission card with one requirement row for the requested item; serve is
	/// enabled only when the player holds at least the requested amount.
	/// </summary>
	private void UpdateFriendMissionContent ()
	{
		// Find returns null when the sender is not in the friend list, and the friend name is then
		// left empty.
		FriendData friendData = Singleton<GameDataManager>.Instance.userData.listFriend.Find (f => f.id == friendMissionData.fromUserId);

		textName.text = Singleton<GameDataManager>.Instance.userData.name;
		textFriendName.text = friendData != null ? friendData.name : "";
		textNextMissionTime.gameObject.SetActive (false);

		// new Color(r, g, b) sets alpha to 1, so any alpha in the configured colour is ignored.
		foreach (GameObject go in listChangeColorGO) {
			if (go.GetComponent<Button> () != null) {
				go.GetComponent<Button> ().image.color = new Color (goodColor.r, goodColor.g, goodColor.b);
			} else if (go.GetComponent<Image> () != null) {
				go.GetComponent<Image> ().color = new Color (goodColor.r, goodColor.g, goodColor.b);
			} else if (go.GetComponent<Text> () != null) {
				go.GetComponent<Text> ().color = new Color (goodColor.r, goodColor.g, goodColor.b);
			}
		}
		outlineServe.effectColor = new Color (goodColor.r, goodColor.g, goodColor.b);

		bool isReady = true;
		int myAmount = 0;
		// A player with none of the item has no instance, so the owned amount stays 0 and the item
		// definition is fetched from GameDataManager for pricing.
		ItemInstanceData ii = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId (_friendMissionData.itemId);
		if (ii != null) {
			myAmount = ii.amount;
		}

		if (_friendMissionData.amount > myAmount) {
			isReady = false;
		}

		GameObject go_require = Instantiate (missionRequireItemGO);
		MissionRequireItem requireItem = go_require.GetComponent<MissionRequireItem> ();
		requireItem.transform.SetParent (requirementContent, false);
		requireItem.UpdateContent (_friendMissionData.itemId, _friendMissionData.amount, myAmount, goodColor);
		buttonServe.interactable = isReady;

		ItemData item = ii == null ? Singleton<GameDataManager>.Instance.GetItemDataById (_friendMissionData.itemId) : ii.item;

		// Rewards scale with price times amount and are floored: price 10 and amount 3 give 52
		// coins (from 52.5) and 10 experience (from 10.5).
		textReward.text = Mathf.FloorToInt (1.75f * item.price * _friendMissionData.amount).ToString ();
		rewardExp = Mathf.FloorToInt (0.35f * item.price * _friendMissionData.amount);
		textExp.text = rewardExp.ToString ();

		imageBg.sprite = friendMissionBgSprite;
		imagePaper.sprite = friendMissionPaperSprite;
		buttonServe.image.sprite = goodServe;
		buttonCancel.image.sprite = goodCancel;
	}

	/// <summary>
	/// Chooses the card's state from elapsed = serverTime - startAt; negative means not started,
	/// and a countdown of the absolute value is shown. With elapsed 30, timeExcellent 60 and
	/// timeGood 120 this picks excellent with remainTime 30; elapsed 90 picks good with 30 left;
	/// elapsed 120 or more picks normal and sets remainTime to -1, which stops the countdown in
	/// Update.
	/// </summary>
	private IEnumerator UpdateMissionContent ()
	{
		textName.text = Singleton<GameDataManager>.Instance.userData.name;

		// canServe starts true and is cleared below by any short item; a pending mission leaves it
		// true.
		showNextMission = false;
		canServe = true;
		remainTime = (float)(Singleton<GameDataManager>.Instance.serverTime - _missionData.startAt);
		if (remainTime < 0) {
			remainTime = Mathf.Abs (remainTime);
			textNextMissionTime.text = Mathf.RoundToInt (remainTime).ToString ();
			showNextMission = true;
			// A pending mission only swaps the cancel sprite; rewards, serve sprite and
			// currentColor keep their previous values.
			buttonCancel.image.sprite = normalCancel;
		} else {
			if (_missionData.timeExcellent > remainTime) {
				remainTime = _missionData.timeExcellent - remainTime;
				textReward.text = _missionData.rewardCoinExcellent.ToString ();
				textExp.text = _missionData.rewardExpExcellent.ToString ();
				textNextMissionTime.gameObject.SetActive (false);
				buttonCancel.image.sprite = excellentCancel;
				buttonServe.image.sprite = excellentServe;
				currentColor = excellentColor;
				rewardExp = _missionData.rewardExpExcellent;
			} else if (_missionData.timeGood > remainTime) {
				remainTime = _missionData.timeGood - remainTime;
				textReward.text = _missionData.rewardCoinGood.ToString ();
				textExp.text = _missionData.rewardExpGood.ToString ();
				textNextMissionTime.gameObject.SetActive (false);
				buttonCancel.image.sprite = goodCancel;
				buttonServe.image.sprite = goodServe;
				currentColor = goodColor;
				rewardExp = _missionData.rewardExpGood;
			} else {
				remainTime = -1;
				textReward.text = _missionData.rewardCoin.ToString ();
				textExp.text = _missionData.rewardExp.ToString ();
				textNextMissionTime.gameObject.SetActive (false);
				buttonCancel.image.sprite = normalCancel;
				buttonServe.image.sprite = normalServe;
				currentColor = normalColor;
				rewardExp = _missionData.rewardExp;
			}
		}
		// The friend-name block belongs to friend missions and is hidden on regular ones.
		textFriendName.transform.parent.gameObject.SetActive (false);
		requirementContent.gameObject.SetActive (!showNextMission);
		missionContent.gameObject.SetActive (!showNextMission);
		textNextMissionTime.gameObject.SetActive (showNextMission);
		foreach (GameObject go in listChangeColorGO) {
			if (go.GetComponent<Button> () != null) {
				go.GetComponent<Button> ().image.color = new Color (currentColor.r, currentColor.g, currentColor.b);
			} else if (go.GetComponent<Image> () != null) {
				go.GetComponent<Image> ().color = new Color (currentColor.r, currentColor.g, currentColor.b);
			} else if (go.GetComponent<Text> () != null) {
				go.GetComponent<Text> ().color = new Color (currentColor.r, currentColor.g, currentColor.b);
			}
		}
		outlineServe.effectColor = new Color (currentColor.r, currentColor.g, currentColor.b);

		// Rows are rebuilt only for started missions; a pending mission keeps its old rows, but
		// their container is hidden.
		if (!showNextMission) {
			_dicRequire.Clear ();
			foreach (Transform t in requirementContent) {
				Destroy (t.gameObject);
			}
			// Destroy takes effect at the end of the frame, so waiting one frame keeps the old
			// rows from sitting beside the new ones.
			yield return 0;
			foreach (KeyValuePair<int,int> item in _missionData.missionItemsDic) {
				int itemId = item.Key;
				int itemAmount = item.Value;
				int myItemCount = 0;
				ItemInstanceData ii = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId (itemId);
				if (ii != null) {
					myItemCount = ii.amount;
				}

				if (itemAmount > myItemCount) {
					canServe = false;
				}

				GameObject go = Instantiate (missionRequireItemGO);
				MissionRequireItem requireItem = go.GetComponent<MissionRequireItem> ();
				requireItem.transform.SetParent (requirementContent, false);
				requireItem.UpdateContent (itemId, itemAmount, myItemCount, currentColor);
				_dicRequire.Add (itemId, requireItem);
			}
		}
		yield return 0;
	}

	/// <summary>
	/// Forwards the pressed button so the owner can tell serve from cancel; presses during the
	/// pre-start countdown are dropped.
	/// </summary>
	public void OnButtonClick (Button button)
	{
		if (callback != null && !showNextMission) {
			callback (button, this);
		}
	}

	/// <summary>
	/// Stores the new mission without the setter so nothing rebuilds mid-animation. From 0 to 0.2 s
	/// the paper tilts to -5°, then to -20° while it slides and fades out from 0.2 to 0.5 s; Reset
	/// then restores it and assigns the mission, and the paper fades back in over 0.5 s.
	/// </summary>
	public void MissionAnimation (MissionData data)
	{
		_missionData = data;
		DOTween.Sequence ()
			.Append (imagePaper.rectTransform.DORotate (new Vector3 (0, 0, -5), 0.2f))
			.Append (imagePaper.rectTransform.DORotate (new Vector3 (0, 0, -20), 0.3f))
			.Insert (0.2f, imagePaper.rectTransform.DOAnchorPos (new Vector2 (-50, -160), 0.3f))
			.Insert (0.2f, canvasGroupImageBg.DOFade (0, 0.3f))
			.AppendCallback (Reset)
			.Append (canvasGroupImageBg.DOFade (1, 0.5f));
	}

	/// <summary>
	/// Puts the paper back at its resting anchor and rotation, then rebuilds through the
	/// missionData setter, which destroys the card if the stored mission is null.
	/// </summary>
	private void Reset ()
	{
		imagePaper.rectTransform.anchoredPosition = new Vector3 (2, -67, 0);
		imagePaper.rectTransform.localRotation = new Quaternion (0, 0, 0, 0);
		missionData = _missionData;
	}

	/// <summary>
	/// Re-checks stock after inventory changes without recreating rows; skipped for pending
	/// missions and for cards that have no mission data, such as cards given only friend data.
	/// </summary>
	public void Refresh ()
	{
		if (!showNextMission) {
			if (_missionData != null) {
				canServe = true;
				foreach (KeyValuePair<int,int> item in _missionData.missionItemsDic) {
					int itemId = item.Key;
					int itemAmount = item.Value;
					int myItemCount = 0;
					ItemInstanceData ii = Singleton<GameDataManager>.Instance.userData.GetItemInstanceDataByItemId (itemId);
					if (ii != null) {
						myItemCount = ii.amount;
					}

					// canServe was reset to true above, so any item still short clears it.
					if (itemAmount > myItemCount) {
						canServe = false;
					}

					// Reads the row UpdateMissionContent made for this item id, so a row must
					// exist for every key of missionItemsDic.
					MissionRequireItem requireItem = _dicRequire [itemId];
					requireItem.UpdateContent (itemId, itemAmount, myItemCount, currentColor);
				}
			}
		}
	}
}
