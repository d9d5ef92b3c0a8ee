/*
 * Holds one bundle loaded by AssetBundleManager and forwards async asset loads to it, which
 * AssetBundleLoadAssetOperation yields until the request finishes.
 */
using System;
using UnityEngine;

namespace SolneNo.AssetBundles2
{
    /// <summary>
    /// A bundle held in memory by AssetBundleManager.
    /// </summary>
    public class LoadedAssetBundle
    {
        public AssetBundle assetBundle;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            this.assetBundle = assetBundle;
        }

        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return assetBundle.LoadAssetAsync(name, type);
        }
    }
}
