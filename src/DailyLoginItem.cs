/*
 * Shows one day of a daily-login reward strip: a day label, a row of reward icons cloned from a
 * template, and two overlay images whose state marks the day as past, current or upcoming.
 * DailyLoginPage creates one item per day and calls UpdateContent once. For the current day,
 * PlayFinish runs a DOTween sequence, and when it completes it fires callback, which the page uses
 * to allow closing.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class DailyLoginItem : MonoBehaviour
{
    [FormerlySerializedAs("textDay")]
    public Text textDay;
    [FormerlySerializedAs("rewardContent")]
    public Transform rewardContent;
    [FormerlySerializedAs("rewardItemGo")]
    public GameObject rewardItemGo;
    [FormerlySerializedAs("imageDim")]
    public Image imageDim;
    [FormerlySerializedAs("imageFinish")]
    public Image imageFinish;
    /// <summary>
    /// Invoked when PlayFinish's sequence completes; the owner assigns it, and it may be null.
    /// </summary>
    public System.Action callback;

    // Use this for initialization
    void Start()
    {
        // Each lookup only fills a reference left empty in the inspector, using fixed child names;
        // if a child is missing, GetComponent is called on null and throws.
        if (textDay == null)
        {
            textDay = transform.Find("TextDay").GetComponent<Text>();
        }

        if (rewardContent == null)
        {
            rewardContent = transform.Find("RewardContent");
        }

        if (imageDim == null)
        {
            imageDim = transform.Find("ImageDim").GetComponent<Image>();
        }

        if (imageFinish == null)
        {
            imageFinish = transform.Find("ImageFinish").GetComponent<Image>();
        }

        // Forces identity rotation and unit scale so the item renders upright and at its authored
        // size under whatever parent it was placed in.
        GetComponent<RectTransform>().localRotation = Quaternion.identity;
        GetComponent<RectTransform>().localScale = Vector3.one;
    }

    /// <summary>
    /// When called right after Instantiate this runs before Start, so textDay, rewardContent and
    /// the overlays must already be set on the prefab. For example, progress 3 plays the animation
    /// on day 3, marks days 1–2 finished and leaves day 4 onward plain.
    /// </summary>
    public void UpdateContent(int progress, int day, List<DailyLoginRewardData> listDailyLoginRewardData)
    {
        // Two-digit padding gives labels such as DAY03 or DAY12.
        textDay.text = "DAY" + day.ToString("00");

        if (listDailyLoginRewardData != null)
        {
            foreach (DailyLoginRewardData d in listDailyLoginRewardData)
            {
                RewardItem rewardItem = Instantiate(rewardItemGo).GetComponent<RewardItem>();
                rewardItem.rewardData = d.rewardData;
                rewardItem.transform.SetParent(rewardContent, false);
                // Amount text is drawn in white; a null list leaves the reward row empty.
                rewardItem.SetAmount(d.rewardData.amount, Color.white);
            }
        }

        if (progress == day)
        {
            PlayFinish();
        }
        else if (progress > day)
        {
            Finished();
        }
        else
        {
            NotFinish();
        }
    }

    public void NotFinish()
    {
        imageDim.gameObject.SetActive(false);
        imageFinish.gameObject.SetActive(false);
    }

    public void Finished()
    {
        imageDim.gameObject.SetActive(true);
        imageFinish.gameObject.SetActive(true);
    }

    public void PlayFinish()
    {
        // Both overlays hide at 0 s and stay hidden for 1.5 s, then reappear at 1.5 s. The dim
        // image then fades in from transparent while the finish image shrinks from triple size,
        // both over 0.2 s, so the sequence ends at 1.7 s.
        Sequence finishSequence = DOTween.Sequence();
        finishSequence.AppendCallback(() => { imageDim.gameObject.SetActive(false); });
        finishSequence.AppendCallback(() => { imageFinish.gameObject.SetActive(false); });
        finishSequence.AppendInterval(1.5f);
        finishSequence.AppendCallback(() => { imageDim.gameObject.SetActive(true); });
        finishSequence.AppendCallback(() => { imageFinish.gameObject.SetActive(true); });
        // From() tweens from alpha 0 to the image's current alpha, so the dim returns to its
        // authored opacity.
        finishSequence.Append(imageDim.DOFade(0.0f, 0.2f).From());
        // Inserted at the absolute 1.5 s mark so it runs alongside the fade instead of after it.
        finishSequence.Insert(1.5f, imageFinish.transform.DOScale(3.0f, 0.2f).From());
        finishSequence.OnComplete(FinishComplete);
        finishSequence.Play();
    }

    public void FinishComplete()
    {
        if (callback != null)
        {
            callback();
        }
    }
}
