/*
 * Rating prompt popup. Confirming asks the server to grant the rating reward and opens the app
 * store page. Leaving through the output button records that the prompt was dismissed today.
 */
using SolneNo.UI_Page;
using Dorretra.Util;
using UnityEngine;
using UnityEngine.UI;

public class PopupAskRating : PopupPage {

	public PopupAskRating()
	{
		
	}

	public override void ButtonClick (Button button)
	{
		base.ButtonClick (button);

		switch(button.name)
		{
			case "ButtonConfirm":
					Singleton<RestaurantRequest>.Instance.CallAPI("https://game-api.example/api/user/claim-rating-reward", new System.Collections.Generic.Dictionary<string,string>(), (MainScene)Singleton<PageManager>.Instance.currMainPage, true, true, true);
					Application.OpenURL(Util.GetAppStoreUrl());
				break;
		}
	}

	public override void OutputButtonClick (Button button)
	{
		PlayerPrefs.SetInt("RatingPopupNotShowToday", 1);
		// Only the day of the month is stored, so the saved value is a number from 1 to 31.
		PlayerPrefs.SetInt("RatingPopupNotShowTodayDate", System.DateTime.Now.Day);
		PlayerPrefs.Save();

		base.OutputButtonClick (button);
	}
}
