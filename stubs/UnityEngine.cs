// Stand-in for the Unity engine's object model (Object, GameObject, Component, MonoBehaviour, Transform)
// and its small services (Time, Input, Screen, Application, Debug, assets, attributes). Plain: no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public override bool Equals(object o) => base.Equals(o);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>Copies the GameObject tree of the asset the original was built from.</summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var src = original as GameObject ?? (original as Component)?.gameObject;
            // Unity clones any object as it stands; here only objects built from a Resources
            // outline can be copied, and any other object throws.
            if (src?.source == null) throw new NotSupportedException("Instantiate needs an object loaded from Resources: " + original);
            // The copy is rebuilt from the outline, so changes made to the original at run time,
            // such as moved children or set fields, do not carry over as they would in Unity.
            var copy = Outline.Build(src.source, false, parent, src.activeSelf);
            copy.name = src.name + "(Clone)";
            if (parent == null)
            {
                copy.transform.localPosition = src.transform.position;
                copy.transform.localRotation = src.transform.rotation;
            }
            Host.Activate(copy);
            return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
        }
        public static void Destroy(Object obj) { if (obj) Host.toDestroy.Add(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go) go.transform.root.gameObject.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only components are searched, so asking for GameObject or a ScriptableObject type gives
        /// an empty array, where Unity would return the loaded objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.AllComponents().Where(c => c.gameObject.activeInHierarchy).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool asset, keep;
        internal Outline.Node source;
        public Transform transform { get; private set; }
        public bool activeSelf { get; private set; } = true;
        public int layer;
        /// <summary>
        /// Any string is accepted as a tag; Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            SetTransform(new Transform());
            if (!asset) Host.objects.Add(this);
        }
        void SetTransform(Transform t)
        {
            if (transform != null)
            {
                t.localPosition = transform.localPosition; t.localRotation = transform.localRotation; t.localScale = transform.localScale;
                t._parent = transform._parent; t.children.AddRange(transform.children);
                foreach (var c in t.children) c._parent = t;
                if (t._parent != null) t._parent.children[t._parent.children.IndexOf(transform)] = t;
                components.Remove(transform);
            }
            t.gameObject = this;
            components.Insert(0, t);
            transform = t;
        }

        public bool activeInHierarchy => activeSelf && (transform._parent == null ? !asset : transform._parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) SetTransform(new RectTransform());
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && !Host.building) Host.Wake(c);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && !c.destroyed);
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool inactive)
        {
            // The starting object is judged by activeSelf alone, so one under an inactive parent
            // still yields its components; Unity goes by activeInHierarchy when inactive ones are
            // not asked for.
            if (!inactive && !go.activeSelf) return;
            list.AddRange(go.GetComponents<T>());
            foreach (var c in go.transform.children) Collect(c.gameObject, list, inactive);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Host.Propagate(this, !was);
        }

        /// <summary>An active scene object by name.</summary>
        public static GameObject Find(string name) => Host.objects.FirstOrDefault(go => !go.destroyed && go.activeInHierarchy && go.name == name);
    }

    public class Component : Object
    {
        internal bool awoken, started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        internal virtual bool IsEnabled => true;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy) Host.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled => _enabled && gameObject.activeInHierarchy;
        internal override bool IsEnabled => _enabled;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal int frame;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<(string method, float due)> invokes = new List<(string, float)>();
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time));

        /// <summary>Runs to the first yield at once; <c>yield return null</c> resumes next frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine { routine = routine, frame = Time.frameCount };
            if (routine.MoveNext()) coroutines.Add(co);
            return co;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void SetAsLastSibling()
        {
            if (_parent == null) return;
            _parent.children.Remove(this);
            _parent.children.Add(this);
        }
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = gameObject.activeInHierarchy;
            bool keep = root.gameObject.keep;
            _parent?.children.Remove(this);
            _parent = p;
            p?.children.Add(this);
            if (p == null) gameObject.keep = keep;
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = p?.lossyScale ?? Vector3.one;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            if (was != gameObject.activeInHierarchy && !Host.building) Host.Propagate(gameObject, !was);
        }

        /// <summary>Finds a child by name or by a path of names, inactive ones included.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var part in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part && !c.destroyed);
                if (t == null) return null;
            }
            return t;
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p)
        {
            var local = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? local : _parent.TransformPoint(local);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (_parent != null) p = _parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
    }

    public class ScriptableObject : Object { }

    public class Texture : Object { }
    public class Sprite : Object { }
    public class AudioClip : Object { }

    public class Shader : Object
    {
        static readonly string[] builtIn = { "Standard", "Mobile/Diffuse", "UI/Default", "Sprites/Default", "Unlit/Color" };
        /// <summary>Null for a name that is not built in, as in Unity.</summary>
        public static Shader Find(string name) => builtIn.Contains(name) ? new Shader { name = name } : null;
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        /// <summary>
        /// Only a line is printed; no sound is played.
        /// </summary>
        public void Play() { Console.WriteLine($"[sound] {clip?.name}{(loop ? " (loop)" : "")}"); }
        public void PlayOneShot(AudioClip c) => Console.WriteLine($"[sound] {c?.name}");
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true;
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale = 1;
        public static int frameCount { get; internal set; }
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 deltaPosition;
    }

    /// <summary>Mouse state, set by the host before each frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool button, previous;
        internal static float axisX, axisY;
        /// <summary>
        /// Only button 0 is tracked, so the right and middle buttons always read as up.
        /// </summary>
        public static bool GetMouseButton(int b) => b == 0 && button;
        public static bool GetMouseButtonDown(int b) => b == 0 && button && !previous;
        public static bool GetMouseButtonUp(int b) => b == 0 && !button && previous;
        /// <summary>
        /// An unknown axis name gives 0 here; Unity throws an ArgumentException for an axis not set
        /// up in its input settings.
        /// </summary>
        public static float GetAxis(string axis) => axis == "Mouse X" ? axisX : axis == "Mouse Y" ? axisY : 0;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => default;
    }

    public static class Screen
    {
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static bool isMobilePlatform => false;
        /// <summary>
        /// A save folder under the working directory, not Unity's per-platform user data folder.
        /// </summary>
        public static string persistentDataPath = System.IO.Path.Combine(Environment.CurrentDirectory, "save");
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("[warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[error] " + message);
        /// <summary>
        /// Draws nothing; Unity shows the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public static class JsonUtility
    {
        static readonly System.Text.Json.JsonSerializerOptions options = new System.Text.Json.JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json writes public properties and public fields but not private
        /// [SerializeField] fields, unlike Unity's JsonUtility, which takes serializable fields
        /// only and no properties.
        /// </summary>
        public static string ToJson(object obj) => System.Text.Json.JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static object FromJson(string json, Type type) => System.Text.Json.JsonSerializer.Deserialize(json, type, options);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
    }

    public class AsyncOperation
    {
        bool _allow = true;
        internal int scene;
        /// <summary>While false the loaded scene waits; setting it true switches at the end of the frame.</summary>
        public bool allowSceneActivation
        {
            get => _allow;
            set { _allow = value; Host.pendingScene = value ? scene : -1; }
        }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class SpaceAttribute : Attribute { }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
    public class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; }
}
