/*
 * Shows one row of the mail list as either a friend-mission notice, a friend-request message or a
 * gift. The row's content comes from whichever data property is assigned. Each setter stores a
 * non-null value and redraws through UpdateContent, which takes mission data first, then friend
 * data, and otherwise the gift. Button presses pass through OnButtonClick to the owner's callback
 * along with this row. Each row subscribes to the profile-picture-loaded event for its whole
 * lifetime, so a picture that finishes loading later can replace a friend row's default icon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MailItem : MonoBehaviour
{
        /// <summary>
        /// Shown whenever no profile picture is available yet or the friend has no fbId.
        /// </summary>
        public Sprite defaultIcon;

        /// <summary>
        /// Frame and background for gifts whose sender is not found in the friend list.
        /// </summary>
        public Sprite giftBgSprite;
        public Sprite giftFrameSprite;

        /// <summary>
        /// Used by friend-mission rows and by gifts whose sender is a known friend.
        /// </summary>
        public Sprite friendMissionBgSprite;
        public Sprite friendMissionFrameSprite;

        /// <summary>
        /// 點擊回調函數
        /// </summary>
        public Action<MailItem, Button> callback;

        /// <summary>
        /// 拒絕成為好友
        /// </summary>
        public Button buttonReject;

        /// <summary>
        /// 內容底圖
        /// </summary>
        public Image imageFrame;

        /// <summary>
        /// 禮物底圖
        /// </summary>
        public Image imageBg;

        /// <summary>
        /// 禮物 icon
        /// </summary>
        public Image imageIcon;

        /// <summary>
        /// 標題
        /// </summary>
        public Text textTitle;

        /// <summary>
        /// 原因
        /// </summary>
        public Text textReason;

        /// <summary>
        /// 數量
        /// </summary>
        public Text textAmount;

        /// <summary>
        /// 接受按鈕中文
        /// </summary>
        public Text textButtonAcceptChinese;

        /// <summary>
        /// 接受按鈕英文
        /// </summary>
        public Text textButtonAcceptEnglish;

        private FriendData _friendData;

        public FriendData friendData
        {
            get
            {
                return _friendData;
            }

            // A null assignment is ignored, so the earlier data stays and no redraw happens. A row
            // can't be cleared back through this property.
            set
            {
                if (value != null)
                {
                    _friendData = value;

                    UpdateContent();
                }
            }
        }

        private GiftData _giftData;

        public GiftData giftData
        {
            get
            {
                return _giftData;
            }

            set
            {
                if (value != null)
                {
                    _giftData = value;

                    UpdateContent();
                }
            }
        }


        private FriendMissionData _friendMissionData;

        public FriendMissionData friendMissionData
        {
            get
            {
                return _friendMissionData;
            }

            set
            {
                if (value != null)
                {
                    _friendMissionData = value;

                    UpdateContent();
                }
            }
        }
        #region Unity

        void Awake()
        {
            // Runs for every instance, so each row gets every profile-picture event and filters it
            // in OnFbProfilePicLoaded. The matching unsubscribe is in OnDestroy.
            FacebookControllerEvent.onProfilePicLoaded += OnFbProfilePicLoaded;
        }

        // Use this for initialization
        void Start()
        {
            // Each lookup only fills a reference left empty in the inspector. UpdateContent, which
            // the setters can call before Start, reads these same fields.
            if (imageFrame == null)
            {
                imageFrame = transform.Find("ImageIconFrame").GetComponent<Image>();
            }

            if (imageBg == null)
            {
                imageBg = GetComponent<Image>();
            }

            if (imageIcon == null)
            {
                imageIcon = transform.Find("ImageIconFrame/ImageIcon").GetComponent<Image>();
            }

            if (buttonReject == null)
            {
                buttonReject = transform.Find("ButtonReject").GetComponent<Button>();
            }

            if (textTitle == null)
            {
                textTitle = transform.Find("ImageTitleBg/TextTitle").GetComponent<Text>();
            }

            if (textReason == null)
            {
                textReason = transform.Find("TextReason").GetComponent<Text>();
            }

            if (textAmount == null)
            {
                textAmount = transform.Find("ImageIconFrame/TextAmount").GetComponent<Text>();
            }

            if (textButtonAcceptChinese == null)
            {
                textButtonAcceptChinese = transform.Find("ButtonAccept/TextChinese").GetComponent<Text>();
            }

            if (textButtonAcceptEnglish == null)
            {
                textButtonAcceptEnglish = transform.Find("ButtonAccept/TextEnglish").GetComponent<Text>();
            }

            // Forces neutral local rotation and unit scale, whatever values the row had after
            // being placed under its parent.
            GetComponent<RectTransform>().localRotation = Quaternion.identity;
            GetComponent<RectTransform>().localScale = Vector3.one;
        }

        void OnDestroy()
        {
            // Without this, the static event would keep calling into a destroyed row.
            FacebookControllerEvent.onProfilePicLoaded -= OnFbProfilePicLoaded;
        }

        // Update is called once per frame
        void Update()
        {

        }

        #endregion

        /// <summary>
        /// 更新 UI 顯示內容
        /// </summary>
        private void UpdateContent()
        {
            // A row holding more than one kind of data shows only the first of mission, friend,
            // gift.
            if (_friendMissionData != null)
            {
                // If the target user is not in the friend list, Find returns null and the row shows
                // no name and the default icon.
                FriendData missionFriend = Singleton<GameDataManager>.Instance.userData.listFriend.Find(f => f.id == _friendMissionData.toUserId);
                // Example: for friend "Amy" the title reads "Amy餐廳取消訂單". With no matching friend
                // it becomes just "餐廳取消訂單".
                textTitle.text = (missionFriend != null ? missionFriend.name : string.Empty) + "餐廳取消訂單";
                textReason.text = string.Empty;

                this.imageFrame.sprite = friendMissionFrameSprite;
                this.imageBg.sprite = friendMissionBgSprite;

                buttonReject.gameObject.SetActive(false);

                // Mission rows never receive late pictures, because OnFbProfilePicLoaded checks
                // only _friendData. A picture that is not ready here leaves the default icon on
                // this row.
                if (missionFriend != null && !string.IsNullOrEmpty(missionFriend.fbId))
                {
                    // When the picture is ready but GetProfilePic returns null, the icon keeps
                    // whatever sprite it had before.
                    if (Singleton<FacebookController>.Instance.IsProfilePicReady(missionFriend.fbId, true))
                    {
                        Texture2D profilePic = Singleton<FacebookController>.Instance.GetProfilePic(missionFriend.fbId, true);
                        if (profilePic != null)
                        {
                            // Wraps the whole texture with a centred pivot.
                            imageIcon.sprite = Sprite.Create(profilePic, new Rect(0, 0, profilePic.width, profilePic.height), new Vector2(0.5f, 0.5f));
                        }
                    }
                    else
                    {
                        imageIcon.sprite = this.defaultIcon;
                    }
                }
                else
                {
                    imageIcon.sprite = this.defaultIcon;
                }
            }
            else if (_friendData != null)
            {
                // The accept-button labels change only for kAcceptMail. Other statuses keep the
                // prefab's labels.
                if (_friendData.status == FriendData.FriendStatus.kAcceptMail)
                {
                    buttonReject.gameObject.SetActive(false);
                    textTitle.text = _friendData.name + "答應成為你的好友";
                    textReason.text = "好友邀請";

                    textButtonAcceptChinese.text = "確定";
                    textButtonAcceptEnglish.text = "Confirm";
                }
                else if (_friendData.status == FriendData.FriendStatus.kReject)
                {
                    buttonReject.gameObject.SetActive(false);
                    textTitle.text = _friendData.name + "拒絕成為你的好友";
                    textReason.text = "好友邀請";
                }
                else if (_friendData.status == FriendData.FriendStatus.kRequestTo)
                {
                    textTitle.text = _friendData.name + "想成為你的好友";
                    textReason.text = "好友邀請";
                }

                // A missing picture shows the default icon now. OnFbProfilePicLoaded swaps it in
                // when the load for this fbId completes.
                if (!string.IsNullOrEmpty(friendData.fbId))
                {
                    if (Singleton<FacebookController>.Instance.IsProfilePicReady(friendData.fbId, true))
                    {
                        Texture2D profilePic = Singleton<FacebookController>.Instance.GetProfilePic(friendData.fbId, true);
                        if (profilePic != null)
                        {
                            imageIcon.sprite = Sprite.Create(profilePic, new Rect(0, 0, profilePic.width, profilePic.height), new Vector2(0.5f, 0.5f));
                        }
                    }
                    else
                    {
                        imageIcon.sprite = this.defaultIcon;
                    }
                }
                else
                {
                    imageIcon.sprite = this.defaultIcon;
                }

            }
            else
            {
                // Reached only when neither mission nor friend data is set, so giftData must be
                // assigned by then.
                string giftItemReasonString = string.Empty;
                // Gift Config.
                if (_giftData.giftType == GiftData.GiftType.kCurrency)
                {
                    // Currency gifts choose the icon and label by giftId. Example: giftId 1 with
                    // amount 500 shows the coin icon and "金幣 X 500". giftId 3 and ids outside 1–7
                    // change neither, so the reason text stays empty.
                    switch (_giftData.giftId)
                    {
                        case 1:
                            imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
                            giftItemReasonString = "金幣 X " + _giftData.amount.ToString();
                            break;

                        case 2:
                            imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);
                            giftItemReasonString = "鑽石 X " + _giftData.amount.ToString();
                            break;

                        case 3:
                            break;

                        case 4:
                            imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon1);
                            giftItemReasonString = "金卷 X " + _giftData.amount.ToString();
                            break;

                        case 5:
                            imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon2);
                            giftItemReasonString = "銀卷 X " + _giftData.amount.ToString();
                            break;

                        case 6:
                            imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoupon3);
                            giftItemReasonString = "銅卷 X " + _giftData.amount.ToString();
                            break;

                        case 7:
                            imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                            giftItemReasonString = "經驗 " + _giftData.amount.ToString();
                            break;
                    }
                }
                else if (_giftData.giftType == GiftData.GiftType.kItem)
                {
                    // The looked-up item is used without a null check, so the giftId must exist in
                    // the item data.
                    ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(_giftData.giftId);
                    imageIcon.sprite = itemData.spriteIcon;
                    giftItemReasonString = itemData.name;
                }
                else if (_giftData.giftType == GiftData.GiftType.kCloth)
                {
                    ClothData clothData = Singleton<GameDataManager>.Instance.GetClothDataById(_giftData.giftId);
                    // Cloth gifts all share the "cloth" asset icon. Only the name comes from the
                    // cloth data.
                    imageIcon.sprite = Singleton<AssetManager>.Instance.GetObjectByName("cloth") as Sprite;
                    giftItemReasonString = clothData.name;
                }
                else if (_giftData.giftType == GiftData.GiftType.kStaff)
                {
                    StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(_giftData.giftId);
                    imageIcon.sprite = staffData.spriteIcon;
                    giftItemReasonString = staffData.name;
                }

                // Only gift rows recolour the title. Friend and mission rows keep the prefab
                // colour.
                textTitle.color = RestaurantConfig.greenColor;
                textReason.text = giftItemReasonString;
                textAmount.text = _giftData.amount.ToString();

                // A sender id of -1 takes the title from the gift's own reason string and sets
                // neither frame nor background, so the prefab's sprites remain.
                if (_giftData.senderGameUserId == -1)
                {
                    textTitle.text = _giftData.GetReasonString();
                }
                else
                {
                    FriendData tempFriendData = Singleton<GameDataManager>.Instance.userData.listFriend.Find(f => f.id == _giftData.senderGameUserId);
                    if (tempFriendData != null)
                    {
                        textTitle.text = tempFriendData.name + "餐廳完成訂單";
                        this.imageFrame.sprite = friendMissionFrameSprite;
                        this.imageBg.sprite = friendMissionBgSprite;
                    }
                    else
                    {
                        textTitle.text = _giftData.GetReasonString();
                        this.imageFrame.sprite = giftFrameSprite;
                        this.imageBg.sprite = giftBgSprite;
                    }
                }              

                // Gift rows never offer reject.
                buttonReject.gameObject.SetActive(false);
            }
        }

        public void OnButtonClick(Button button)
        {
            if (this.callback != null)
            {
                this.callback(this, button);
            }
        }



        /// <summary>
        /// fb 圖片加載完成回調
        /// </summary>
        /// <param name="fbUserId"></param>
        /// <param name="texture"></param>
        private void OnFbProfilePicLoaded(string fbUserId, Texture2D texture)
        {
            // Any row can receive this event. The icon changes only when this row's friend data
            // has a non-empty fbId equal to the loaded user's id.
            if (_friendData != null && _friendData.fbId != string.Empty && _friendData.fbId == fbUserId)
            {
                imageIcon.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            }
        }
}
