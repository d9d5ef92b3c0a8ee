/*
 * Fills one reward-tier row: it picks the global or friend background, writes the rank range,
 * tints the rank labels and reward amounts, and appends one RewardItem per reward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RankingRewardItem : MonoBehaviour {
	
	public Image imageBg;
	public Text textRank;
	public Text textRankChinese;
	public Transform rewardContent;
	public Sprite spriteGlobalRankingBg;
	public Sprite spriteFriendRankingBg;
	public GameObject rewardItemGo;
	
	private Color colorGlobalRanking = new Color(0.72156864f, 0.32156864f, 0.11372549f);
	private Color colorFriendRanking = new Color(0.16078432f, 0.35686275f, 0.43137255f);
	
	public void SetContent(bool isGlobalRanking, int fromRank, int toRank, List<RewardData> listRewardData) {
		if (imageBg != null) {
			imageBg.sprite = isGlobalRanking ? spriteGlobalRankingBg : spriteFriendRankingBg;
		}
		
		if (textRank != null) {
			// Equal bounds show a single rank. toRank -1 shows ">" plus fromRank. Anything else
			// shows the range, so 4 and 10 give "4-10".
			if (fromRank == toRank) {
				textRank.text = toRank.ToString();
			} else if (toRank == -1) {
				textRank.text = ">" + fromRank.ToString();
			} else {
				textRank.text = fromRank.ToString() + "-" + toRank.ToString();
			}
			textRank.color = textRankChinese.color = isGlobalRanking ? colorGlobalRanking : colorFriendRanking;
		}
		
		if (rewardContent != null) {
			// Rewards are appended without clearing earlier ones, so callers must empty
			// rewardContent before reusing the row.
			foreach (RewardData rewardData in listRewardData) {
				RewardItem rewardItem = Instantiate(rewardItemGo).GetComponent<RewardItem>();
				rewardItem.rewardData = rewardData;
				rewardItem.textAmount.color = isGlobalRanking ? colorGlobalRanking : colorFriendRanking;
				rewardItem.transform.SetParent(rewardContent, false);
			}
		}
	}
}
