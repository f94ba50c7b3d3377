using UnityEngine;

/// <summary>
/// One kind of mansion tile: its sprite, the selector group it is listed under, whether the
/// selector breaks the row after it, the prefab drawn instead of the plain sprite object, and
/// what one placed tile costs.
/// </summary>
public class MansionTileImage
{
    public Sprite tileSprite;
    public string subGroupIndex;
    public bool newLine;
    public bool hasPrefab;
    public GameObject alternativePrefab;
    public ResourceCostHint.ResourceCostRecord[] costs;
}
