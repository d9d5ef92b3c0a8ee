/*
 * Drives one production slot: it shows the unlock price, the item being produced, a countdown and
 * an instant-complete cost. Status is derived on every read from the production data, the lock
 * flag, the count flag and server time. Setting productionData or isLocked, or calling StartCount
 * or StopCount, redraws the slot through UpdateContent. While counting, Update ticks the countdown
 * each frame, and when time runs out it hides the countdown and fires doneCallback. Button clicks
 * go to callbacks that the owner assigns.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProductionSlot : MonoBehaviour
{
	public enum Status
	{
		Empty,
		Waiting,
		Producing,
		Completed,
		Locked
	}
	
	/// <summary>
	/// Separates Waiting from Producing: data whose finish time has not been reached counts as
	/// Producing only after StartCount sets this flag.
	/// </summary>
	private bool _startCount = false;
	public int productionIndex = 0;
	public Transform unlockContent;
	public Transform productionContent;
	public Transform countDownContent;
	public Text textPrice;
	public Text textWait;
	public Image imageIcon;
	public Image imageCountDown;
	public Image imageInstantCompletePrice;

	public Text textQuantity;
	public Text textInstantCompleteCost;
	public Text textRemainTime;

	public System.Action unlockCallback;
	public System.Action<ProductionSlot> collectCallback;
	public System.Action doneCallback;
	public System.Action<ProductionSlot> instantCompleteCallback;

	private ProductionData _productionData;
	/// <summary>
	/// Returns -1 with no data; otherwise it returns the seconds left, clamped to 0..duration.
	/// Example: finishTime 1000, server time 940 and duration 120 give 60, while server time 1100
	/// gives 0.
	/// </summary>
	public double remainTime
	{
		get
		{
			if(productionData == null)
			{
				return -1;
			}
			return Mathf.Clamp((float)(productionData.finishTime - Singleton<GameDataManager>.Instance.serverTime), 0f, (float)productionData.duration);
		}
	}
	public ProductionData productionData
	{
		get
		{
			return _productionData;
		}
		set
		{
			_productionData = value;
			UpdateContent();
		}
	}

	private bool _isLocked = false;
	public bool isLocked
	{
		get
		{
			return _isLocked;
		}
		set
		{
			_isLocked = value;
			UpdateContent();
		}
	}

	/// <summary>
	/// With no data, the lock flag chooses Locked or Empty, so isLocked is ignored once data is
	/// set. With data, reaching finishTime wins over the count flag, so a finished slot reads
	/// Completed even if StartCount was never called.
	/// </summary>
	public Status status
	{
		get
		{
			if(_productionData == null)
			{
				if (_isLocked)
				{
					return Status.Locked;
				}
				else
				{
					return Status.Empty;
				}
			}
			else
			{
				if (Singleton<GameDataManager>.Instance.serverTime >= productionData.finishTime)
				{
					return Status.Completed;
				}
				
				if (!_startCount)
				{
					return Status.Waiting;
				}
				else
				{
					return Status.Producing;
				}
				
			}
		}
	}

	void Awake()
	{
		if(unlockContent == null)
		{
			unlockContent = transform.Find("UnlockContent");
		}
		if(productionContent == null)
		{
			productionContent = transform.Find("ProductionContent");
		}
		if(countDownContent == null)
		{
			countDownContent = transform.Find("CountDownContent");
		}
		if(textPrice == null)
		{
			textPrice = unlockContent.Find("PriceContent/Text").GetComponent<Text>();
		}
		if(imageIcon == null)
		{
			imageIcon = transform.Find("ProductionContent/ImageIcon").GetComponent<Image>();
		}
		if(imageCountDown == null)
		{
			imageCountDown = transform.Find("CountDownContent/ImageCountDown").GetComponent<Image>();
		}
		if (textQuantity == null)
		{
			textQuantity = transform.Find("ProductionContent/TextQuantity").GetComponent<Text>();
		}
		if (imageInstantCompletePrice == null)
		{
			imageInstantCompletePrice = transform.Find("CountDownContent/ImageInstantBg").GetComponent<Image>();
		}
		if (textInstantCompleteCost == null)
		{
			textInstantCompleteCost = imageInstantCompletePrice.transform.Find("InstantContent/TextInstant").GetComponent<Text>();
		}
		if (textRemainTime == null)
		{
			textRemainTime = transform.Find("CountDownContent/TextCountDown").GetComponent<Text>();
		}
		if (textWait == null)
		{
			textWait = transform.Find("CountDownContent/TextWaiting").GetComponent<Text>();
		}

		// Forces identity rotation and unit scale on this rect, whatever parent it was placed
		// under.
		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		// During tutorial steps 2 and 3 the countdown freezes: the display is not refreshed and
		// doneCallback is not fired.
		if (Singleton<TutorialManager>.Instance.IsTutorial())
		{
			if (Singleton<TutorialManager>.Instance.tutorialStep == 2 || Singleton<TutorialManager>.Instance.tutorialStep == 3)
			{
				return;
			}
		}

		if (_startCount)
		{
			double remainTime = this.remainTime;
			if(remainTime > 0)
			{
				// The fill falls from 1 toward 0 as time passes. Example: 60 seconds left of a
				// 120-second duration gives 0.5.
				imageCountDown.fillAmount = (float)remainTime / productionData.duration;
                // The seconds are shown as a time of day, so 3600 or more switches to "HH:mm:ss";
                // a value of 24 hours or more would wrap around.
                textRemainTime.text = new System.DateTime(System.TimeSpan.FromSeconds(remainTime).Ticks).ToString(remainTime >= 3600 ? "HH:mm:ss" : "mm:ss");
				// Costs one unit per started 300 seconds, so 301 seconds cost 2 and 300 seconds
				// cost 1. The "1" fallback covers a zero result.
				int cost = (int)Mathf.Ceil((float)remainTime / 300f);
				textInstantCompleteCost.text = cost > 0 ? cost.ToString() : "1";
			}
			else
			{
				// Clearing the flag first means this branch runs once per countdown, so
				// doneCallback fires only once.
				_startCount = false;
				imageCountDown.fillAmount = 0f;
				countDownContent.gameObject.SetActive(false);
				if(doneCallback != null)
				{
					doneCallback();
				}
			}
		}
	}

	private void UpdateContent()
	{
		// Unity's overloaded equality makes this check true after the object is destroyed, so
		// property setters called on a destroyed slot do nothing.
		if(this == null || gameObject == null)
		{
			return;
		}

		// Locked and Empty hide the product. The other three states share the icon and quantity
		// and differ only in which countdown parts are shown.
		switch (status)
		{
			case Status.Locked:
				unlockContent.gameObject.SetActive(true);
				productionContent.gameObject.SetActive(false);
				textPrice.text = Singleton<GameDataManager>.Instance.facilitySlotUnlockCost.ToString();
				imageCountDown.fillAmount = 1f;
				_startCount = false;
				countDownContent.gameObject.SetActive(false);
				break;
			case Status.Empty:
				unlockContent.gameObject.SetActive(false);
				imageCountDown.fillAmount = 0f;
				productionContent.gameObject.SetActive(false);
				countDownContent.gameObject.SetActive(false);
				break;
			case Status.Waiting:
			case Status.Producing:
			case Status.Completed:

				unlockContent.gameObject.SetActive (false);
				productionContent.gameObject.SetActive (true);

				// The item id must resolve in game data, because spriteIcon is read without a null
				// check.
				ItemData result = Singleton<GameDataManager>.Instance.GetItemDataById(productionData.itemID);
				imageIcon.sprite = result.spriteIcon;
				textQuantity.text = productionData.amount.ToString ();

				if (status == Status.Waiting)
				{
					textWait.gameObject.SetActive(true);
					textRemainTime.gameObject.SetActive(false);
					countDownContent.gameObject.SetActive(true);
					imageInstantCompletePrice.gameObject.SetActive(false);
                    imageCountDown.fillAmount = 1f;
					// Waiting shows a full bar and the waiting text. The cost text is still
					// computed, although its price image is hidden.
					int cost = (int)Mathf.Ceil((float)remainTime / 300f);
					textInstantCompleteCost.text = cost > 0 ? cost.ToString() : "1";
				}
				else if (status == Status.Producing)
				{
					textWait.gameObject.SetActive(false);
					textRemainTime.gameObject.SetActive(true);
					countDownContent.gameObject.SetActive(true);
					imageInstantCompletePrice.gameObject.SetActive(true);
					textRemainTime.text = new System.DateTime(System.TimeSpan.FromSeconds(remainTime).Ticks).ToString(remainTime >= 3600 ? "HH:mm:ss" : "mm:ss");
					imageCountDown.fillAmount = (float)remainTime / productionData.duration;
					int cost = (int)Mathf.Ceil((float)remainTime / 300f);
					textInstantCompleteCost.text = cost > 0 ? cost.ToString() : "1";
				}
				else if(status == Status.Completed)
				{
					countDownContent.gameObject.SetActive(false);
					imageCountDown.fillAmount = 0f;
				}
				break;
		}
	}

	/// <summary>
	/// Used to move a slot from Waiting to Producing; StopCount reverses this unless the finish
	/// time has already passed.
	/// </summary>
	public void StartCount()
	{
		_startCount = true;
		UpdateContent();
	}

	public void StopCount()
	{
		_startCount = false;
		UpdateContent();
	}

	/// <summary>
	/// Buttons are told apart by a substring of their name. A Production click collects when the
	/// slot is Completed and otherwise requests instant completion, which includes the Waiting
	/// state.
	/// </summary>
	public void OnButtonClick(Button button)
	{
		if(button.name.Contains("Unlock"))
		{
			if(unlockCallback != null)
			{
				unlockCallback();
			}
		}
		else if(button.name.Contains("Production"))
		{
			if(status == Status.Completed)
			{
				if(collectCallback != null)
				{
					collectCallback(this);
				}
			}
			else
			{
				if(instantCompleteCallback != null)
				{
					instantCompleteCallback(this);
				}
			}
		}
	}
}
