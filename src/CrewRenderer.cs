using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the people who walk about the island (visitors, passengers).
/// </summary>
public class CrewRenderer : MonoBehaviour
{
    public GameObject customerPrefab;

    /// <summary>
    /// A walker appears at position and follows path; onFinished gets it at the path's end.
    /// </summary>
    public void CreateCustomer(List<Waypoint> path, Vector3 position, Action<GameObject> onFinished)
    {
        GameObject customer = IxnenexPoolManager.Create(customerPrefab, position, Quaternion.identity);
        customer.transform.SetParent(transform);
        WaypointFollower follower = customer.GetComponent<WaypointFollower>();
        if (follower == null)
        {
            follower = customer.AddComponent<WaypointFollower>();
        }
        follower.Follow(path, onFinished);
    }
}
