using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Lays the island's buildings out left to right, one object per tile in tile order, each with
/// its BuildingInteractionIcon, and finds the building near a position.
/// </summary>
public class IslandRenderer : MonoBehaviour
{
    public const float TILE_WIDTH = 100f;

    public GameObject buildingPrefab;

    /// <summary>
    /// The building objects; index i shows the island's tile i.
    /// </summary>
    [HideInInspector]
    public List<GameObject> islandList = new List<GameObject>();

    /// <summary>
    /// x of the rightmost building, where scrolling the island ends.
    /// </summary>
    [HideInInspector]
    public float rightBorder;

    [HideInInspector]
    public WaypointConnector waypointConnector = new WaypointConnector();

    /// <summary>
    /// Adds the tile's building right of the others; a building just built grows into place.
    /// </summary>
    public void AddTile(IslandTileStruct tile, bool animate)
    {
        Vector3 position = new Vector3(transform.position.x + islandList.Count * TILE_WIDTH, transform.position.y, transform.position.z);
        GameObject building = IxnenexPoolManager.Create(buildingPrefab, position, Quaternion.identity);
        building.name = tile.buildingType;
        building.transform.SetParent(transform);

        BuildingInteractionIcon icon = building.GetComponentInChildren<BuildingInteractionIcon>();
        if (icon != null)
        {
            icon.Init(tile);
        }

        if (animate)
        {
            building.transform.localScale = Vector3.zero;
            building.transform.DOScale(1f, 0.5f);
        }

        islandList.Add(building);
        rightBorder = position.x;
    }

    /// <summary>
    /// Index of the building nearest to x if it lies within range of it, else -1.
    /// </summary>
    public int GetBuildingAt(float x, float range)
    {
        int found = -1;
        float nearest = range;
        for (int i = 0; i < islandList.Count; i++)
        {
            float distance = Mathf.Abs(islandList[i].transform.position.x - x);
            if (distance <= nearest)
            {
                nearest = distance;
                found = i;
            }
        }
        return found;
    }
}
