/*
 * One selectable row in the invite list. It shows the friend's name, their picture or a default
 * sprite, and a check mark. A click flips the friend data's selection flag and then notifies the
 * listener.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InviteFriendItem : MonoBehaviour, IPointerClickHandler
{    
    public Image    checkMarkImage;

    /// <summary>
    /// Assigning a value redraws the row at once through UpdateContent.
    /// </summary>
    public FacebookInvitableFriendData friendData {
        get {
            return _friendData;
        }
        set {
            _friendData = value;
            UpdateContent();
        }
    }
    private FacebookInvitableFriendData _friendData;
    
    public Text     nameText;
    public Sprite    defualtPicSprite;
    public Image    profilePicImage;
   
    public Action<InviteFriendItem> onClicked;

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void UpdateContent()
    {
        // UpdateContent reads _friendData before any null check, so it is called only after data
        // has been assigned.
        nameText.text = _friendData.name;
        if(_friendData.picture != null)
        {
            // Each redraw builds a new sprite that covers the whole texture, with its pivot at the
            // centre.
            profilePicImage.sprite = Sprite.Create(_friendData.picture, 
                new Rect(0,0,_friendData.picture.width,_friendData.picture.height),
                Vector2.one * 0.5f);
        }
        else
        {
            profilePicImage.sprite = defualtPicSprite;
        }

        UpdateCheckMarkState();
    }

    void UpdateCheckMarkState()
    {
        if(_friendData != null)
            checkMarkImage.gameObject.SetActive(_friendData.isSelected);
        else
            checkMarkImage.gameObject.SetActive(false);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(_friendData != null)
        {
            // Selection is stored on the shared data object, so the popup sees it when it scans
            // for selected friends.
            _friendData.isSelected = !_friendData.isSelected;
            UpdateCheckMarkState();
        }

        // The listener runs even when no data is bound.
        if(onClicked != null) onClicked(this);
    }
}
