using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Puts the people who stand about a building (one per spawn offset) in place when the building
/// appears; spawnedMobs lets the building send them away again.
/// </summary>
public class StaticMobSpawner : MonoBehaviour
{
    public GameObject mobPrefab;
    public Vector3[] spawnOffsets;

    [HideInInspector]
    public List<GameObject> spawnedMobs = new List<GameObject>();

    void Awake()
    {
        foreach (Vector3 offset in spawnOffsets)
        {
            GameObject mob = IxnenexPoolManager.Create(mobPrefab, transform.position + offset, Quaternion.identity);
            mob.transform.SetParent(transform);
            spawnedMobs.Add(mob);
        }
    }
}
