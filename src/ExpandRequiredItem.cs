/*
 * Shows one required item as an icon plus an amount/requirement label, tinted green when the
 * requirement is met and red when it is short.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpandRequiredItem : MonoBehaviour
{
    public Text _textAmount;
    public Image _imageIcon;
    protected IconData _iconData;

    public virtual IconData iconData
    {
        get
        {
            return _iconData;
        }
        set
        {
            _iconData = value;
            try {
                // An exception here, such as a null value, is logged and leaves the previous
                // sprite in place.
                _imageIcon.sprite = _iconData.spriteIcon;
            }
            catch (System.Exception e) {
                Debug.Log(e.Message);
            }
        }
    }

    protected virtual void Awake()
    {
        _imageIcon = transform.Find("Image/Image").GetComponent<Image>();
        _textAmount = transform.Find("Image/Text").GetComponent<Text>();
    }

    private void Start()
    {
        transform.localScale = Vector3.one;
    }

    public void SetAmount(int amount, int require)
    {
        _textAmount.text = amount + "/" + require;
        // Example: SetAmount(3, 5) shows "3/5" in red; SetAmount(5, 5) shows "5/5" in green.
        _textAmount.color = amount >= require ? RestaurantConfig.greenColor : RestaurantConfig.redColor;
    }
}
