/*
 * Shows one friend as a row with level, name and icon, and passes its button clicks to the
 * callback. The icon is the cached profile picture for the friend's fbId when it is ready, or the
 * default icon otherwise. A later picture-loaded event for the same id replaces it. The item
 * subscribes to that event in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FriendItem : MonoBehaviour {

    #region Inspector Member
    public Text textLevel;
    public Text textName;
    public Image imageIcon;
    public Image imageHelp;
    public Sprite defaultIcon;
    public Sprite defaultFriendIcon;
    /// <summary>
    /// Receives this item and the clicked button; OnButtonClick does nothing while it is unset.
    /// </summary>
    public Action<FriendItem, Button> callback;
    #endregion

    FriendData _friendData;
    public FriendData friendData
    {
        get
        {
            return _friendData;
        }
        set
        {
            // Assigning null is ignored, so the previous data and display stay in place.
            if (value != null)
            {
                _friendData = value;
                UpdateContent();
            }
        }
    }
    
    /// <summary>
    /// Write-only; it shows or hides the help marker image.
    /// </summary>
    public bool help
    {
        set
        {
            imageHelp.gameObject.SetActive(value);
        }
    }

    #region Event Functions
    void Awake()
    {
        // Subscribing in Awake also catches pictures that finish loading before Start; because the
        // event is static, the matching unsubscribe in OnDestroy keeps it from calling a destroyed
        // item.
        FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
    }

    void Start ()
    {
		// Resets the rotation and scale to identity.
		GetComponent<RectTransform>().localRotation = Quaternion.identity;
		GetComponent<RectTransform>().localScale = Vector3.one;
    }
	
	void Update ()
    {
	}

    void OnDestroy()
    {
        FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
    }
    #endregion

    void UpdateContent()
    {
        this.textLevel.text = _friendData.level.ToString();
        this.textName.text = _friendData.name;

        if (!string.IsNullOrEmpty(friendData.fbId))
        {                         
            // When the picture is reported ready but the texture is null, the sprite is left
            // unchanged rather than set to the default.
            if(Singleton<FacebookController>.Instance.IsProfilePicReady(friendData.fbId, true))
            {
                Texture2D texture = Singleton<FacebookController>.Instance.GetProfilePic(friendData.fbId, true);
                if(texture != null)
                    imageIcon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
			else
			{
				imageIcon.sprite = defaultIcon;
			}
        }
        else
        {
            imageIcon.sprite = defaultIcon;
        }
    }

	/// <summary>
	/// Fills the row from the game's default friend data and icon without touching _friendData.
	/// </summary>
	public void SetDefaultFriendContent()
	{
		this.textLevel.text = Singleton<GameDataManager>.Instance.defaultFriendData.level.ToString();
		this.textName.text = Singleton<GameDataManager>.Instance.defaultFriendData.name;
        this.imageIcon.sprite = defaultFriendIcon;
	}

    public void OnButtonClick(Button button)
    {
        if (callback != null)
        {
            callback(this, button);
        }
    }

    #region FB Callback
    void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
    {
        // Compares the id with string.Empty; a null fbId passes this test but cannot equal a
        // non-null id from the event.
        if(friendData != null && friendData.fbId != string.Empty)
        {
            if(friendData.fbId == fbUserId)
            {
                imageIcon.sprite = Sprite.Create(texture, new Rect(0.0f, 0.0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
    }
    #endregion
}
