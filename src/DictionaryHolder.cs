using System;
using UnityEngine;

/// <summary>
/// Holds sound clips per island type (the ambient sounds of the sea around each kind of island)
/// and picks one of a type at random.
/// </summary>
public class DictionaryHolder : MonoBehaviour
{
    [Serializable]
    public class IslandClips
    {
        public IslandMapStruct.IslandType islandType;
        public AudioClip[] clips;
    }

    public IslandClips[] entries;

    /// <summary>
    /// A random clip of the island type, or null when the type has none.
    /// </summary>
    public AudioClip GetRandomClip(IslandMapStruct.IslandType islandType)
    {
        foreach (IslandClips entry in entries)
        {
            if (entry != null && entry.islandType == islandType && entry.clips != null && entry.clips.Length > 0)
            {
                return entry.clips[UnityEngine.Random.Range(0, entry.clips.Length)];
            }
        }
        return null;
    }
}
