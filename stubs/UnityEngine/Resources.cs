// Stand-in for UnityEngine.Resources: text prefabs, text assets and blank art placeholders under <app dir>/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            if (_cache.TryGetValue(key, out Object found) && found) return found;
            Object asset = Find(path, type);
            if (asset != null) _cache[key] = asset;
            return asset;
        }

        private static Object Find(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            if (typeof(GameObject) == type || typeof(Component).IsAssignableFrom(type))
            {
                if (!File.Exists(file + ".prefab")) return null;
                GameObject root = LoadPrefab(file + ".prefab");
                return type == typeof(GameObject) ? root : root.GetComponent(type);
            }
            if (type == typeof(TextAsset))
            {
                string text = new[] { ".txt", ".csv", ".json" }.Select(e => file + e).FirstOrDefault(File.Exists);
                return text == null ? null : new TextAsset(File.ReadAllText(text)) { name = Path.GetFileName(path) };
            }
            // A ScriptableObject type always gives null here, even where Unity would load such an
            // asset from the path.
            if (type.IsAbstract || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            // Any other non-abstract type is made blank whether or not a file exists at the path,
            // so a misspelt path still gives an object, where Unity gives null.
            var art = (Object)Activator.CreateInstance(type, true);
            art.name = Path.GetFileName(path);
            return art;
        }

        /// <summary>
        /// Reads lines "Root/Child: Type, Type; Field=Root/Other; Field=@Asset/Path" into an inactive
        /// template tree outside every scene. A field takes the object at that path in the tree (or
        /// its component of the field's type), or with @ the asset Resources loads from that path.
        /// </summary>
        private static GameObject LoadPrefab(string file)
        {
            var objects = new Dictionary<string, GameObject>();
            var fields = new List<(Component target, string field, string value)>();
            foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0))
            {
                string[] sections = line.Split(';');
                string[] parts = sections[0].Split(':');
                string path = parts[0].Trim();
                int slash = path.LastIndexOf('/');
                var go = new GameObject(path.Substring(slash + 1));
                if (slash < 0) go._scene = SceneManagement.SceneManager.TemplateHandle;
                else go.transform.SetParentRaw(objects[path.Substring(0, slash)].transform);
                objects[path] = go;
                string types = parts.Length > 1 ? parts[1] : "";
                var added = new List<Component>();
                foreach (string name in types.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0))
                {
                    added.Add(go.AttachNew(FindType(name) ?? throw new InvalidOperationException("Unknown component " + name + " in " + file)));
                }
                foreach (string[] pair in sections.Skip(1).Select(f => f.Split('=')))
                {
                    string field = pair[0].Trim();
                    fields.Add((added.First(c => c.GetType().GetField(field) != null), field, pair[1].Trim()));
                }
            }
            foreach (var (target, field, value) in fields)
            {
                var info = target.GetType().GetField(field);
                Type type = info.FieldType;
                object set = value.StartsWith("@") ? Load(value.Substring(1), type)
                    : type == typeof(GameObject) ? objects[value]
                    : (object)objects[value].GetComponent(type);
                info.SetValue(target, set);
            }
            return objects.Values.First();
        }

        /// <summary>A full name wins over a simple name. Found types are kept: scanning every assembly is slow.</summary>
        private static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out Type known)) return known;
            Type[] components = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
            }).Where(t => typeof(Component).IsAssignableFrom(t)).ToArray();
            Type found = components.FirstOrDefault(t => t.FullName == name) ?? components.FirstOrDefault(t => t.Name == name);
            if (found != null) _types[name] = found;
            return found;
        }

        internal static void Reset() { _cache.Clear(); }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }

        public string text { get; }
    }
}
