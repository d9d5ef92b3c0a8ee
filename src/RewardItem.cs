/*
 * UI cell that shows one reward's sprite and amount. Assigning rewardData refreshes both, while
 * SetAmount writes the count with an "x" prefix and a color. Any references left unassigned are
 * found by child name in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour {
    public Image imageReward;
    public Text textAmount;
    public LayoutElement layoutElement;

    private RewardData _rewardData; //顯示ICON 或物品數量
    public RewardData rewardData{
        get{
            return _rewardData;
        }
        set{
            // Null assignments are ignored, so the previous reward and display stay.
            if(value != null){
                _rewardData = value;
                UpdateContent();
            }
        }
    }
    public Sprite sprite{
        get{
            if(imageReward != null){
                return imageReward.sprite;
            }
            return null;
        }
        set{
            if(imageReward != null){
                imageReward.sprite = value;
            }
        }
    }

    [HideInInspector]
    public int id = -1;


    public void SetAmount(int amount)
    {
        this.SetAmount(amount, RestaurantConfig.brownColor);
    }

    public void SetAmount(int amount, Color color)
    {
        // For example, 5 shows "x5", whereas UpdateContent writes only the bare number.
        textAmount.text = "x" + amount.ToString();
        textAmount.color = color;
        textAmount.gameObject.SetActive(true);
    }

	void Start () 
	{
        if(imageReward == null){
            imageReward = transform.Find("Image").GetComponent<Image>();
        }
        if(textAmount == null){
            textAmount = transform.Find("Text").GetComponent<Text>();
        }
        if(layoutElement == null){
            // The layout element is taken from the "Image" child, not from this object.
            layoutElement = transform.Find("Image").GetComponent<LayoutElement>();
        }
	}


    private void UpdateContent()
    {
        // This writes imageReward and textAmount directly, so assigning rewardData before Start
        // needs both set in the Inspector.
        if(_rewardData != null){
            imageReward.sprite = _rewardData.GetSprite();
            textAmount.text = rewardData.amount.ToString();
        }
    }
}
