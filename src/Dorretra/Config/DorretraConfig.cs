using UnityEngine;

namespace Dorretra.Config
{
    /// <summary>
    /// The SDK's settings asset (Resources/DorretraConfig): the popups the request layer opens.
    /// </summary>
    public class DorretraConfig : ScriptableObject
    {
        /// <summary>Resources path of the API error popup (a ConfirmMessagePopupPage).</summary>
        public string popupAPIError;
        /// <summary>Resources path of the loading popup shown while requests run (a LoadingPopupPage).</summary>
        public string popupLoading;
    }
}
