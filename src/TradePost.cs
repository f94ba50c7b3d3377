using UnityEngine;

/// <summary>
/// A trade post building on the island: its tile (stock, prices, money, tax) and the two panels'
/// containers holding what the player is buying and selling until the deal is confirmed.
/// </summary>
public class TradePost : MonoBehaviour
{
    public TradePostTileStruct tile;
    public ResourceContainer exchangeContainerPlayerBuying = new ResourceContainer(TradePostTileStruct.CONTAINER_SIZE);
    public ResourceContainer exchangeContainerPlayerSelling = new ResourceContainer(TradePostTileStruct.CONTAINER_SIZE);
}
