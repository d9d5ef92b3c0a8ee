using SimpleJSON;

namespace Dorretra.Network
{
    /// <summary>
    /// Receives the reply of a request: the whole reply ({"error_code", "data", ...}), also when
    /// the error code is not 0.
    /// </summary>
    public interface IRequestCallBack
    {
        RequestCallbackResult ProcessRequestCallback(RequestQueueItem request, JSONNode jsonNode);
    }
}
