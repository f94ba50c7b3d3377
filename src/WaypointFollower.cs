using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks its object along a path of waypoints at a steady speed, telling each waypoint it reached
/// and calling back at the end.
/// </summary>
public class WaypointFollower : MonoBehaviour
{
    public float speed = 40f;

    private List<Waypoint> path;
    private int next;
    private float holdTime;
    private Action<GameObject> onFinished;

    /// <summary>
    /// Starts walking path from its first point.
    /// </summary>
    public void Follow(List<Waypoint> _path, Action<GameObject> _onFinished)
    {
        path = _path;
        next = 0;
        holdTime = 0;
        onFinished = _onFinished;
    }

    /// <summary>
    /// Stands still for the given seconds.
    /// </summary>
    public void HoldUp(float seconds)
    {
        holdTime = seconds;
    }

    void Update()
    {
        if (path == null)
        {
            return;
        }
        if (holdTime > 0)
        {
            holdTime -= Time.deltaTime;
            return;
        }

        Waypoint target = path[next];
        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
        if (transform.position == target.transform.position)
        {
            next++;
            target.reachWaypointCallback?.Invoke(gameObject);
            if (next >= path.Count)
            {
                path = null;
                onFinished?.Invoke(gameObject);
            }
        }
    }
}
