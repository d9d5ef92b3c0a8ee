namespace Dorretra.Network
{
    /// <summary>
    /// What a listener returns from ProcessRequestCallback.
    /// </summary>
    public enum RequestCallbackResult
    {
        /// <summary>The reply is handled; the queue moves on to the next request.</summary>
        Continue
    }
}
