/*
 * Keeps unused UI objects for reuse. PushUI moves one under a per-type parent that survives scene
 * loads and records its name and loader number; Pop hands back the first entry with that name,
 * along with its loader number. Parents are recreated if destroyed, and entries whose object was
 * destroyed are dropped before each search.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Nova.Manager
{
    public enum EntityType
    {
        Resource,
        UI
    }

    /// <summary>
    /// 对象池: 每种类型一个跨场景保留的父节点
    /// </summary>
    public class LoaderPoolManager : Singleton<LoaderPoolManager>
    {
        private Dictionary<EntityType, GameObject> parents = new Dictionary<EntityType, GameObject>();
        private List<(string name, Transform t, int loaderId)> pool = new List<(string, Transform, int)>();

        public GameObject GetPoolTypeParent(EntityType type)
        {
            if (!parents.TryGetValue(type, out GameObject go) || go == null)
            {
                go = new GameObject("Pool_" + type);
                Object.DontDestroyOnLoad(go);
                parents[type] = go;
            }
            return go;
        }

        public void PushUI(string name, Transform t, int loaderId, EntityType type)
        {
            Util.SetParent(t, GetPoolTypeParent(type).transform);
            pool.Add((name, t, loaderId));
        }

        public Transform Pop(string name, ref int loaderId)
        {
            pool.RemoveAll(p => p.t == null);
            int i = pool.FindIndex(p => p.name == name);
            if (i < 0)
                return null;
            Transform t = pool[i].t;
            // When nothing matches, Pop returns before this line, so loaderId keeps the caller's
            // value.
            loaderId = pool[i].loaderId;
            pool.RemoveAt(i);
            return t;
        }
    }
}
