/// <summary>
/// Direction of a placeable object. The numbers are what the server stores: None is 0 and the four
/// directions follow from 1 in rotation order, wrapping back to LeftTop after the last one.
/// </summary>
public enum DecorationDirection
{
    None = 0,
    LeftTop = 1,
    LeftBottom = 2,
    RightBottom = 3,
    RightTop = 4,
}

/// <summary>
/// Wall side of a wall decoration; Left is 1 and Right is 2, as the map code casts them.
/// </summary>
public enum WallDecorationDirection
{
    None = 0,
    Left = 1,
    Right = 2,
}

public enum AnimationStatus
{
    Idle,
    Walk,
    Sit,
    Eat,
    Serve,
    Happy,
}

/// <summary>
/// Names double as the animator state names passed to Animator.Play.
/// </summary>
public enum AnimatorState
{
    None,
    Static,
    Waiting,
    Producing,
    CollectItems,
    Anim1,
    Anim2,
}

public enum CustomerType
{
    Normal,
    Coin,
    Exp,
    RealCoin,
    NoTable,
}

public enum CustomerStatus
{
    WalkIn,
    WalkToChair,
    Sit,
    Eat,
    WalkToDoor,
    WalkOut,
}

public enum StaffStatus
{
    Idle,
    WalkToCounter,
    WalkToCustomer,
    Serve,
}

public enum RandomStaffStatus
{
    WalkToWait,
    Wait,
    ResponseAnimation,
    Leave,
}

public enum NPCMissionUnitStatus
{
    WalkToRestaurant,
    RandomWalk,
    LoopStatus,
    Happy,
    WalkToDoor,
    Leave,
}

public enum SupplierUnitStatus
{
    Idle,
    WalkToWait,
    Wait,
    Leave,
}

/// <summary>
/// Names double as the sorting layer names.
/// </summary>
public enum SortingLayerName
{
    Bg,
    Wall,
    WallPaper,
}

/// <summary>
/// Each name but the last is an "EmojiItem_" prefab; Max only counts them and is never picked.
/// </summary>
public enum EmojiType
{
    Happy,
    Kiss,
    Like,
    Max,
}
