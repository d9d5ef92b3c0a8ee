using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace SolneNo.AssetBundles2
{
    /// <summary>
    /// Keeps the asset bundles. Init reads the catalogue the config names: each bundle's asset list
    /// is a text file in the config's Resources folder. The bundles are local (placeholder assets made
    /// by the engine), so "downloading" only marks them cached over a frame or two; LoadAssetBundle
    /// builds the bundle in memory, and LoadAsset takes assets from a loaded bundle.
    /// </summary>
    public class AssetBundleManager : Singleton<AssetBundleManager>
    {
        private bool _isInited = false;

        /// <summary>
        /// Bundle name -> its asset names, a "*" matching any text.
        /// </summary>
        private Dictionary<string, List<string>> _catalogue = new Dictionary<string, List<string>>();
        private HashSet<string> _cachedAssetBundles = new HashSet<string>();
        private Dictionary<string, LoadedAssetBundle> _loadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
        private Dictionary<string, string> _loadErrors = new Dictionary<string, string>();

        public bool IsInited
        {
            get { return _isInited; }
        }

        /// <summary>
        /// Reads each bundle's asset list; a missing config leaves the manager uninitialised, and a
        /// missing list leaves that bundle out of the catalogue.
        /// </summary>
        public IEnumerator Init(AssetBundleConfig config)
        {
            if (config == null)
            {
                Debug.LogError("AssetBundleManager Init: no AssetBundleConfig");
                yield break;
            }

            _catalogue.Clear();
            foreach (string bundleName in config.assetBundleNames)
            {
                TextAsset list = Resources.Load<TextAsset>(config.assetBundleFolder + "/" + bundleName);
                if (list == null)
                {
                    Debug.LogError("AssetBundleManager Init: no asset list for AssetBundle \"" + bundleName + "\"");
                    continue;
                }

                List<string> assetNames = new List<string>();
                foreach (string line in list.text.Split('\n'))
                {
                    string assetName = line.Trim();
                    if (assetName.Length > 0)
                        assetNames.Add(assetName);
                }
                _catalogue[bundleName] = assetNames;
            }
            yield return null;

            _isInited = true;
        }

        /// <summary>
        /// Brings every catalogued bundle not in ignoreList (and not cached yet) into the cache.
        /// </summary>
        public MultiDownloadOperation UpdateDownloadCachedAssetBundles(List<string> ignoreList)
        {
            List<string> bundleNames = new List<string>();
            foreach (string bundleName in _catalogue.Keys)
            {
                if ((ignoreList == null || !ignoreList.Contains(bundleName)) && !_cachedAssetBundles.Contains(bundleName))
                    bundleNames.Add(bundleName);
            }
            return new MultiDownloadOperation(bundleNames, _cachedAssetBundles);
        }

        /// <summary>
        /// Loads the bundle into memory (a frame). An unknown bundle records an error that
        /// GetLoadedAssetBundle reports.
        /// </summary>
        public IEnumerator LoadAssetBundle(string assetBundleName)
        {
            if (string.IsNullOrEmpty(assetBundleName) || _loadedAssetBundles.ContainsKey(assetBundleName))
                yield break;

            List<string> assetNames;
            if (!_catalogue.TryGetValue(assetBundleName, out assetNames))
            {
                _loadErrors[assetBundleName] = _isInited
                    ? "AssetBundle \"" + assetBundleName + "\" is not in the catalogue"
                    : "AssetBundleManager is not initialised";
                yield break;
            }

            if (!_cachedAssetBundles.Contains(assetBundleName))
            {
                // Not downloaded yet: fetch it first.
                yield return new MultiDownloadOperation(new List<string> { assetBundleName }, _cachedAssetBundles);
            }
            else
            {
                yield return null;
            }

            if (!_loadedAssetBundles.ContainsKey(assetBundleName))
            {
                _loadErrors.Remove(assetBundleName);
                _loadedAssetBundles[assetBundleName] = new LoadedAssetBundle(CreateAssetBundle(assetBundleName, assetNames));
            }
        }

        public LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            LoadedAssetBundle loadedAssetBundle;
            if (assetBundleName != null && _loadedAssetBundles.TryGetValue(assetBundleName, out loadedAssetBundle))
            {
                error = null;
                return loadedAssetBundle;
            }

            if (assetBundleName == null || !_loadErrors.TryGetValue(assetBundleName, out error))
                error = "AssetBundle \"" + assetBundleName + "\" is not loaded";
            return null;
        }

        public UnityEngine.Object LoadAsset(string assetBundleName, string assetName, Type type, out string error)
        {
            LoadedAssetBundle loadedAssetBundle = GetLoadedAssetBundle(assetBundleName, out error);
            if (loadedAssetBundle == null)
                return null;

            UnityEngine.Object asset = loadedAssetBundle.assetBundle.LoadAsset(assetName, type);
            if (asset == null)
                error = "Asset \"" + assetName + "\" is not in AssetBundle \"" + assetBundleName + "\"";
            return asset;
        }

        public AssetBundleLoadAssetOperation DownloadAndLoadAsset(string assetBundleName, string assetName, Type type)
        {
            return new AssetBundleLoadAssetOperation(this, assetBundleName, assetName, type);
        }

        public void UnloadAllAssetBundle(bool unloadAllLoadedObjects)
        {
            foreach (LoadedAssetBundle loadedAssetBundle in _loadedAssetBundles.Values)
            {
                if (loadedAssetBundle.assetBundle != null)
                    loadedAssetBundle.assetBundle.Unload(unloadAllLoadedObjects);
            }
            _loadedAssetBundles.Clear();
            _loadErrors.Clear();
        }

        /// <summary>
        /// The engine's bundle of placeholder assets holding the names the list allows.
        /// </summary>
        private static AssetBundle CreateAssetBundle(string assetBundleName, List<string> assetNames)
        {
            List<Regex> patterns = new List<Regex>();
            foreach (string assetName in assetNames)
            {
                patterns.Add(new Regex("^" + Regex.Escape(assetName).Replace("\\*", ".*") + "$"));
            }
            return AssetBundle.Create(assetBundleName, name => patterns.Exists(p => p.IsMatch(name)));
        }
    }
}
