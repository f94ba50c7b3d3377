using System.Collections.Generic;
using System.IO;

/// <summary>
/// A caravan's route: the stops it sails to in order, the stop it heads for now, and whether it
/// starts over after the last one.
/// </summary>
public class ShipRoute
{
    /// <summary>
    /// Stop actions the caravan menu plots; an island's buildings report which are possible there
    /// (IslandMapStruct.getPossibleActions).
    /// </summary>
    public enum PointType
    {
        BUY, SELL, LOAD, UNLOAD, UNLOAD_BREAD_AND_JUICE, BAZAAR_SELL, UNLOAD_WHEAT, TAKE_WATER, DELIVER_WATER, WAIT
    }

    /// <summary>
    /// A stop at an island; lastDayChecked keeps a once-a-day action (selling) from running twice a day.
    /// </summary>
    public class RoutePoint
    {
        public int targetIslandId;
        public PointType pointType;
        public int lastDayChecked = -1;

        public RoutePoint(int _targetIslandId, PointType _pointType)
        {
            targetIslandId = _targetIslandId;
            pointType = _pointType;
        }

        public virtual void Save(BinaryWriter writer)
        {
            writer.Write(targetIslandId);
            writer.Write((int)pointType);
            writer.Write(lastDayChecked);
        }
    }

    /// <summary>
    /// A stop that buys, sells or loads the listed goods.
    /// </summary>
    public class TradeRoutePoint : RoutePoint
    {
        public ResourceContainer resourcesInvolved;

        public TradeRoutePoint(int _targetIslandId, PointType _pointType, ResourceContainer _resourcesInvolved) : base(_targetIslandId, _pointType)
        {
            resourcesInvolved = _resourcesInvolved;
        }

        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            resourcesInvolved.Save(writer);
        }
    }

    /// <summary>
    /// A stop where the caravan waits until the given day of the week.
    /// </summary>
    public class WaitPoint : RoutePoint
    {
        public int waitDay;

        public WaitPoint(int _targetIslandId, int _waitDay) : base(_targetIslandId, PointType.WAIT)
        {
            waitDay = _waitDay;
        }

        public override void Save(BinaryWriter writer)
        {
            base.Save(writer);
            writer.Write(waitDay);
        }
    }

    private enum PointKind { Plain, Trade, Wait }

    public List<RoutePoint> routePoints;
    public int currentPointTarget;
    public bool repeating;

    public ShipRoute()
    {
        routePoints = new List<RoutePoint>();
    }

    /// <summary>
    /// Reads a route in the order Save writes it: each point is preceded by its kind.
    /// </summary>
    public ShipRoute(BinaryReader reader, int loadedSaveVer)
    {
        currentPointTarget = reader.ReadInt32();
        repeating = reader.ReadBoolean();
        int count = reader.ReadInt32();
        routePoints = new List<RoutePoint>(count);
        for (int i = 0; i < count; i++)
        {
            PointKind kind = (PointKind)reader.ReadByte();
            int islandId = reader.ReadInt32();
            PointType type = (PointType)reader.ReadInt32();
            int lastDay = reader.ReadInt32();
            RoutePoint point;
            if (kind == PointKind.Trade)
                point = new TradeRoutePoint(islandId, type, new ResourceContainer(reader, loadedSaveVer));
            else if (kind == PointKind.Wait)
                point = new WaitPoint(islandId, reader.ReadInt32());
            else
                point = new RoutePoint(islandId, type);
            point.lastDayChecked = lastDay;
            routePoints.Add(point);
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(currentPointTarget);
        writer.Write(repeating);
        writer.Write(routePoints.Count);
        foreach (RoutePoint point in routePoints)
        {
            writer.Write((byte)(point is TradeRoutePoint ? PointKind.Trade : point is WaitPoint ? PointKind.Wait : PointKind.Plain));
            point.Save(writer);
        }
    }
}
