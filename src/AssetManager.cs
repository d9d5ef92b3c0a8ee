/*
 * Runs a full scene transition behind a loading screen and preloads the assets the next scene
 * needs. ReleaseAndLoadScene starts one coroutine that opens the "Loading" scene, frees all
 * bundles and cached assets, initializes the bundle manager if needed and updates cached bundles.
 * It then loads a list of bundles and a list of Resources assets into a key-to-object dictionary,
 * adds the target scene, binds its Canvas and unloads the loading scene. Along the way it moves
 * loadingSceneState and the currLoadAssetIndex/maxLoadAssetCount pair forward.
 * GetLoadingSceneProgress turns that state into a 0–1 value for the LoadingScene script, which
 * gets a reference to this manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.SceneManagement;
using SolneNo.AssetBundles2;
using SolneNo.UI_Page;

public class AssetManager : Singleton<AssetManager>
{
    /// <summary>
    /// The stages in the order the transition coroutine enters them. Each trailing comment gives
    /// the stage index and its slice of overall progress, which GetLoadingSceneProgress reproduces.
    /// </summary>
    public enum LoadingSceneState
    {
        LoadLoadingScene,           //0, 0~0, length=0
        ReleaseUnusedAsset,         //1, 0~0, length=0
        InitAssetBundle,            //2, 0~0.05, length=0.05
        DownloadAssetBundle,        //3, 0.05~0.6, length=0.55
        PreLoadAssetBundle,         //4, 0.6~0.85, length=0.25
        PreLoadResourcesAsset,      //5, 0.85~0.95, length=0.1
        LoadMainScene,              //6, 0.95~0.96, length=0.01
        MapSetup,                   //7, 0.96~1, length=0.04
        CloseLoadingScene           //8
    }

    /// <summary>
    /// Filled by LoadFromResource under caller-chosen keys rather than paths, and emptied by
    /// ReleaseAll, so objects from GetObjectByName only last until the next transition.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> _loadedAssetDict = new Dictionary<string, UnityEngine.Object>();

    /// <summary>
    /// Written step by step by the transition coroutine and by ReleaseAll; read by
    /// GetLoadingSceneProgress to pick the progress formula.
    /// </summary>
    public LoadingSceneState loadingSceneState;

    /// <summary>
    /// Non-null while a transition is running and set back to null as its last step;
    /// ReleaseAndLoadScene uses it to refuse overlapping transitions.
    /// </summary>
    private Coroutine _loadingSceneCoroutine;

    /// <summary>
    /// Kept as a field so GetLoadingSceneProgress can read its progress while the download stage is
    /// running.
    /// </summary>
    private MultiDownloadOperation _checkDownloadAssetBundle;
    private AsyncOperation _loadSceneAsync;
    private Scene _loadingScene;
    private LoadingScene _loadingSceneScript;

    /// <summary>
    /// Numerator and denominator of the sub-progress inside the two preload stages; both are reset
    /// when each of those stages starts.
    /// </summary>
    public int currLoadAssetIndex;
    public int maxLoadAssetCount;

    /// <summary>
    /// Returns null for an unknown key and also for a key whose load stored a null asset.
    /// </summary>
    public UnityEngine.Object GetObjectByName(string name)
    {
        if (_loadedAssetDict.ContainsKey(name))
        {
            return _loadedAssetDict[name];
        }
        return null;
    }

    /// <summary>
    /// Coroutine that loads one Resources asset asynchronously and caches it under key. A key
    /// already present is skipped without loading, even if assetPath differs. A missing path still
    /// records the key with a null asset, so later calls with that key do not load again.
    /// </summary>
    public IEnumerator LoadFromResource(string key, string assetPath, System.Type type)
    {
        if (!_loadedAssetDict.ContainsKey(key))
        {
            ResourceRequest request = Resources.LoadAsync(assetPath, type);
            yield return request;

            if (request.isDone)
            {
                _loadedAssetDict.Add(key, request.asset);
                Debug.Log("Load Asset \"" + key + "\" from \"" + assetPath + "\" Success");
            }
        }
    }

    /// <summary>
    /// Synchronous bundle lookup that logs the error instead of returning it; the asset may be null
    /// on error.
    /// </summary>
    public UnityEngine.Object LoadFromAssetBundle(string assetBundle, string assetName, System.Type type)
    {
        string downloadError;
        UnityEngine.Object asset = AssetBundleManager.Instance.LoadAsset(assetBundle, assetName, type, out downloadError);
        if (!string.IsNullOrEmpty(downloadError))
        {
            Debug.Log("LoadFromAssetBundle " + assetName + " error:" + downloadError);
        }
        return asset;
    }

    /// <summary>
    /// Same lookup, but hands the error string to the caller and logs nothing.
    /// </summary>
    public UnityEngine.Object LoadFromAssetBundle(string assetBundle, string assetName, System.Type type, out string downloadError)
    {
        return AssetBundleManager.Instance.LoadAsset(assetBundle, assetName, type, out downloadError);
    }

    /// <summary>
    /// Returns an operation the caller yields on; it covers both downloading the bundle and loading
    /// the asset from it.
    /// </summary>
    public AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, System.Type type)
    {
        return AssetBundleManager.Instance.DownloadAndLoadAsset(assetBundleName, assetName, type);
    }

    /// <summary>
    /// Download AssetBundle
    /// Load AssetBundle to MemoryCache.
    /// If you want to access asset in the AssetBundle, you have to call AssetBundleManager.Instance.GetLoadedAssetBundle
    /// </summary>
    public IEnumerator LoadAssetBundle(string assetBundle)
    {
        // The bundle manager's operation is yielded so this coroutine waits until the bundle is
        // loaded.
        var operation = AssetBundleManager.Instance.LoadAssetBundle(assetBundle);
        yield return operation;

        // Wait a frame to let assetbundle unloading to be finished.
        // This is neccessary if any previous operation has started unloading.
        yield return new WaitForEndOfFrame();

        // The error text is not used; only a successful load is logged, and a failure passes
        // silently.
        string error = null;
        LoadedAssetBundle loadedAssetBundle = AssetBundleManager.Instance.GetLoadedAssetBundle(assetBundle, out error);
        if (loadedAssetBundle != null)
        {
            Debug.Log("Load AssetBundle \"" + assetBundle + "\" Success");
        }
    }

    /// <summary>
    /// Clears the dictionary before Resources.UnloadUnusedAssets so its references no longer keep
    /// those objects alive. The returned AsyncOperation lets the caller yield until the unload
    /// finishes.
    /// </summary>
    public AsyncOperation ReleaseAll()
    {
        loadingSceneState = LoadingSceneState.ReleaseUnusedAsset;
        //Release All AssetBundle
        AssetBundleManager.Instance.UnloadAllAssetBundle(true);
        //Release Globle(_loadedAssetDict) Asset
        _loadedAssetDict.Clear();
        //Release Resource Asset
        return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Maps the current stage to overall progress. For example, while preloading bundle 3 of 7 it
    /// returns 0.6 + 0.25 * 3/7 ≈ 0.707. With the download operation at 0.5 it returns 0.05 + 0.55
    /// * 0.5 = 0.325.
    /// </summary>
    public float GetLoadingSceneProgress()
    {
        float val = 0.0f;

        switch (loadingSceneState)
        {
            case LoadingSceneState.LoadLoadingScene:
                val = 0.0f;
                break;
            case LoadingSceneState.ReleaseUnusedAsset:
                val = 0.0f;
                break;
            case LoadingSceneState.InitAssetBundle:
                if (AssetBundleManager.Instance.IsInited)
                {
                    val = 0.05f;
                }
                else
                {
                    val = 0f;
                }
                break;
            case LoadingSceneState.DownloadAssetBundle:
                if (_checkDownloadAssetBundle != null)
                {
                    val = 0.05f + 0.55f * _checkDownloadAssetBundle.progress;
                }
                else
                {
                    val = 0.6f;
                }
                break;
            case LoadingSceneState.PreLoadAssetBundle:
                val = 0.6f + 0.25f * ((float)currLoadAssetIndex / (float)maxLoadAssetCount);
                break;
            case LoadingSceneState.PreLoadResourcesAsset:
                val = 0.85f + 0.1f * ((float)currLoadAssetIndex / (float)maxLoadAssetCount);
                break;
            case LoadingSceneState.LoadMainScene:
                val = 0.95f;
                break;
            case LoadingSceneState.MapSetup:
                val = 1.0f;
                break;
            case LoadingSceneState.CloseLoadingScene:
                val = 1.0f;
                break;
            default:
                break;
        }

        return val;
    }

    /// <summary>
    /// Starts a transition only when none is running. A second call during a transition returns the
    /// running coroutine and ignores its own arguments.
    /// </summary>
    public Coroutine ReleaseAndLoadScene(string sceneName, List<LoadResourceAssetData> resourceList, List<string> assetBundleList = null)
    {
        if (_loadingSceneCoroutine == null)
        {
            _loadingSceneCoroutine = StartCoroutine(ReleaseAndLoadSceneCoroutine(sceneName, resourceList, assetBundleList));
        }
        return _loadingSceneCoroutine;
    }

    private IEnumerator ReleaseAndLoadSceneCoroutine(string sceneName, List<LoadResourceAssetData> resourceList, List<string> assetBundleList)
    {
       
        // The denominator starts at 1 so the preload ratio is well defined before the real counts
        // are set.
        currLoadAssetIndex = 0;
        maxLoadAssetCount = 1;

        //Load LoadingScene
        loadingSceneState = LoadingSceneState.LoadLoadingScene;

        // Single mode replaces every loaded scene, so the previous scene is gone before its assets
        // are released below.
        _loadSceneAsync = SceneManager.LoadSceneAsync("Loading", LoadSceneMode.Single);
        _loadSceneAsync.allowSceneActivation = true;
        yield return _loadSceneAsync;

        _loadingScene = SceneManager.GetSceneByName("Loading");

        // Requires a GameObject named exactly "LoadingScene" with a LoadingScene component in the
        // loading scene; it gets this manager so it can poll progress.
        _loadingSceneScript = GameObject.Find("LoadingScene").GetComponent<LoadingScene>();
        _loadingSceneScript.assetManager = this;

        // Yielding the AsyncOperation waits for Resources.UnloadUnusedAssets to finish before the
        // bundle manager is initialized.
        yield return ReleaseAll();

        // Assetbundle
        loadingSceneState = LoadingSceneState.InitAssetBundle;

        //--AssetBundle
        if (!AssetBundleManager.Instance.IsInited)
        {
            // The config comes from Resources because no bundle can be loaded until the bundle
            // manager is initialized.
            ResourceRequest requestConfig = Resources.LoadAsync("AssetBundleConfig", typeof(AssetBundleConfig));
            yield return requestConfig;

            // Init AssetBundleManager
            var initCoroutine = AssetBundleManager.Instance.Init(requestConfig.asset as AssetBundleConfig);
            yield return initCoroutine;

            // An init failure is only logged; the coroutine continues into the download stage
            // either way.
            if (AssetBundleManager.Instance.IsInited)
            {
                Debug.Log("AssetBundleManager Init success");            
            }
            else
            {
                Debug.Log("AssetBundleManager Init fail");
            }
        }

        //--DownloadAssetBundle
        loadingSceneState = LoadingSceneState.DownloadAssetBundle;
        // The ignore list comes from LoadAssetConfig, whose getter builds an empty list.
        _checkDownloadAssetBundle = AssetBundleManager.Instance.UpdateDownloadCachedAssetBundles(LoadAssetConfig.CheckDownloadIgnoreAssetBundleList);
        yield return _checkDownloadAssetBundle;

        //--PreLoadAssetBundle
        loadingSceneState = LoadingSceneState.PreLoadAssetBundle;
        // A null list is replaced by the defaults. Otherwise the caller's own list object gets
        // every missing default name appended to it.
        if (assetBundleList == null)
        {
            assetBundleList = LoadAssetConfig.DefaultLoadAssetbundleNameList;
        }
        else
        {
            foreach (string assetbundleName in LoadAssetConfig.DefaultLoadAssetbundleNameList)
            {
                if(!assetBundleList.Contains(assetbundleName))
                {
                    assetBundleList.Add(assetbundleName);
                }
            }
        }

        // With a null argument this is the seven default bundle names, so each loaded bundle adds
        // 0.25/7 to progress.
        maxLoadAssetCount = assetBundleList.Count;

        foreach (string assetBundle in assetBundleList)
        {
            // Bundles load one after another; the index moves on only after each load coroutine
            // finishes.
            yield return LoadAssetBundle(assetBundle);
            currLoadAssetIndex += 1;
        }

        //Resource
        loadingSceneState = LoadingSceneState.PreLoadResourcesAsset;
        // The default resource entries are appended without a duplicate check and also change a
        // caller-supplied list. Repeated keys still count toward maxLoadAssetCount but are skipped
        // by LoadFromResource.
        if (resourceList == null)
        {
            resourceList = new List<LoadResourceAssetData>();
        }

        //--PreLoadResourcesAsset
        foreach (LoadResourceAssetData loadResourceAssetData in LoadAssetConfig.DefaultResourceAssetPath)
        {
            resourceList.Add(loadResourceAssetData);
        }

        //PreLoadResourcesAsset
        currLoadAssetIndex = 0;
        maxLoadAssetCount = resourceList.Count;

        foreach (LoadResourceAssetData data in resourceList)
        {
            // Started as a nested coroutine and waited on, so assets load strictly in list order.
            yield return StartCoroutine(LoadFromResource(data.key, data.path, data.type));
            currLoadAssetIndex += 1;
        }

        //--PreLoadAsset End
        loadingSceneState = LoadingSceneState.LoadMainScene;
        // Added in Additive mode so the loading scene stays loaded until it is unloaded explicitly
        // at the end.
        _loadSceneAsync = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        _loadSceneAsync.allowSceneActivation = true;
        yield return _loadSceneAsync;

        //Bind RootCanvas
        Scene targetScene = SceneManager.GetSceneByName(sceneName);
        // The first root object named exactly "Canvas" becomes the page root canvas; without one
        // the root canvas is left unchanged.
        GameObject[] rootObjects = targetScene.GetRootGameObjects();
        if(rootObjects != null)
        {
            for(int i=0;i< rootObjects.Length;i+=1)
            {
                if(rootObjects[i].name == "Canvas")
                {
                    PageManager.Instance.SetRootCanvas(rootObjects[i].GetComponent<Canvas>());
                    break;
                }
            }
        }

        //Map Setup
        loadingSceneState = LoadingSceneState.MapSetup;
        // MapSetup lasts a single frame before the loading scene closes.
        yield return null;

        //Loading End
        loadingSceneState = LoadingSceneState.CloseLoadingScene;
        // The reference is dropped before the loading scene unloads, and the coroutine field is
        // cleared only after the unload completes, so a new transition cannot start earlier.
        _loadingSceneScript = null;
        AsyncOperation unloadAsync = SceneManager.UnloadSceneAsync(_loadingScene);
        yield return unloadAsync;
        _loadingSceneCoroutine = null;
    }

    public UnityEngine.Object[] testObjectList;

}
