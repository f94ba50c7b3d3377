/*
 * Recycles GameObjects per prefab through a scene singleton. Create takes an idle instance from
 * the prefab's queue, or instantiates one under the pool object, and records which prefab it came
 * from. Return uses that record to deactivate the object and queue it again. After TurnOff, Create
 * returns null and Return returns false.
 */
using System.Collections.Generic;
using UnityEngine;

public class IxnenexPoolManager : SingletonTemplate<IxnenexPoolManager>
{
    public static IxnenexPoolManager activePool { get { return SingletonTemplate<IxnenexPoolManager>.instance; } }

    private bool turnedOn = true;

    /// <summary>
    /// Maps a prefab's instance ID to its queue of inactive instances.
    /// </summary>
    private Dictionary<int, Queue<GameObject>> pooledObjects = new Dictionary<int, Queue<GameObject>>();
    /// <summary>
    /// Maps the instance ID of each handed-out object to its prefab's ID; an entry lives from
    /// Create until Return.
    /// </summary>
    private Dictionary<int, int> retrievedObjectKeys = new Dictionary<int, int>();

    public static T Create<T>(T prefab, Vector3 position, Quaternion rotation) where T : MonoBehaviour
    {
        if(prefab.gameObject != null)
        {
            GameObject instanceObject = IxnenexPoolManager.Create(prefab.gameObject, position, rotation);
            return instanceObject != null ? instanceObject.GetComponent<T>() : null;
        }
        return null;
    }

    public static void TurnOff()
    {
        IxnenexPoolManager.activePool.turnedOn = false;
    }

    public static GameObject CreateAndRescale(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject result = IxnenexPoolManager.Create(prefab, position, rotation);
        if(result != null)
        {
            // A reused object keeps the scale it had when returned, so this resets it to one.
            result.transform.localScale = Vector3.one;
        }
        
        return result;
    }

    public static GameObject Create(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        if(!IxnenexPoolManager.activePool.turnedOn)
        {
            return null;
        }

        int key = prefab.GetInstanceID();

        GameObject instanceObject = null;
        
        if (IxnenexPoolManager.activePool.pooledObjects.ContainsKey(key))
        {
            Queue<GameObject> queue = IxnenexPoolManager.activePool.pooledObjects[key];
            
            if (queue.Count > 0)
            {
                instanceObject = queue.Dequeue();

                // Activation runs OnEnable on its components, restarting state such as
                // BasicAnimation's frame and the pulse timers.
                instanceObject.SetActive(true);
            }
            else
            {
                // Only new instances are parented to the pool; Return does not reparent, so a
                // reused object keeps whatever parent it had.
                instanceObject = GameObject.Instantiate<GameObject>(prefab, IxnenexPoolManager.activePool.transform);
            }
        }
        else
        {
            IxnenexPoolManager.activePool.pooledObjects.Add(key, new Queue<GameObject>());
            instanceObject = GameObject.Instantiate<GameObject>(prefab, IxnenexPoolManager.activePool.transform);
        }
        IxnenexPoolManager.activePool.retrievedObjectKeys.Add(instanceObject.GetInstanceID(), key);


        // Placement is in world space and happens after activation.
        instanceObject.transform.position = position;
        instanceObject.transform.rotation = rotation;

        return instanceObject;
    }
    
    public static bool Return(GameObject obj)
    {
        if(activePool == null)
        {
            return false;
        }

        if(!IxnenexPoolManager.activePool.turnedOn)
        {
            return false;
        }

        // An object the pool did not hand out, or has already taken back, is left active and false
        // is returned.
        int key = obj.GetInstanceID();
        if (IxnenexPoolManager.activePool.retrievedObjectKeys.ContainsKey(key))
        {
            int prefabInstanceKey = IxnenexPoolManager.activePool.retrievedObjectKeys[key];
            IxnenexPoolManager.activePool.retrievedObjectKeys.Remove(key);

            IxnenexPoolManager.activePool.pooledObjects[prefabInstanceKey].Enqueue(obj);

            obj.SetActive(false);
        
            return true;
        }
        return false;
    }

    private static void Clear()
    {
        // Empties the idle queues and their map; idle objects stay in the scene, and the records
        // in retrievedObjectKeys are kept.
        foreach (KeyValuePair<int, Queue<GameObject>> pair in IxnenexPoolManager.activePool.pooledObjects)
        {
            pair.Value.Clear();
        }
        IxnenexPoolManager.activePool.pooledObjects.Clear();
    }
}
