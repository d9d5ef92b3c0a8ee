/*
 * Wraps a coroutine that waits for AssetBundleManager to load the bundle, then loads the named
 * asset asynchronously from it and records either the asset or an error. Yielding the operation
 * lets Unity step the inner routine through MoveNext and Current, so isDone turns true once Run
 * reaches its end.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SolneNo.AssetBundles2
{
    /// <summary>
    /// Loads one asset, loading its bundle first when needed. Yield it from a coroutine; asset is
    /// then set, or error says why not.
    /// </summary>
    public class AssetBundleLoadAssetOperation : IEnumerator
    {
        private readonly IEnumerator _routine;

        public UnityEngine.Object asset { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public AssetBundleLoadAssetOperation(AssetBundleManager manager, string assetBundleName, string assetName, Type type)
        {
            // Creating the iterator runs none of Run; the work starts at the first MoveNext.
            _routine = Run(manager, assetBundleName, assetName, type);
        }

        private IEnumerator Run(AssetBundleManager manager, string assetBundleName, string assetName, Type type)
        {
            yield return manager.LoadAssetBundle(assetBundleName);

            string loadError;
            // A bundle that failed to load leaves asset null and passes on the manager's recorded
            // error, e.g. for a name missing from the catalogue.
            LoadedAssetBundle loadedAssetBundle = manager.GetLoadedAssetBundle(assetBundleName, out loadError);
            if (loadedAssetBundle != null)
            {
                AssetBundleRequest request = loadedAssetBundle.LoadAssetAsync(assetName, type);
                yield return request;
                asset = request.asset;
                if (asset == null)
                    loadError = "Asset \"" + assetName + "\" is not in AssetBundle \"" + assetBundleName + "\"";
            }
            error = loadError;
            isDone = true;
        }

        public object Current
        {
            get { return _routine.Current; }
        }

        public bool MoveNext()
        {
            return _routine.MoveNext();
        }

        public void Reset()
        {
        }
    }
}
