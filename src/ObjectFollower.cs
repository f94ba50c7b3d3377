/*
 * Each frame copies the target's world position onto this object once Init sets a target.
 */
using UnityEngine;

public class ObjectFollower : MonoBehaviour {

    GameObject target;

    public void Init(GameObject _target)
    {
        target = _target;
    }

    private void Update()
    {
        if (target != null)
        {
            transform.position = target.transform.position;
        }
    }

}
