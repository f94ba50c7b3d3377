using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds every tradeable resource (stack size, base price, icon), read from
/// Resources/resource_definitions; icons are loaded under the resource's key. activeLoader is the scene's loader, or one
/// made on its own object that survives scene loads.
/// </summary>
public class ResourceLoader : SingletonTemplate<ResourceLoader>
{
    public const string DEFINITIONS_PATH = "resource_definitions";
    /// <summary>
    /// Stack size for a key with no definition.
    /// </summary>
    public const int DEFAULT_STACK_SIZE = 100;

    public Resource[] defaultResources;
    public Dictionary<string, Resource> resourceDictionary;

    public static ResourceLoader activeLoader { get { return SingletonTemplate<ResourceLoader>.instance; } }

    [Serializable]
    public class Resource
    {
        public string resourceName;
        public Sprite icon;
        public int maxStackSize;
        public int basePriceBronzeCoins;
    }

    private void Awake()
    {
        ReadDefinitions();
    }

    /// <summary>
    /// Lines are key|max stack size|base price; lines starting with # are comments.
    /// </summary>
    private void ReadDefinitions()
    {
        TextAsset definitions = Resources.Load(DEFINITIONS_PATH, typeof(TextAsset)) as TextAsset;
        List<Resource> resources = new List<Resource>();
        resourceDictionary = new Dictionary<string, Resource>();
        foreach (string rawLine in definitions.text.Split('\n'))
        {
            string line = rawLine.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                continue;
            }
            string[] parts = line.Split('|');
            Resource resource = new Resource
            {
                resourceName = parts[0],
                maxStackSize = int.Parse(parts[1]),
                basePriceBronzeCoins = int.Parse(parts[2]),
                icon = Resources.Load(parts[0], typeof(Sprite)) as Sprite
            };
            resources.Add(resource);
            resourceDictionary.Add(resource.resourceName, resource);
        }
        defaultResources = resources.ToArray();
    }

    /// <summary>
    /// Null for an unknown key.
    /// </summary>
    public Resource GetResource(string key)
    {
        Resource resource;
        resourceDictionary.TryGetValue(key, out resource);
        return resource;
    }

    /// <summary>
    /// An unknown key (such as a misspelt one) gets DEFAULT_STACK_SIZE.
    /// </summary>
    public static int GetMaxStackSize(string key)
    {
        Resource resource = activeLoader.GetResource(key);
        return resource == null ? DEFAULT_STACK_SIZE : resource.maxStackSize;
    }
}
