using UnityEngine;

/// <summary>
/// Text colours for amounts: green when enough, brown when neutral, red when not enough.
/// </summary>
public static class RestaurantConfig
{
    public static readonly Color greenColor = new Color(0.2f, 0.6f, 0.2f);
    public static readonly Color brownColor = new Color(0.45f, 0.3f, 0.2f);
    public static readonly Color redColor = new Color(0.85f, 0.2f, 0.2f);
}
