using System.Collections.Generic;
using UnityEngine;

namespace SolneNo.AssetBundles2
{
    /// <summary>
    /// The bundle catalogue (Resources "AssetBundleConfig"): the bundle names, and the Resources
    /// folder holding each bundle's asset list, "&lt;folder&gt;/&lt;bundle&gt;" (one asset name per line, "*"
    /// standing for any text, e.g. "Facility_*").
    /// </summary>
    public class AssetBundleConfig : ScriptableObject
    {
        public string assetBundleFolder = "AssetBundles";
        public List<string> assetBundleNames = new List<string>();
    }
}
