/*
 * A UI arrow that rotates each frame to face a target and shrinks as the target gets close. Init
 * must run first, since Update reads target without a null check. Scale stays at baseScale beyond
 * the minimum distance.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectivePointer : MonoBehaviour {

    public Image image;
    public GameObject returnHint;
    GameObject target;
    float baseScale;

    const float SPEED = 10;
    float objectiveDist;

    float MIN_DISTANCE = 500;

	// Use this for initialization
	public void Init (GameObject _target, bool showTip, float _baseScale = 0.75f, float _minDist = 500) {
        baseScale = _baseScale;
        target = _target;
        transform.localScale = Vector3.one * baseScale;

        // This is the distance below which Update starts shrinking the pointer.
        MIN_DISTANCE = _minDist;

        if (showTip)
        {
            returnHint.gameObject.SetActive(true);
        } else
        {
            returnHint.gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	public void Update () {
        Vector3 direction = target.transform.position - transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Atan2 measures from the +x axis, and subtracting 90 aims the sprite's up axis; for a
        // target straight above, 90 - 90 = 0 rotation.
        transform.rotation = Quaternion.Euler(0, 0, angle - 90);
        if (returnHint.activeInHierarchy) returnHint.transform.rotation = Quaternion.Euler(0, 0, 360 - transform.rotation.z);

        // The distance uses world positions, so MIN_DISTANCE and 150 are in world units.
        objectiveDist = Vector2.Distance(target.transform.position, transform.position);
        if (objectiveDist < MIN_DISTANCE)
        {
            // At distance 150 or less the scale becomes 0, and it grows smoothly to full size at
            // MIN_DISTANCE: with 500, (500-150)/(500-150) = 1.
            transform.localScale = Vector3.one * baseScale * Mathf.SmoothStep(0, 1, Mathf.Min(1, (objectiveDist - 150) / (MIN_DISTANCE - 150)));
        } else
        {
            transform.localScale = Vector3.one * baseScale;
        }

	}
}
