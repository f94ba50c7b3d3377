/*
 * Pulses the uniform local scale between scaleMin and scaleMin + scaleDiff by |sin(t ×
 * speedMultiplier)|, restarting at scaleMin each time the component is enabled.
 */
using UnityEngine;


public class AutoScaler : MonoBehaviour
{
    public float scaleMin;
    public float scaleDiff;

    private float t;

    public float speedMultiplier = 1f;


    void OnEnable()
    {
        t = 0;
    }

    void Update()
    {
        t += Time.deltaTime;
        transform.localScale = Vector3.one * (scaleMin + Mathf.Abs(Mathf.Sin(t * speedMultiplier)) * scaleDiff);
    }
}
