/*
 * Keeps a small ring of random map events around the ship. A caller invokes EvaluateSpawnNecessity
 * repeatedly, and the method runs its own timer from Time.deltaTime. About every 1.5 seconds it
 * tops up the tracked list through SpawnAround, then drops events that are too far from the ship.
 * Spawned objects come from IxnenexPoolManager, are parented under this object and are tracked in
 * spawnedObjectsRemaining. Each one receives RemoveRequest as its delete callback, so a finished
 * event leaves the list and goes back through IxnenexPoolManager.Return.
 */
using System.Collections.Generic;
using UnityEngine;

public class EventFactory : MonoBehaviour
{

    private Vector3 lastSpawnSpot;
    public GameObject stormEventPrefab;
    public GameObject[] windEventPrefabs;
    public GameObject[] resourceEventPrefabs;
    public GameObject[] scrapEventPrefabs;
    /// <summary>
    /// Spawning only starts when fewer than this many tracked events remain.
    /// </summary>
    const int SPAWNED_OBJECT_TRESHOLD = 3;
    const float SPAWN_CHECK_TIME = 1.5f;
    /// <summary>
    /// This is 396 units, which is larger than the biggest spawn radius of 264, so a fresh event
    /// survives the cull in the same pass that spawns it.
    /// </summary>
    const float ALLOWED_EVENT_DISTANCE = 264 * 1.5f;
    private List<GameObject> spawnedObjectsRemaining = new List<GameObject>();

    /// <summary>
    /// Starts equal to the interval, so the very first call checks at once.
    /// </summary>
    private float lastSpawnCheckTime = SPAWN_CHECK_TIME;

    public void SpawnAround(MapWindow window, Vector2 position, int amount)
    {
        // This is integer division (360 / 4 = 90), so amount must be above zero.
        float maxPerAngle = 360 / amount;
        float offsetDegrees = maxPerAngle / 2;
        maxPerAngle /= 2;
        float beginAngle = Random.Range(-maxPerAngle, 0);
        for (int i = 0; i < amount; i++)
        {
            // Example with amount 4: maxPerAngle becomes 45 and offsetDegrees 45, so angle = begin
            // + 90*i - 1 plus up to ±22.5 of jitter, giving about one event per quadrant.
            float angle = beginAngle + offsetDegrees * i + maxPerAngle * i - 1 + Random.Range(-maxPerAngle / 2, maxPerAngle / 2); ;
            // The spawn radius falls between 132 and 264 units from the center.
            float radius = Random.Range(88 * 1.5f, 176 * 1.5f);
            float xPos = position.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad);
            float yPos = position.y + radius * Mathf.Cos(angle * Mathf.Deg2Rad);
            GameMap map = Profile.getInstance().activeSession.currentMap;
            // A point within 48 units of a map edge is skipped and not retried, so fewer than
            // amount events may appear.
            if (xPos >= 48 && yPos >= 48 && xPos < map.GetMapW() - 48 && yPos < map.GetMapH() - 48)
            {
                GameObject spawned = null;
                // The integer range excludes 4 and yields 0 to 3; case 3 falls to default (wind),
                // so each kind has a 1 in 4 chance.
                switch (Random.Range(0, 4))
                {
                    case 0:
                        spawned = IxnenexPoolManager.Create(stormEventPrefab, Vector3.zero, Quaternion.identity);
                        // Resource and scrap prefabs must carry ResourceGatherEvent, and storm or
                        // wind prefabs their own component, or GetComponent returns null here.
                        spawned.GetComponent<StormEvent>().Init(window, new MapRandomEvent.EventInteraction(RemoveRequest));
                        break;
                    case 1:
                        spawned = IxnenexPoolManager.Create(resourceEventPrefabs[Random.Range(0, resourceEventPrefabs.Length)], Vector3.zero, Quaternion.identity);
                        spawned.GetComponent<ResourceGatherEvent>().Init(window, new MapRandomEvent.EventInteraction(RemoveRequest));
                        break;
                    case 2:
                        spawned = IxnenexPoolManager.Create(scrapEventPrefabs[Random.Range(0, scrapEventPrefabs.Length)], Vector3.zero, Quaternion.identity);
                        spawned.GetComponent<ResourceGatherEvent>().Init(window, new MapRandomEvent.EventInteraction(RemoveRequest));
                        break;
                    default:
                        spawned = IxnenexPoolManager.Create(windEventPrefabs[Random.Range(0, windEventPrefabs.Length)], Vector3.zero, Quaternion.identity);
                        spawned.GetComponent<WindEvent>().Init(window, new MapRandomEvent.EventInteraction(RemoveRequest));
                        break;
                }
                spawned.transform.SetParent(transform);
                // SetParent keeps the world transform by default, which can change localScale, so
                // the scale is reset.
                spawned.transform.localScale = Vector3.one;
                // The position lies in this object's anchored space, the same space as the ship
                // position passed in as center.
                spawned.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, yPos);
                spawnedObjectsRemaining.Add(spawned);
            }



        }
    }

    public void RemoveRequest(MapRandomEvent mapEvent)
    {
        spawnedObjectsRemaining.Remove(mapEvent.gameObject);
        IxnenexPoolManager.Return(mapEvent.gameObject);
    }

    public void EvaluateSpawnNecessity(MapWindow window, RectTransform ship)
    {
        if (lastSpawnCheckTime >= SPAWN_CHECK_TIME)
        {
            if (spawnedObjectsRemaining.Count < SPAWNED_OBJECT_TRESHOLD)
            {
                // Asks for one more than the shortfall: 2 left spawns 2, 0 left spawns 4, minus
                // any dropped at map edges.
                SpawnAround(window, ship.anchoredPosition, SPAWNED_OBJECT_TRESHOLD - spawnedObjectsRemaining.Count + 1);
            }
            // Walks backwards so RemoveAt does not shift entries that are still to be visited.
            for (int i = spawnedObjectsRemaining.Count - 1; i >= 0; i--)
            {

                if (Vector2.Distance(spawnedObjectsRemaining[i].GetComponent<RectTransform>().anchoredPosition, ship.anchoredPosition) > ALLOWED_EVENT_DISTANCE)
                {
                    Debug.Log("Making spawned object disappear due to distance " + Vector2.Distance(spawnedObjectsRemaining[i].GetComponent<RectTransform>().anchoredPosition, ship.anchoredPosition));
                    spawnedObjectsRemaining[i].GetComponent<MapRandomEvent>().Disappear();
                    spawnedObjectsRemaining.RemoveAt(i);
                }
            }

            lastSpawnCheckTime = 0;
        }
        else
        {
            // Between checks only the timer advances, so events are neither spawned nor culled.
            lastSpawnCheckTime += Time.deltaTime;
        }
    }


    public void OnDestroy()
    {
    }

    public void RequestRemoval()
    {

    }
}
