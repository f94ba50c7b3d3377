/*
 * Moves the island that holds this tile to the right while the feed-the-monster major goal is
 * active. Before the goal is triggered, the island advances in proportion to the goal's progress;
 * after it is triggered, the island keeps moving until it is past the map's right edge. Movement
 * is turned off for older saves and whenever the stored base position is near the origin.
 */
using System.IO;
using UnityEngine;

[System.Serializable]
public class FishGodTileStruct : IslandTileStruct
{
    private Vector2 basePos;
    public bool stopMovement = false;

    public FishGodTileStruct()
    {

    }

    public FishGodTileStruct(string _buildingType, int _buildingLevel, int _islandId, Vector2 _basePos) : base(_buildingType, _buildingLevel, _islandId, 0)
    {
        basePos = _basePos;
        stopMovement = false;
    }

    public override void NewDay(int dayNum)
    {
        if (!stopMovement)
        {
            GameSession gs = Profile.getInstance().activeSession;
            FeedTheMonsterCondition ftm = gs.GetMajorGoal(Wincondition.ConditionType.FEED_THE_MONSTER) as FeedTheMonsterCondition;
            // Without a feed-the-monster goal in the session, the island stays where it is.
            if (ftm != null)
            {
                IslandMapStruct island = gs.currentMap.islands[islandId];
                if (ftm.triggered)
                {
                    // Once triggered, the island moves 10 units per day until x reaches the map
                    // width plus 50, which places it off the right edge.
                    if (island.mapPos.x < gs.currentMap.GetMapW() + 50)
                    {
                        island.mapPos = new Vector2(island.mapPos.x + 10, island.mapPos.y);
                    }
                }
                else
                {
                    // The float cast avoids integer division. Example: map width 1000 and progress
                    // 50 of 100 give a limit of 1000 * 0.8 * 0.5 = 400, so the island steps right
                    // 10 per day until x reaches 400.
                    if (island.mapPos.x < gs.currentMap.GetMapW() * 0.8f * ((float)ftm.progress / ftm.targetProgress))
                    {
                        island.mapPos = new Vector2(island.mapPos.x + 10, island.mapPos.y);
                    }
                }
            }
        }
    }

    public override void Load(BinaryReader reader, int saveVer)
    {
        base.Load(reader, saveVer);
        // Saves older than version 15 do not contain basePos, so nothing extra is read and the
        // tile is frozen in place.
        if (saveVer < 15)
        {
            basePos = new Vector2(0, 0);
            stopMovement = true;
        }
        else
        {
            basePos = new Vector2(reader.ReadSingle(), reader.ReadSingle());
            // stopMovement is not saved; it is rebuilt from basePos, and a position with both
            // coordinates below 1 counts as having no base.
            if (basePos.x < 1 && basePos.y < 1)
            {
                stopMovement = true;
            }
            else
            {
                stopMovement = false;
            }
        }
    }

    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);
        writer.Write(basePos.x);
        writer.Write(basePos.y);    
    }
}
