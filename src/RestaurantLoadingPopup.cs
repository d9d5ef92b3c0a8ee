/*
 * Loading popup with two assignable objects, named for Chinese and English, and no extra behavior.
 */
using SolneNo.UI_Page;
using UnityEngine;
using UnityEngine.UI;

public class RestaurantLoadingPopup : LoadingPopupPage
{
    public GameObject zhObject;
    public GameObject engObject;

    protected override void Start()
    {
        base.Start();
    }
}
