/*
 * On Start, caches the renderer's current sprite and runs Refresh, which reads the abandoned flag
 * of the linked tile for three building types; when that flag is set, it returns every mob the
 * spawner lists to the pool and shows the abandoned sprite.
 */
using UnityEngine;
public class AbandonedProcessor : MonoBehaviour
{
    public Sprite abandonedSprite;
    Sprite normalSprite;

    public BuildingInteractionIcon targetLookupIcon;
    SpriteRenderer sr;

    public StaticMobSpawner sms;

	void Start ()
    {
        sr = GetComponent<SpriteRenderer>();
        normalSprite = sr.sprite;
        Refresh();
	}

    private void Refresh()
    {
        bool abandoned = false;
        // Other building types leave abandoned false, so nothing changes; each 'as' cast expects
        // the tile to be the matching struct.
        switch (targetLookupIcon.islandTile.buildingType)
        {
            case "ixnenex_shipshop": abandoned = (targetLookupIcon.islandTile as ShipVendorTileStruct).abandoned; break;
            case "ixnenex_tradepost": abandoned = (targetLookupIcon.islandTile as TradePostTileStruct).abandoned; break;
            case "ixnenex_house": abandoned = (targetLookupIcon.islandTile as HouseTileStruct).abandoned; break;
        }
        if (abandoned)
        {
            if (sms != null)
            {
                for (int i = 0; i < sms.spawnedMobs.Count; i++)
                {
                    IxnenexPoolManager.Return(sms.spawnedMobs[i]);
                }
            }
            sr.sprite = abandonedSprite;
        }
    }

    void Update()
    {
        
    }
}
