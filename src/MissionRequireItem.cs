/*
 * Shows one required item as an icon plus up to five numbered slot images, which are lit or greyed
 * by how much of the requirement is met. Awake maps slot numbers 1 to 5 to child images and to
 * their white and grey sprites. UpdateContent reads those maps, so it relies on Awake having run
 * first. UpdateContent also sets the icon sprite from game data and wires the icon's tooltip
 * through the current main page.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MissionRequireItem : MonoBehaviour
{
	public Sprite whiteSprite1;
	public Sprite whiteSprite2;
	public Sprite whiteSprite3;
	public Sprite whiteSprite4;
	public Sprite whiteSprite5;
	public Sprite greySprite1;
	public Sprite greySprite2;
	public Sprite greySprite3;
	public Sprite greySprite4;
	public Sprite greySprite5;

	private Image _imageIcon;
	private Dictionary<int, Image> _dicImage = new Dictionary<int, Image>();
	private Dictionary<int, Sprite> _dicWhiteSprite = new Dictionary<int, Sprite>();
	private Dictionary<int, Sprite> _dicGreySprite = new Dictionary<int, Sprite>();
	private List<Image> _listImage = new List<Image>();

	void Awake()
	{
		// Keys 1 to 5 match the loop bounds in UpdateContent. If a child name is not found, Find
		// returns null and the GetComponent call here throws.
		_dicImage.Add(1, transform.Find("Image1").GetComponent<Image>());
		_dicImage.Add(2, transform.Find("Image2").GetComponent<Image>());
		_dicImage.Add(3, transform.Find("Image3").GetComponent<Image>());
		_dicImage.Add(4, transform.Find("Image4").GetComponent<Image>());
		_dicImage.Add(5, transform.Find("Image5").GetComponent<Image>());

		_dicWhiteSprite.Add(1, whiteSprite1);
		_dicWhiteSprite.Add(2, whiteSprite2);
		_dicWhiteSprite.Add(3, whiteSprite3);
		_dicWhiteSprite.Add(4, whiteSprite4);
		_dicWhiteSprite.Add(5, whiteSprite5);

		_dicGreySprite.Add(1, greySprite1);
		_dicGreySprite.Add(2, greySprite2);
		_dicGreySprite.Add(3, greySprite3);
		_dicGreySprite.Add(4, greySprite4);
		_dicGreySprite.Add(5, greySprite5);

		_imageIcon = transform.Find("ImageIcon").GetComponent<Image>();
	}

	// Use this for initialization
	void Start()
	{
		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void UpdateContent(int id, int requireAmount, int amount, Color color)
	{
		// The item id must be known to GetItemDataById, because its result is used without a null
		// check.
		_imageIcon.sprite = Singleton<GameDataManager>.Instance.GetItemDataById(id).spriteIcon;
		EventTrigger eventTrigger = _imageIcon.GetComponent<EventTrigger>();
		if (eventTrigger == null)
		{
			eventTrigger = _imageIcon.gameObject.AddComponent<EventTrigger>();
		}
		// Clearing first drops any entries left by an earlier call before the tooltip is
		// registered again on a reused item.
		eventTrigger.triggers.Clear();
		((MainScene)Singleton<SolneNo.UI_Page.PageManager>.Instance.currMainPage).RegistItemDataTooltip(eventTrigger, id);
		// Example: requireAmount 3 and amount 2 hide slots 4 and 5. Slots 1 and 2 get the white
		// sprite tinted with color, and slot 3 gets the grey sprite with a white tint. Hidden
		// slots still have their sprites assigned.
		for (int i = 1; i <= 5; i++)
		{
			if (i > requireAmount)
			{
				_dicImage[i].gameObject.SetActive(false);
			}
			if (amount >= i)
			{
				_dicImage[i].sprite = _dicWhiteSprite[i];
				_dicImage[i].color = color;
			}
			else
			{
				_dicImage[i].sprite = _dicGreySprite[i];
				_dicImage[i].color = Color.white;
			}
		}
	}

	public void UpdateColor(Color color)
	{
		foreach (Image image in _listImage)
		{
			image.color = color;
		}
	}
}
