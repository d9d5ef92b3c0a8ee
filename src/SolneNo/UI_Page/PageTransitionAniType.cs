namespace SolneNo.UI_Page
{
    /// <summary>
    /// How a sub page plays its open and close transitions.
    /// </summary>
    public enum PageTransitionAniType
    {
        /// <summary>The page fades while the pages around it stay as they are.</summary>
        PlayTogether,
        /// <summary>No animation: the page appears or goes at once.</summary>
        None
    }
}
