// Stand-in for Unity's Resources: reads the outline files under Resources/ next to the program
// (.prefab trees, .asset objects; empty .png/.wav/.mat files are blank art), one object a line:
// `name [key=value ...] [Component [key=value ...] ...]`, two spaces of indent a level.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            // Only the one Resources folder beside the program is searched; Unity merges every
            // folder named Resources in the project.
            var full = Path.Combine(Root, path);
            var dir = Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            bool component = typeof(Component).IsAssignableFrom(type);
            var ext = Path.GetExtension(file);
            var key = path + (ext == ".png" && type == typeof(Sprite) ? "#sprite" : "");
            if (!cache.TryGetValue(key, out var asset))
            {
                var name = Path.GetFileNameWithoutExtension(file);
                asset = ext switch
                {
                    ".prefab" => Outline.Build(Outline.Parse(File.ReadAllLines(file)), true, null, true),
                    ".asset" => Outline.Create(Outline.Parse(File.ReadAllLines(file))),
                    ".png" when type == typeof(Sprite) => new Sprite { name = name },
                    ".png" => new Texture { name = name },
                    ".wav" => new AudioClip { name = name },
                    ".mat" => new Material(Shader.Find("Standard")) { name = name },
                    _ => null
                };
                if (asset is GameObject go) go.source.file = path;
                cache[key] = asset;
            }
            if (component) return (asset as GameObject)?.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        /// <summary>Every asset of type T under the folder, by file name.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load(Path.GetRelativePath(Root, Path.ChangeExtension(f, null)), typeof(T)) as T)
                .Where(a => a != null).ToArray();
        }
    }

    /// <summary>The outline form of prefabs and assets.</summary>
    internal static class Outline
    {
        internal class Node
        {
            public string name, file;
            public List<(string key, string value)> keys = new List<(string, string)>();
            public List<(string type, List<(string key, string value)> keys)> components = new List<(string, List<(string, string)>)>();
            public List<Node> children = new List<Node>();
        }

        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Node Parse(string[] lines)
        {
            var stack = new List<Node>();
            Node top = null;
            foreach (var line in lines.Where(l => l.Trim().Length > 0))
            {
                int depth = (line.Length - line.TrimStart().Length) / 2;
                var tokens = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                var node = new Node { name = tokens[0] };
                foreach (var token in tokens.Skip(1))
                {
                    int eq = token.IndexOf('=');
                    if (eq < 0) node.components.Add((token, new List<(string, string)>()));
                    else (node.components.Count == 0 ? node.keys : node.components[^1].keys).Add((token.Substring(0, eq), token.Substring(eq + 1)));
                }
                if (depth == 0) top = node;
                else stack[depth - 1].children.Add(node);
                if (stack.Count > depth) stack.RemoveRange(depth, stack.Count - depth);
                stack.Add(node);
            }
            return top;
        }

        /// <summary>Builds a GameObject tree without waking it; the caller activates it.</summary>
        public static GameObject Build(Node node, bool asset, Transform parent, bool active)
        {
            bool was = Host.building;
            Host.building = true;
            var go = new GameObject(node.name, asset) { source = node };
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (var (key, value) in node.keys)
            {
                switch (key)
                {
                    case "active": active = bool.Parse(value); break;
                    case "layer": go.layer = int.TryParse(value, out int l) ? l : LayerMask.NameToLayer(value); break;
                    case "tag": go.tag = value; break;
                    case "position": go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3)); break;
                    case "rotation": go.transform.localEulerAngles = (Vector3)Convert(value, typeof(Vector3)); break;
                    case "scale": go.transform.localScale = (Vector3)Convert(value, typeof(Vector3)); break;
                    default: throw new FormatException($"unknown key {key} on {node.name}");
                }
            }
            if (!active) go.SetActive(false);
            foreach (var (type, keys) in node.components) Set(go.AddComponent(FindType(type)), keys);
            foreach (var child in node.children) Build(child, asset, go.transform, true);
            Host.building = was;
            return go;
        }

        public static Object Create(Node node)
        {
            var (type, keys) = node.components[0];
            var obj = (Object)Activator.CreateInstance(FindType(type), true);
            obj.name = node.name;
            Set(obj, keys);
            return obj;
        }

        static void Set(object target, List<(string key, string value)> keys)
        {
            foreach (var (key, value) in keys)
            {
                var t = target.GetType();
                var field = t.GetField(key);
                var prop = field == null ? t.GetProperty(key) : null;
                if (field == null && prop == null) throw new FormatException($"{t.Name} has no member {key}");
                var type = field?.FieldType ?? prop.PropertyType;
                if (field != null) field.SetValue(target, Convert(value, type));
                else prop.SetValue(target, Convert(value, type));
            }
        }

        static object Convert(string v, Type t)
        {
            float[] F() => v.Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
            if (t == typeof(string)) return v;
            if (t == typeof(int)) return int.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(float)) return float.Parse(v, CultureInfo.InvariantCulture);
            if (t == typeof(bool)) return bool.Parse(v);
            if (t.IsEnum) return Enum.Parse(t, v);
            if (t == typeof(Vector2)) { var f = F(); return new Vector2(f[0], f[1]); }
            if (t == typeof(Vector3)) { var f = F(); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0); }
            if (t == typeof(Color)) { var f = F(); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1); }
            if (typeof(Object).IsAssignableFrom(t)) return Resources.Load(v, t) ?? throw new FileNotFoundException("no resource " + v);
            throw new FormatException($"cannot read {v} as {t.Name}");
        }

        static Type FindType(string name)
        {
            if (types.Count == 0)
            {
                // The game's assembly may not be loaded yet: load what sits beside the program.
                foreach (var dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
                    try { Assembly.Load(AssemblyName.GetAssemblyName(dll)); } catch (Exception) { }
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    try { foreach (var t in a.GetTypes().Where(t => typeof(Object).IsAssignableFrom(t))) types.TryAdd(t.Name, t); } catch (ReflectionTypeLoadException) { }
            }
            return types.TryGetValue(name, out var type) ? type : throw new TypeLoadException("no component type " + name);
        }
    }
}
