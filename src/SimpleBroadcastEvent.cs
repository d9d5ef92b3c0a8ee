using System;

/// <summary>
/// Game-wide events. Each raiser invokes its event only when something listens.
/// </summary>
public static class SimpleBroadcastEvent
{
    public static event Action<UserData> eventOnUserDataUpdate;
    public static event Action<string> eventOnRequestCompleteSetup;
    public static event Action<bool> eventOnSetEditMode;
    public static event Action eventOnSupplierInstanceUpdate;
    public static event Action eventOnPaymentItemDataUpdate;

    public static void UserDataUpdated(UserData userData)
    {
        if (eventOnUserDataUpdate != null)
            eventOnUserDataUpdate(userData);
    }

    /// <summary>
    /// Raised by the request layer for every reply, before its game data is applied.
    /// </summary>
    public static void RequestCompleteSetup(string url)
    {
        if (eventOnRequestCompleteSetup != null)
            eventOnRequestCompleteSetup(url);
    }

    public static void SetEditMode(bool isEditMode)
    {
        if (eventOnSetEditMode != null)
            eventOnSetEditMode(isEditMode);
    }

    public static void SupplierInstanceUpdate()
    {
        if (eventOnSupplierInstanceUpdate != null)
            eventOnSupplierInstanceUpdate();
    }

    public static void GameDataPaymentItemUpdate()
    {
        if (eventOnPaymentItemDataUpdate != null)
            eventOnPaymentItemDataUpdate();
    }
}
