// Stand-in for UnityEngine.Resources (Unity engine): text assets are files under the output's Resources folder;
// prefabs, sprites, audio clips and materials (not written) are blank placeholders, the same one for a path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>A TextAsset from Resources/path.* (null if there is no such file), else a placeholder asset.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (loaded.TryGetValue((path, systemTypeInstance), out Object found))
            {
                return found;
            }
            string name = Path.GetFileName(path);
            Object asset;
            if (systemTypeInstance == typeof(TextAsset))
            {
                string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
                string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, name + ".*") : new string[0];
                if (files.Length == 0)
                {
                    return null;
                }
                Array.Sort(files, StringComparer.Ordinal);
                asset = new TextAsset(File.ReadAllText(files[0]));
            }
            else if (systemTypeInstance == typeof(GameObject))
            {
                asset = new GameObject(name, false) { asset = true, placeholder = true };
            }
            else
            {
                asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            }
            asset.name = name;
            loaded[(path, systemTypeInstance)] = asset;
            return asset;
        }

        internal static void Reset()
        {
            loaded.Clear();
        }
    }
}
