/*
 * Loads assets from Resources and gives each load a number from a counting field. A load asked to
 * instantiate a GameObject asset gets a copy with the asset's name, remembered under that number
 * until ReleaseLoader destroys it. Loads that are not instantiated, or whose asset is not a
 * GameObject, are not remembered, so releasing their number does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nova.Manager
{
    public class LoadData
    {
        public Object assets;
        public int loaderId;
    }

    /// <summary>
    /// 资源加载(Resources), 每次加载分配一个 loaderId
    /// </summary>
    public class BundleLoadManager : Singleton<BundleLoadManager>
    {
        /// <summary>
        /// Counts up on every Load, found or not; e.g. the third Load gets 2.
        /// </summary>
        public static int index;

        // loaderId -> 实例化出的对象
        private Dictionary<int, Object> instances = new Dictionary<int, Object>();

        public LoadData Load(string path, bool isInstantiate)
        {
            LoadData data = new LoadData { assets = Resources.Load(path), loaderId = index++ };
            if (isInstantiate && data.assets is GameObject asset)
            {
                // The copy keeps the asset's name (no "(Clone)"), UIManager caches it by that name.
                GameObject go = Object.Instantiate(asset);
                go.name = asset.name;
                data.assets = go;
                instances[data.loaderId] = go;
            }
            return data;
        }

        public void ReleaseLoader(int id)
        {
            if (instances.TryGetValue(id, out Object obj))
            {
                instances.Remove(id);
                Object.Destroy(obj);
            }
        }
    }
}
