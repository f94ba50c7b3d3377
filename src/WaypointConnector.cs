using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the paths walkers take between objects of the island scene (buildings, the ship): a
/// waypoint on each object, walked from the first to the last.
/// </summary>
public class WaypointConnector
{
    /// <summary>
    /// The path from one object to another; a circular path comes back to where it started.
    /// </summary>
    public List<Waypoint> GetPathTo(GameObject from, GameObject to, bool circular = false)
    {
        List<Waypoint> path = new List<Waypoint>();
        path.Add(GetWaypoint(from));
        path.Add(GetWaypoint(to));
        if (circular)
        {
            path.Add(GetWaypoint(from));
        }
        return path;
    }

    /// <summary>
    /// The object's waypoint, made the first time it is asked for.
    /// </summary>
    private Waypoint GetWaypoint(GameObject target)
    {
        Waypoint waypoint = target.GetComponent<Waypoint>();
        if (waypoint == null)
        {
            waypoint = target.AddComponent<Waypoint>();
        }
        return waypoint;
    }
}
