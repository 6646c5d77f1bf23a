// Stand-in for Unity's camera projection and ray casts: a 60 degree perspective camera, and rays
// tested against BoxColliders (oriented boxes) with layer masks. No rendering or simulation.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal bool Raycast(Ray ray, float max, out float distance)
        {
            // In the box's own space the ray stays a line with the same parameter, so t is a world distance.
            var o = transform.InverseTransformPoint(ray.origin) - center;
            var d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            float near = 0, far = max;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float half = (i == 0 ? size.x : i == 1 ? size.y : size.z) / 2;
                if (Math.Abs(di) < 1e-8f)
                {
                    if (Math.Abs(oi) > half) return false;
                    continue;
                }
                float t1 = (-half - oi) / di, t2 = (half - oi) / di;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return true;
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "UI", 5 } };
        /// <summary>A name not met before gets the next free layer from 8 up.</summary>
        public static int NameToLayer(string name)
        {
            // Unity returns -1 for a layer name that is not defined; this stub never does.
            if (!layers.TryGetValue(name, out int layer)) layers[name] = layer = Math.Max(8, layers.Values.Max() + 1);
            return layer;
        }
        public static int GetMask(params string[] names) => names.Aggregate(0, (m, n) => m | 1 << NameToLayer(n));
    }

    public static class Physics
    {
        /// <summary>
        /// The default mask covers every layer, while Unity's default skips Ignore Raycast. Only
        /// BoxColliders count, and a ray that starts inside a box hits it at distance 0, where
        /// Unity ignores that collider.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var box in Host.AllComponents().OfType<BoxCollider>())
            {
                if (!box.enabled || !box.gameObject.activeInHierarchy || (layerMask & 1 << box.gameObject.layer) == 0) continue;
                if (box.Raycast(ray, best, out float d) && d <= best)
                {
                    best = d;
                    hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = box };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Host.AllComponents().OfType<Camera>()
            .FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
        float Aspect => (float)Screen.width / Screen.height;

        public Ray ScreenPointToRay(Vector3 pos)
        {
            var local = new Vector3((2 * pos.x / Screen.width - 1) * TanHalf * Aspect, (2 * pos.y / Screen.height - 1) * TanHalf, 1);
            // The ray starts at the camera's position, not on the near clip plane as in Unity.
            return new Ray(transform.position, transform.rotation * local);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1) / 2 * Screen.width, (l.y / (l.z * TanHalf) + 1) / 2 * Screen.height, l.z);
        }
    }
}
