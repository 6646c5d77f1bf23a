// Stand-in for the Unity player loop and scene manager, plus the calls a host program (player/, tests)
// uses in place of a screen and a finger: run a frame, set the mouse, click or drag a UI object by its
// path under CanvasRoot, and print the showing UI.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameStep = 1f / 60f;
        /// <summary>What EventSystem.IsPointerOverGameObject answers.</summary>
        public static bool PointerOverUI;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static bool building;
        internal static int pendingScene = -1, activeScene = -1;
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        #region lifecycle
        internal static void Call(Component c, string method)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, method), out var m))
            {
                for (var t = type; m == null && t != typeof(Component); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = m;
            }
            if (m == null) return;
            // A callback's exception is rethrown here and ends the frame; Unity logs such an
            // exception and goes on with the other scripts.
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
        }

        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
            if (c.IsEnabled && !c.destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }

        internal static void Activate(GameObject go)
        {
            if (go.activeInHierarchy) Propagate(go, true);
        }

        /// <summary>Awake/OnEnable or OnDisable down a tree whose activeInHierarchy changed.</summary>
        internal static void Propagate(GameObject go, bool active)
        {
            if (building) return;
            foreach (var c in go.components.ToList())
            {
                if (active) Wake(c);
                else if (c.awoken && c.IsEnabled) { Call(c, "OnDisable"); (c as MonoBehaviour)?.coroutines.Clear(); }
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf && !child.destroyed) Propagate(child.gameObject, active);
        }

        /// <summary>Live components of the scene, roots in creation order, depth first.</summary>
        internal static List<Component> AllComponents()
        {
            var list = new List<Component>();
            void Walk(Transform t)
            {
                list.AddRange(t.gameObject.components.Where(c => !c.destroyed));
                foreach (var child in t.children) Walk(child);
            }
            foreach (var go in objects) if (go.transform._parent == null && !go.destroyed) Walk(go.transform);
            return list;
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Propagate(go, false);
                var tree = go.GetComponentsInChildren<Component>(true);
                foreach (var c in tree.Where(c => c.awoken)) Call(c, "OnDestroy");
                foreach (var c in tree) { c.destroyed = true; c.gameObject.destroyed = true; }
                go.transform._parent?.children.Remove(go.transform);
                objects.RemoveAll(o => o.destroyed);
            }
            else if (obj is Component c)
            {
                if (c.awoken && c.IsEnabled && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
                if (c.awoken) Call(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }
        #endregion

        #region frames and scenes
        public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);
        internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;
        internal static string SceneName => scenes.TryGetValue(activeScene, out var s) ? s.name : "";

        /// <summary>One frame of FrameStep seconds, scaled by Time.timeScale.</summary>
        public static void Frame(int count = 1)
        {
            for (int n = 0; n < count; n++)
            {
                Time.frameCount++;
                // deltaTime is a fixed 1/60 s times timeScale, where Unity's is the measured frame
                // time.
                Time.deltaTime = FrameStep * Time.timeScale;
                Time.time += Time.deltaTime;
                var live = AllComponents();
                bool Runs(Component c) => !c.destroyed && c.awoken && c.IsEnabled && c.gameObject.activeInHierarchy;
                foreach (var c in live.Where(c => !c.started).ToList())
                    if (Runs(c)) { c.started = true; Call(c, "Start"); }
                foreach (var c in live) if (Runs(c) && c.started) Call(c, "Update");
                foreach (var mb in live.OfType<MonoBehaviour>())
                {
                    foreach (var inv in mb.invokes.Where(i => i.due <= Time.time + 1e-4f).ToList())
                        if (!mb.destroyed && mb.invokes.Remove(inv)) Call(mb, inv.method);
                    foreach (var co in mb.coroutines.Where(co => co.frame < Time.frameCount).ToList())
                    {
                        co.frame = Time.frameCount;
                        // A coroutine of a disabled script waits here until the script is enabled
                        // again; Unity keeps running it, since disabling a script does not stop
                        // its coroutines.
                        if (Runs(mb) && !co.routine.MoveNext()) mb.coroutines.Remove(co);
                    }
                }
                DG.Tweening.DOTween.Update(Time.deltaTime);
                foreach (var c in live) if (Runs(c) && c.started) Call(c, "LateUpdate");
                foreach (var obj in toDestroy.ToList()) DestroyNow(obj);
                toDestroy.Clear();
                if (pendingScene >= 0) SwitchScene();
                Input.previous = Input.button;
            }
        }

        static void SwitchScene()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (var go in objects.Where(o => o.transform._parent == null && !o.keep).ToList()) DestroyNow(go);
            activeScene = index;
            scenes[index].build();
        }

        /// <summary>Drops every object, tween, cached asset and scene, for a fresh start.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) foreach (var c in go.components) { c.destroyed = true; go.destroyed = true; }
            objects.Clear();
            toDestroy.Clear();
            scenes.Clear();
            Resources.cache.Clear();
            DG.Tweening.DOTween.tweens.Clear();
            pendingScene = activeScene = -1;
            Time.timeScale = 1;
            Time.time = 0;
            Input.button = Input.previous = false;
            Input.axisX = Input.axisY = 0;
            PointerOverUI = false;
            EventSystem.current = null;
            Random.rng = new System.Random(1);
        }
        #endregion

        #region input
        public static void SetMouse(Vector3 position, bool pressed)
        {
            Input.mousePosition = position;
            Input.button = pressed;
        }
        public static void SetMouse(bool pressed) => Input.button = pressed;
        public static void SetAxes(float x, float y) { Input.axisX = x; Input.axisY = y; }

        public static Transform CanvasRoot => objects.FirstOrDefault(o => o.name == "CanvasRoot" && !o.destroyed)?.transform;
        public static GameObject FindUI(string path) => CanvasRoot?.Find(path)?.gameObject;

        static void Send<T>(GameObject go, Action<T> call)
        {
            foreach (var h in go.GetComponents<T>()) call(h);
        }

        /// <summary>Press and release on a showing UI object: pointer down, a frame, up and click, a frame.</summary>
        public static bool Click(string path)
        {
            var go = FindUI(path);
            if (go == null || !go.activeInHierarchy) return false;
            var e = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            PointerOverUI = true;
            SetMouse(true);
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            Frame();
            SetMouse(false);
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
            Frame();
            PointerOverUI = false;
            return true;
        }

        /// <summary>Begins a drag on a UI object with the pointer over it, then drags off the UI for the
        /// given frames with the mouse moving right, then ends the drag.</summary>
        public static bool DragUI(string path, int frames)
        {
            var go = FindUI(path);
            if (go == null || !go.activeInHierarchy) return false;
            var e = new PointerEventData(EventSystem.current) { delta = new Vector2(1, 0) };
            PointerOverUI = true;
            SetMouse(true);
            Send<IBeginDragHandler>(go, h => h.OnBeginDrag(e));
            Frame();
            PointerOverUI = false;
            SetAxes(1, 0);
            for (int i = 0; i < frames; i++)
            {
                Send<IDragHandler>(go, h => h.OnDrag(e));
                Frame();
            }
            SetAxes(0, 0);
            SetMouse(false);
            Send<IEndDragHandler>(go, h => h.OnEndDrag(e));
            Frame();
            return true;
        }
        #endregion

        #region showing UI
        /// <summary>The showing views under CanvasRoot (or one object by path): active objects with their
        /// texts, slider values, fills below 1, sizes, and images' colours, materials and sprites, positions
        /// and scales where not the default. Null for a path that isn't there.</summary>
        public static string DescribeUI(string path = null)
        {
            var root = CanvasRoot;
            if (root == null) return null;
            var sb = new StringBuilder();
            if (path != null)
            {
                var t = root.Find(path);
                if (t == null) return null;
                Describe(t, 0, sb);
            }
            else foreach (Transform view in root)
                {
                    var group = view.GetComponent<CanvasGroup>();
                    if (group == null || group.alpha > 0) Describe(view, 0, sb);
                }
            return sb.ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            if (!t.gameObject.activeInHierarchy) return;
            string F(float f) => (f == 0 ? 0 : f).ToString("0.##", CultureInfo.InvariantCulture);
            sb.Append(' ', depth * 2).Append(t.name);
            if (t.GetComponent<Text>() is Text text) sb.Append(" \"").Append(text.text).Append('"');
            if (t.GetComponent<Slider>() is Slider slider) sb.Append(" value=").Append(F(slider.value));
            var image = t.GetComponent<Image>();
            if (image != null && image.fillAmount > 0 && image.fillAmount < 1) sb.Append(" fill=").Append(F(image.fillAmount));
            var rect = t as RectTransform;
            if (rect != null && rect.sizeDelta != Vector2.zero) sb.Append(" size=").Append(F(rect.sizeDelta.x)).Append('x').Append(F(rect.sizeDelta.y));
            if (t.GetComponent<Button>() != null) sb.Append(" [button]");
            string Join(params float[] v) => string.Join(",", v.Select(F));
            if (image != null)
            {
                string color = Join(image.color.r, image.color.g, image.color.b, image.color.a);
                if (color != "1,1,1,1") sb.Append(" color=").Append(color);
                if (image.material != null) sb.Append(" material=").Append(image.material.name);
                if (image.sprite != null) sb.Append(" sprite=").Append(image.sprite.name);
            }
            if (rect != null && rect.anchoredPosition != Vector2.zero) sb.Append(" pos=").Append(Join(rect.anchoredPosition.x, rect.anchoredPosition.y));
            if (t.localScale != Vector3.one) sb.Append(" scale=").Append(Join(t.localScale.x, t.localScale.y, t.localScale.z));
            sb.AppendLine();
            foreach (Transform child in t) Describe(child, depth + 1, sb);
        }
        #endregion
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    /// <summary>Scenes are the host's builders; a load switches at the end of the frame and destroys
    /// every root object not kept with DontDestroyOnLoad.</summary>
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Host.pendingScene = sceneBuildIndex;
        /// <summary>
        /// An unknown scene name throws InvalidOperationException here from First; Unity logs an
        /// error and loads nothing.
        /// </summary>
        public static void LoadScene(string sceneName) => Host.pendingScene = Host.SceneIndex(sceneName);
        /// <summary>
        /// Only marks the scene as pending, like LoadScene, so it switches at the end of this
        /// frame; Unity loads it in the background over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation { scene = Host.SceneIndex(sceneName) };
            Host.pendingScene = op.scene;
            return op;
        }
        public static Scene GetActiveScene() => new Scene { name = Host.SceneName, buildIndex = Host.activeScene };
    }
}
