/*
 * Loads the SDK settings asset from Resources on the first read of config and keeps it on the
 * singleton, so later reads reuse it.
 */
using UnityEngine;

namespace Dorretra.Config
{
    /// <summary>
    /// Holds the SDK config, loaded from Resources on first use.
    /// </summary>
    public class DorretraConfigManager : Singleton<DorretraConfigManager>
    {
        private const string kConfigResourcesPath = "DorretraConfig";

        private DorretraConfig _config;

        public DorretraConfig config
        {
            get
            {
                // While the asset is missing, _config stays null, so each read retries the load,
                // logs again and returns null.
                if (_config == null)
                {
                    _config = Resources.Load<DorretraConfig>(kConfigResourcesPath);
                    if (_config == null)
                        Debug.LogError("DorretraConfigManager: no config at Resources/" + kConfigResourcesPath);
                }
                return _config;
            }
        }
    }
}
