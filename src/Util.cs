/*
 * Transform search helpers. GetObjectExactMatch walks depth first from the parent itself, inactive
 * objects included, and returns the first object whose name and ancestors' names match the
 * slash-separated path read from its end. So "a/b" finds any b whose parent is a, at any depth.
 * GetDirectChildObject checks only direct children.
 */
using UnityEngine;

namespace Nova
{
    public static class Util
    {
        /// <summary>
        /// 自己或第一个匹配的子孙节点(含隐藏); "a/b" 为父节点名为 a 的 b
        /// </summary>
        public static GameObject GetObjectExactMatch(GameObject parent, string nameOrPath)
        {
            Transform t = Find(parent.transform, nameOrPath.Split('/'));
            return t != null ? t.gameObject : null;
        }

        public static GameObject GetDirectChildObject(GameObject parent, string name, bool includeInactive)
        {
            Transform p = parent.transform;
            for (int i = 0; i < p.childCount; i++)
            {
                Transform c = p.GetChild(i);
                if (c.name == name && (includeInactive || c.gameObject.activeSelf))
                    return c.gameObject;
            }
            return null;
        }

        public static void SetParent(Transform child, Transform parent)
        {
            child.SetParent(parent, false);
        }

        // 深度优先, 与 GetComponentsInChildren 顺序一致
        private static Transform Find(Transform t, string[] path)
        {
            if (Match(t, path))
                return t;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform r = Find(t.GetChild(i), path);
                if (r != null)
                    return r;
            }
            return null;
        }

        private static bool Match(Transform t, string[] path)
        {
            // E.g. path a/b on a node b whose parent is a: i = 1 matches b, then t moves to a, i =
            // 0 matches a, giving true; a root named b fails when t becomes null.
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
            {
                if (t == null || t.name != path[i])
                    return false;
            }
            return true;
        }
    }
}
