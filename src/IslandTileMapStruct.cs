/// <summary>
/// Base of every island tile (IslandTileStruct); MapQuickNavMenu holds tiles through this type.
/// It carries no data of its own.
/// </summary>
[System.Serializable]
public class IslandTileMapStruct
{
}
