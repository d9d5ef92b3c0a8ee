/*
 * Drives one restaurant customer through a visit: it walks in from off the map to the door, goes
 * to a seat, sits until served, eats, walks back to the door and leaves, and then the unit
 * controller removes it. NextMove starts each stage by advancing the CustomerStatus value by one.
 * The eating stage is timed through Update, and the walking stages hand waypoint paths to the
 * FollowPathWalk coroutine. Reward customers (coin, real coin, exp) also carry a clickable collect
 * bubble; its OnClick credits the user, reports the reward to the server and removes the bubble.
 * NoTable customers skip the seat and only walk past.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SolneNo.Audio;
using SolneNo.UI_Page;
using SolneNo.Localization;
using SolneNo.Timer;
using Dorretra.Network;
using Dorretra.Util;

public class Customer : Unit
{
    CustomerStatus currentStatus;
    public TableAndChairs.Chair targetChair;
    Node sitNode;
    Node doorNode;

    CustomerType type;

    /// <summary>
    /// Accumulates real seconds toward actionTime.
    /// </summary>
    float deltaTime = 0f;

    const int EMOJI_PERCENT_EAT = 15;
    const int EMOJI_PERCENT_WALKIN = 10;
    const int EMOJI_PERCENT_LEAVE = 5;

    /// <summary>
    /// -1 means no timed action is pending. Any other value is the number of unscaled seconds to
    /// wait before NextMove is called.
    /// </summary>
    float actionTime = -1f;

    protected override void Awake()
    {
        base.Awake();
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void Update()
    {
        base.Update();

        // Uses unscaled time, so Time.timeScale does not change the wait. With actionTime 5,
        // NextMove runs on the first frame where the counter has reached 5. Both values then
        // reset, so the timer fires only once.
        if (actionTime != -1)
        {
            if (deltaTime >= actionTime)
            {
                actionTime = -1;
                deltaTime = 0;
                NextMove();
            }

            else
            {
                deltaTime += Time.unscaledDeltaTime;
            }
        }
    }

    public void Init(int _x, int _y, int _headId, int _bodyId, UnitController _unitController, TableAndChairs.Chair _chair, Node _doorNode, CustomerType _type = CustomerType.Normal)
    {
        Init(_x, _y, _headId, _bodyId, _unitController);

        // Only reward customers get a collider and a collect bubble; Normal and NoTable customers
        // are plain walkers.
        if (_type != CustomerType.Normal && _type != CustomerType.NoTable)
        {
            var _boxCollider = gameObject.AddComponent<IsoTools.Physics.IsoBoxCollider>();
            _boxCollider.size = new Vector3(1, 1, 2.5f);
            _boxCollider.offset = new Vector3(1, 1, 1f);

            collectItem = Instantiate((GameObject)(Singleton<AssetManager>.Instance.GetObjectByName("CollectItem"))).GetComponent<CollectItem>();
            type = _type;

            // Integer division gives one step per five levels: levels 1 to 5 give 0, and level 12
            // gives 11 / 5 = 2.
            int deltaLevel = Mathf.FloorToInt((Singleton<GameDataManager>.Instance.userData.level - 1) / 5);

            switch (_type)
            {
                case CustomerType.Coin:
                    collectItem.imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kCoin);
                    // Random.Range with ints excludes the maximum. At deltaLevel 2 this is
                    // Range(6, 16), an amount from 6 to 15.
                    collectItem.amount = Random.Range(2 + (deltaLevel * 2), 8 + (deltaLevel * 4));
                    break;

                case CustomerType.RealCoin:
                    collectItem.imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kRealCoin);
                    collectItem.amount = Singleton<GameDataManager>.Instance.userData.genRealCoinAmount;
                    break;

                case CustomerType.Exp:
                    collectItem.imageIcon.sprite = CurrencyData.GetSpriteByType(CurrencyData.Type.kExp);
                    // Uses the same range as coins, scaled by 1.2 and rounded up, so a rolled 6
                    // becomes ceil(7.2) = 8.
                    collectItem.amount = Mathf.CeilToInt(1.2f * Random.Range(2 + (deltaLevel * 2), 8 + (deltaLevel * 4)));
                    break;
            }

            collectItem.transform.SetParent(mapController.mainScene.collectItemContainer, false);
            collectItem.parentTransform = mainIsoObj.transform;
            // Keeps the bubble 65 units above the customer's main iso object while it walks.
            collectItem.deltaPosition = new Vector3(0f, 65f, 0f);
            collectItem.blockRaycast = false;
            mapController.mainScene.SetCollectItemPosition(Camera.main);
        }

        // NoTable customers get no chair or door, so they only take the straight walk-out path.
        if (_type != CustomerType.NoTable)
        {
            targetChair = _chair;
            // The default seat cell is the chair's own map cell. WalkToChair may replace it with a
            // free sit node from the table.
            sitNode = new Node(_chair.mapX, _chair.mapY);
            doorNode = _doorNode;

            StartWalkIn();
        }

        else
        {
            NoTableWalkOut();
        }
    }

    void StartWalkIn()
    {
        // The path runs down column x = -1, one row at a time, from the current row to the door
        // row, then one step to x = 0 at the door. With posY 10 and door row 4, rows 10 to 4 give
        // 7 waypoints, plus the door step, 8 in all. If posY is already below the door row, only
        // the door step is added.
        List<Waypoint> paths = new List<Waypoint>();

        // (-1f, 10f, 0f) - (-1f, doorNode.y, 0f)
        for (int i = posY; i >= doorNode.y; i--)
        {
            paths.Add(new Waypoint(new Vector3(-1f, i), DecorationDirection.RightBottom));
        }

        // (-1f, doorNode.y, 0f) - (0f, doorNode.y, 0f)
        paths.Add(new Waypoint(new Vector3(0f, doorNode.y), DecorationDirection.RightTop));

        currentStatus = CustomerStatus.WalkIn;

        aStatus = AnimationStatus.Walk;
        // Reserving the chair at walk-in stops other customers from picking it. It is released
        // only when NextMove ends the visit.
        targetChair.available = false;
        pathArray = paths.ToArray();
        pathIndex = 0;

        StopCoroutine(FollowPathWalk());
        StartCoroutine(FollowPathWalk());
    }

    void StartWalkOut()
    {
        // Reverses the walk-in: steps from the door back to column -1, then walks down the rows
        // from posY to -5, off the map edge.
        List<Waypoint> paths = new List<Waypoint>();

        // (0f, doorNode.y) - (-1f, doorNode.y, 0f)

        paths.Add(new Waypoint(new Vector3(-1f, doorNode.y), DecorationDirection.LeftBottom));

        // (-1f, doorNode.y, 0f) - (-1f, -5f, 0f)
        for (int i = posY; i >= -5; i--)
        {
            paths.Add(new Waypoint(new Vector3(-1f, i), DecorationDirection.RightBottom));
        }

        aStatus = AnimationStatus.Walk;
        pathArray = paths.ToArray();
        pathIndex = 0;

        StopCoroutine(FollowPathWalk());
        StartCoroutine(FollowPathWalk());
    }

    void NoTableWalkOut()
    {
        // Walk-past path for NoTable customers: down column -1 from the current row to row -5.
        List<Waypoint> paths = new List<Waypoint>();

        // (-1f, 10f, 0f) - (-1f, -5f, 0f)
        for (int i = posY; i >= -5; i--)
        {
            paths.Add(new Waypoint(new Vector3(-1f, i), DecorationDirection.RightBottom));
        }

        // Setting WalkOut directly skips all the seat stages, so the next NextMove advances from
        // here.
        currentStatus = CustomerStatus.WalkOut;

        aStatus = AnimationStatus.Walk;
        pathArray = paths.ToArray();
        pathIndex = 0;

        StopCoroutine(FollowPathWalk());
        StartCoroutine(FollowPathWalk());
    }

    public override void NextMove()
    {
        base.NextMove();

        // Relies on CustomerStatus listing its values in visit order. Each call moves to the next
        // value, and the else branch ends the visit only once the last value is reached.
        if (currentStatus != System.Enum.GetValues(typeof(CustomerStatus)).Cast<CustomerStatus>().Last())
        {
            currentStatus += 1;
            switch (currentStatus)
            {
                case CustomerStatus.WalkToChair:
                    // Falls back to the chair's own cell when the table reports no free sit node.
                    Node availableNode = targetChair.tac.GetAvailableSitNode(targetChair);
                    if (availableNode != null)
                    {
                        sitNode = availableNode;
                    }
                    StartWalk(sitNode);

                    // The int Range excludes the maximum, so this draws 1 to 9 and shows an emoji
                    // about one time in nine. The Eat and WalkToDoor draws below give one in
                    // fourteen and one in four.
                    int emojiPercent = Random.Range(1, EMOJI_PERCENT_WALKIN);
                    if (emojiPercent == 1)
                    {
                        DoEmoji();
                    }
                    break;

                case CustomerStatus.Sit:
                    aStatus = AnimationStatus.Sit;
                    SetPosition(targetChair.mapX, targetChair.mapY);
                    ChangeDirection(targetChair.direction);
                    // Parenting to the chair's transform keeps the seated customer with the chair.
                    // WalkToDoor moves it back to the scene transform.
                    transform.SetParent(targetChair.t);
                    unitController.WaitForServe(this);
                    break;

                case CustomerStatus.Eat:
                    aStatus = AnimationStatus.Eat;
                    needChangeAnimation = true;
                    // Starts the 5-second timer in Update, which then calls NextMove to begin the
                    // walk to the door.
                    actionTime = 5f;

                    // Random show customer emoji
                    int emojiPercent2 = Random.Range(1, EMOJI_PERCENT_EAT);
                    if (emojiPercent2 == 1)
                    {
                        DoEmoji();
                    }

                    break;

                case CustomerStatus.WalkToDoor:
                    // Move customer and chair from mainScene to the original parent
                    transform.SetParent(mapController.sceneTransform);
                    // Resets the position to the sit node, so the walk to the door starts there
                    // rather than at the chair's transform.
                    SetPosition(sitNode.x, sitNode.y);
                    // Recipe sprites are keyed by the chair's "x,y" string; passing null clears
                    // the dish shown for this seat.
                    string coorString = targetChair.x + "," + targetChair.y;
                    targetChair.tac.SetRecipeSprite(coorString, null);

                    aStatus = AnimationStatus.Walk;
                    StartWalk(doorNode);

                    // Random show customer emoji
                    int emojiPercent3 = Random.Range(1, 5);
                    if (emojiPercent3 == 1)
                    {
                        DoEmoji();
                    }
                    break;

                case CustomerStatus.WalkOut:
                    StartWalkOut();
                    break;

            }
        }
        else
        {
            // Only customers that went for a seat have a chair to release.
            if (targetChair != null)
            {
                targetChair.available = true;
            }
            unitController.RemoveCustomer(this);
        }
    }

    public void OnClick()
    {
        Dictionary<string, string> paramDict = new Dictionary<string, string>();
        string url = string.Empty;
        Vector3 startPos = Vector3.zero;
        AudioClip audioClip = null;

        // The reward is added to local user data at once, before the server request is sent. Coin
        // and exp requests carry the amount, the encrypted reward code and a hash over the amount
        // and code, with type 1 for coin and 2 for exp. Real coin sends no parameters.
        switch (type)
        {
            case CustomerType.Coin:
                Singleton<GameDataManager>.Instance.userData.coin += collectItem.amount;
                url = "https://restaurant.example/api/user/collect-customer-reward";
                paramDict.Add("amount", collectItem.amount.ToString());
                paramDict.Add("code", Util.EncryptRJ128(Singleton<GameDataManager>.Instance.userData.genRewardCode, "YOUR_RJ128_KEY16", "YOUR_RJ128_IV_16"));
                paramDict.Add("hash", Util.MD5("YOUR_HASH_PREFIX_1" + collectItem.amount.ToString() + Singleton<GameDataManager>.Instance.userData.genRewardCode + "YOUR_HASH_SUFFIX"));
                paramDict.Add("type", "1");
                startPos = mapController.mainScene.imageCoin.rectTransform.position;
                mapController.mainScene.coinDealyTime = 1.5f;
                audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_8", true);
                break;
            case CustomerType.RealCoin:
                Singleton<GameDataManager>.Instance.userData.realCoin += collectItem.amount;
                url = "https://restaurant.example/api/user/collect-real-coin-reward";
                startPos = mapController.mainScene.imageRealCoin.rectTransform.position;
                mapController.mainScene.realCoinDealyTime = 1.5f;
                audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_10", true);
                break;
            case CustomerType.Exp:
                Singleton<GameDataManager>.Instance.userData.exp += collectItem.amount;
                url = "https://restaurant.example/api/user/collect-customer-reward";
                paramDict.Add("amount", collectItem.amount.ToString());
                paramDict.Add("code", Util.EncryptRJ128(Singleton<GameDataManager>.Instance.userData.genRewardCode, "YOUR_RJ128_KEY16", "YOUR_RJ128_IV_16"));
                paramDict.Add("hash", Util.MD5("YOUR_HASH_PREFIX_2" + collectItem.amount.ToString() + Singleton<GameDataManager>.Instance.userData.genRewardCode + "YOUR_HASH_SUFFIX"));
                paramDict.Add("type", "2");
                startPos = mapController.mainScene.imageExp.rectTransform.position;
                mapController.mainScene.expDelayTime = 1.5f;
                audioClip = Singleton<AudioManager>.Instance.LoadAudioClip("AudioClips/SFX/sound_9", true);
                break;
        }

        // Call API
        Singleton<RestaurantRequest>.Instance.CallAPI(url, paramDict, mapController.mainScene, false, true, true);

        RestaurantAudio.Instance.PlayDefualtButtonClickSound();

        // Broadcasting after the local change lets listeners refresh with the new totals.
        SimpleBroadcastEvent.UserDataUpdated(Singleton<GameDataManager>.Instance.userData);

        mapController.mainScene.PlayCollectItemAnimation(collectItem, startPos, 50, audioClip);

        // Removing the collider and the bubble ends this customer's reward, so it cannot be
        // collected twice while the customer keeps walking.
        if (GetComponent<IsoTools.Physics.IsoBoxCollider>() != null)
        {
            Destroy(GetComponent<IsoTools.Physics.IsoBoxCollider>());
        }
        if (collectItem != null)
        {
            Destroy(collectItem.gameObject);
            collectItem = null;
        }
    }
}
