using System;
using UnityEngine;

/// <summary>
/// A point walkers pass; reachWaypointCallback, when set, runs with each walker that reaches it.
/// </summary>
public class Waypoint : MonoBehaviour
{
    public Action<GameObject> reachWaypointCallback;
}
