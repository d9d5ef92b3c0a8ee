using System.Collections;
using System.Collections.Generic;

namespace SolneNo.AssetBundles2
{
    /// <summary>
    /// Brings a set of bundles into the cache. The bundles are local, so nothing is fetched: the
    /// "download" takes a frame or two, with progress rising from 0 to 1. Yield it from a coroutine.
    /// </summary>
    public class MultiDownloadOperation : IEnumerator
    {
        private const int DownloadFrames = 2;

        private readonly List<string> _bundleNames;
        private readonly HashSet<string> _cache;
        private int _frame;

        public float progress { get; private set; }

        public bool isDone
        {
            get { return progress >= 1f; }
        }

        public MultiDownloadOperation(List<string> bundleNames, HashSet<string> cache)
        {
            _bundleNames = bundleNames;
            _cache = cache;
            if (_bundleNames.Count == 0)
                progress = 1f;
        }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            if (isDone)
                return false;

            _frame += 1;
            progress = (float)_frame / DownloadFrames;
            if (progress >= 1f)
            {
                progress = 1f;
                foreach (string bundleName in _bundleNames)
                {
                    _cache.Add(bundleName);
                }
            }
            return true;
        }

        public void Reset()
        {
        }
    }
}
