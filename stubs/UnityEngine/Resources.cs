// Stand-in for UnityEngine.Resources (Unity engine): assets from the game's Resources folder
// (JSON, copied beside the program) and prefabs that the host provides.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            if (Engine.Prefabs.TryGetValue(path, out GameObject prefab))
            {
                return type.IsAssignableFrom(typeof(GameObject)) ? prefab : prefab.GetComponent(type);
            }
            // Only host prefabs and ScriptableObject assets read from JSON load here, and any
            // other type gives null, unlike Unity, which also loads textures, text and other
            // assets from Resources.
            if (!typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return null;
            }
            if (loaded.TryGetValue(path, out Object asset))
            {
                return asset;
            }
            string file = Directory.Exists(Folder)
                ? Directory.EnumerateFiles(Folder, "*.json", SearchOption.AllDirectories)
                    .FirstOrDefault(f => string.Equals(Path.GetRelativePath(Folder, f).Replace('\\', '/'), path + ".json", StringComparison.OrdinalIgnoreCase))
                : null;
            if (file == null)
            {
                return null;
            }
            var created = ScriptableObject.CreateInstance(type);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), created);
            Serialization.FillDefaults(created);
            created.name = Path.GetFileNameWithoutExtension(file);
            loaded[path] = created;
            return created;
        }

        internal static void Reset()
        {
            loaded.Clear();
        }
    }
}
