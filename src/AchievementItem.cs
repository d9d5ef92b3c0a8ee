/*
 * Displays one achievement as a UI row. Assigning achievementData starts a coroutine that clears
 * the reward container, waits a frame, and then fills in the title, the requirement text, a
 * progress fraction and bar, three level markers and one RewardItem per reward. Start fills any
 * unassigned UI reference by looking up its child path, and resets the row's local rotation and
 * scale. A click on the claim button is passed to callback together with this item, so the code
 * that set the callback decides what claiming does.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class AchievementItem : MonoBehaviour {
	public Transform rewardContent;
	public Slider sliderProgressBar;
	public Text textTitle;
	public Text textRequirement;
	public Text textProgress;
	public Button buttonClaim;

	public GameObject rewardItemGo;

	public List<Image> listImageLevel;
	public Sprite spriteActiveLevel;
	public Sprite spriteInactiveLevel;

	/// <summary>
	/// Receives this item and the clicked button from OnButtonClick. If it is left null, clicks do
	/// nothing.
	/// </summary>
	public System.Action<AchievementItem, Button> callback;

	private AchievementData _achievementData;

	public AchievementData achievementData
	{
		get { return _achievementData; }
		set 
		{ 
			// A null assignment is ignored, so the previous data and display stay as they were.
			if(value != null)
			{
				_achievementData = value;
				StartCoroutine(UpdateContent());
			}
		}
	}

	void Start()
	{
		if (rewardContent == null) {
			rewardContent = transform.Find ("RewardContent");
		}

		if (sliderProgressBar == null) {
			sliderProgressBar = transform.Find ("SliderProgressBarBg").GetComponent<Slider> ();
		}

		if (textTitle == null) {
			textTitle = transform.Find ("TextTitle").GetComponent<Text> ();
		}

		if (textRequirement == null) {
			textRequirement = transform.Find ("ImageRequirementBg/TextRequirement").GetComponent<Text> ();
		}

		if (textProgress == null) {
			textProgress = transform.Find ("ImageProgressBg/TextProgress").GetComponent<Text> ();
		}

		if (buttonClaim == null) {
			buttonClaim = transform.Find ("ButtonCliam").GetComponent<Button> ();
		}

        transform.GetComponent<RectTransform>().localRotation = Quaternion.identity;
        transform.GetComponent<RectTransform>().localScale = Vector3.one;        
    }

	IEnumerator UpdateContent()
	{                			
		foreach(Transform t in rewardContent)
		{
			Destroy(t.gameObject);
		}

		// Destroy removes objects only at the end of the frame, so waiting one frame lets the old
		// rewards go before the new ones are added.
		yield return 0;

		if (_achievementData != null) 
		{
			textTitle.text = _achievementData.name;
			textRequirement.text = _achievementData.description;
			textProgress.text = _achievementData.progress.ToString ()+"/"+_achievementData.amount.ToString ();
			sliderProgressBar.value = (float)_achievementData.progress/(float)_achievementData.amount;

			// listImageLevel must hold at least three images. Example: level 2 sets markers 0 and
			// 1 active and marker 2 inactive, while level 0 leaves all three inactive.
			for (int i = 0; i < 3; i++) 
			{
				if (i < _achievementData.level) 
				{
					listImageLevel [i].sprite = spriteActiveLevel;
				} 
				else 
				{
					listImageLevel [i].sprite = spriteInactiveLevel;
				}
			}

			// The test is exact equality: 10/10 enables the button, but 9/10 and 11/10 do not. A
			// completed achievement hides the button altogether.
			buttonClaim.interactable = _achievementData.progress == _achievementData.amount;
			buttonClaim.gameObject.SetActive (!_achievementData.isCompleted);

			foreach (RewardData rewardData in _achievementData.listRewardData) 
			{
				RewardItem rewardItem = Instantiate (rewardItemGo).GetComponent<RewardItem>();
				rewardItem.rewardData = rewardData;
				// Passing false keeps the prefab's local position, rotation and scale, so the
				// reward is placed within the container's own space.
				rewardItem.transform.SetParent (rewardContent, false);                
            }
		}
		yield return 0;
	}

	public void OnButtonClick(Button button)
	{
		if(callback != null)
		{
			callback (this, button);
		}
	}
}
