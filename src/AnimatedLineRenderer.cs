using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A route line on the world map: a marker at each point and a straight segment between each two
/// following points, all in the line's colour.
/// </summary>
public class AnimatedLineRenderer : MonoBehaviour
{
    public GameObject pointPrefab;
    public GameObject segmentPrefab;
    public float thickness = 4f;

    public Color color = Color.white;
    [HideInInspector]
    public List<Vector2> points = new List<Vector2>();
    /// <summary>
    /// The marker of each point, in the order of points.
    /// </summary>
    [HideInInspector]
    public List<GameObject> pointObjectList = new List<GameObject>();

    private List<GameObject> segmentObjectList = new List<GameObject>();

    /// <summary>
    /// Rebuilds the markers and segments from points.
    /// </summary>
    public void Refresh()
    {
        ReturnObjects();
        for (int i = 0; i < points.Count; i++)
        {
            GameObject point = Create(pointPrefab);
            (point.transform as RectTransform).anchoredPosition = points[i];
            pointObjectList.Add(point);
            if (i > 0)
            {
                GameObject segment = Create(segmentPrefab);
                PlaceSegment(segment, points[i - 1], points[i]);
                segmentObjectList.Add(segment);
            }
        }
    }

    public void ClearPoints()
    {
        ReturnObjects();
        points.Clear();
    }

    /// <summary>
    /// Moves one point (the ship's end of a route, as the ship sails) and the segments touching it.
    /// </summary>
    public void ChangePointIndex(int index, float x, float y)
    {
        points[index] = new Vector2(x, y);
        if (index >= pointObjectList.Count)
        {
            return;
        }
        (pointObjectList[index].transform as RectTransform).anchoredPosition = points[index];
        if (index > 0)
        {
            PlaceSegment(segmentObjectList[index - 1], points[index - 1], points[index]);
        }
        if (index < segmentObjectList.Count)
        {
            PlaceSegment(segmentObjectList[index], points[index], points[index + 1]);
        }
    }

    private GameObject Create(GameObject prefab)
    {
        GameObject created = IxnenexPoolManager.CreateAndRescale(prefab, Vector3.zero, Quaternion.identity);
        created.transform.SetParent(transform);
        created.GetComponent<Image>().color = color;
        return created;
    }

    /// <summary>
    /// Centres the segment between the two points, as long as their distance and turned along them.
    /// </summary>
    private void PlaceSegment(GameObject segment, Vector2 from, Vector2 to)
    {
        RectTransform rect = segment.transform as RectTransform;
        Vector2 delta = to - from;
        rect.anchoredPosition = (from + to) / 2f;
        rect.sizeDelta = new Vector2(delta.magnitude, thickness);
        rect.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);
    }

    private void ReturnObjects()
    {
        foreach (GameObject point in pointObjectList)
        {
            IxnenexPoolManager.Return(point);
        }
        foreach (GameObject segment in segmentObjectList)
        {
            IxnenexPoolManager.Return(segment);
        }
        pointObjectList.Clear();
        segmentObjectList.Clear();
    }
}
