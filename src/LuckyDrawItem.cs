/*
 * Presents one lucky-draw result. It plays a machine animation chosen by grade and shows the
 * reward as a character or an icon. It also fills a notice that reports either the reward or a
 * duplicate paid out as coin. Start fills unassigned references from child paths, hides the
 * notice, and routes the machine's animation events to OnAnimationEvent. The "GetReward" event
 * pops the notice in; other events play as sounds. SetReward uses references that Start fills, so
 * it must be called after Start has run.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;
using Dorretra.ResourceManager;

public class LuckyDrawItem : MonoBehaviour
{
    public Animator animator;
    public UICharacter uiCharacter;
    public IconBase itemIcon;
    public AnimationCallback animationCallback;
    public Transform noticeContent;
    public Transform noticeGetRewardContent;
    public Transform noticeDuplicatedContent;
    public Text textGetReward;
    public Text textDuplicated;
    public Image imageClothCoin;
    public Text textClothCoinAmount;
    public Action<LuckyDrawItem> callback;

    void Awake()
    {

    }

    void Start()
    {
        if (animator == null)
        {
            animator = transform.Find("LuckyDrawMachine").GetComponent<Animator>();
        }

        if (uiCharacter == null)
        {
            uiCharacter = transform.Find("LuckyDrawMachine/Ball/WhatYouGet/UICharacter").GetComponent<UICharacter>();
        }

        if (itemIcon == null)
        {
            itemIcon = transform.Find("LuckyDrawMachine/Ball/WhatYouGet/IconBase").GetComponent<IconBase>();
        }

        if (noticeContent == null)
        {
            noticeContent = transform.Find("NoticeContent");
        }

        // The notice stays hidden until the animation raises its "GetReward" event.
        noticeContent.gameObject.SetActive(false);

        if (noticeGetRewardContent == null)
        {
            noticeGetRewardContent = transform.Find("NoticeContent/TextGetReward");
        }

        if (noticeDuplicatedContent == null)
        {
            noticeDuplicatedContent = transform.Find("NoticeContent/HLayoutGroup");
        }

        if (textGetReward == null)
        {
            textGetReward = transform.Find("NoticeContent/TextGetReward").GetComponent<Text>();
        }

        if (textDuplicated == null)
        {
            textDuplicated = transform.Find("NoticeContent/HLayoutGroup/TextDuplicated").GetComponent<Text>();
        }

        if (imageClothCoin == null)
        {
            imageClothCoin = transform.Find("NoticeContent/HLayoutGroup/RewardContent/ImageReward").GetComponent<Image>();
        }

        if (textClothCoinAmount == null)
        {
            textClothCoinAmount = transform.Find("NoticeContent/HLayoutGroup/RewardContent/TextRewardAmount").GetComponent<Text>();
        }

        if (animationCallback == null)
        {
            animationCallback = transform.Find("LuckyDrawMachine").GetComponent<AnimationCallback>();
        }

        // Animation events raised on the machine object reach this component only through this
        // subscription.
        animationCallback.eventCallback = OnAnimationEvent;

        GetComponent<RectTransform>().localPosition = Vector3.zero;
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    public void SetReward(LuckyDrawResultData data)
    {
        // The grade picks the animator state name. A grade outside these three plays no state.
        switch (data.grad)
        {
            case LuckyDrawResultData.Grad.Gold:
                {
                    animator.Play("gold");
                    break;
                }

            case LuckyDrawResultData.Grad.Silver:
                {
                    animator.Play("silver");
                    break;
                }

            case LuckyDrawResultData.Grad.Normal:
                {
                    animator.Play("normal");
                    break;
                }
        }

        switch (data.resultType)
        {
            case LuckyDrawResultData.Type.Staff:
                {
                    uiCharacter.gameObject.SetActive(true);
                    StaffData staffData = Singleton<GameDataManager>.Instance.GetStaffDataById(data.id);
                    uiCharacter.UpdateCharacter(staffData.id, staffData.defaultClothId);

                    // The label text holds a "name" placeholder that is replaced with the reward's
                    // name. The Currency case leaves the label unchanged.
                    textGetReward.text = textGetReward.text.Replace("name", staffData.name);
                    break;
                }

            case LuckyDrawResultData.Type.Currency:
                {
                    itemIcon.gameObject.SetActive(true);
                    // For currency rewards, data.id holds the CurrencyData.Type value.
                    CurrencyData.Type type = (CurrencyData.Type)data.id;
                    itemIcon.sprite = CurrencyData.GetSpriteByType(type);
                    break;
                }

            case LuckyDrawResultData.Type.Item:
                {
                    itemIcon.gameObject.SetActive(true);
                    ItemData itemData = Singleton<GameDataManager>.Instance.GetItemDataById(data.id);
                    itemIcon.sprite = itemData.spriteIcon;

                    textGetReward.text = textGetReward.text.Replace("name", itemData.name);
                    break;
                }

            case LuckyDrawResultData.Type.Cloth:
                {
                    uiCharacter.gameObject.SetActive(true);
                    ClothData clothData = Singleton<GameDataManager>.Instance.GetClothDataById(data.id);
                    // A cloth reward is shown on character 0 wearing that cloth.
                    uiCharacter.UpdateCharacter(0, clothData.id);

                    textGetReward.text = textGetReward.text.Replace("name", clothData.name);
                    break;
                }
        }

        // A positive clothCoin marks a duplicate. Exactly one of the two notice rows is active:
        // the get-reward text or the duplicate row.
        noticeGetRewardContent.gameObject.SetActive(data.clothCoin <= 0);
        noticeDuplicatedContent.gameObject.SetActive(data.clothCoin > 0);

        if (data.clothCoin > 0)
        {
            // The duplicate lookup uses data.id as a cloth id. When none is found, the placeholder
            // text stays, but the coin icon and amount are still set.
            ClothData clothData = Singleton<GameDataManager>.Instance.GetClothDataById(data.id);

            if (clothData != null)
            {
                textDuplicated.text = textDuplicated.text.Replace("name", clothData.name);
            }

            imageClothCoin.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
            textClothCoinAmount.text = data.clothCoin.ToString();
        }
    }

    public void GetReward(Button button)
    {
        if (callback != null)
        {
            callback.Invoke(this);
        }
    }

    public void OnAnimationEvent(string param, GameObject gameObject)
    {
        if (param == "GetReward")
        {
            Sequence animatingGetReward = DOTween.Sequence();

            animatingGetReward.AppendCallback(() => { noticeContent.gameObject.SetActive(true); });
            // From() animates the notice from scale 0 up to its current scale over 0.2 s, right
            // after the callback above activates it.
            animatingGetReward.Append(noticeContent.transform.DOScale(0.0f, 0.2f).From());

            if (Singleton<TutorialManager>.Instance.IsTutorial())
            {
                // In the tutorial, the sequence waits 0.5 s after the pop-in and then advances the
                // tutorial step.
                animatingGetReward.AppendInterval(0.5f);
                animatingGetReward.AppendCallback(() => { Singleton<TutorialManager>.Instance.TutorialNext(); });
            }

            animatingGetReward.Play();
        }
        else
        {
            // Any other event parameter is passed as the name of a sound to play.
            RestaurantAudio.Instance.PlaySound(param);
        }
    }

    public void OnButtonClick(Button button)
    {
        // Only the confirm button is handled; it forwards to GetReward, which invokes callback
        // with this item.
        switch (button.name)
        {
            case "ButtonConfirm":
                {
                    GetReward(button);
                    break;
                }
        }
    }
}
