/*
 * Ping stores the current scale as the base and restarts the timer; each frame Update scales the
 * base by SmoothStep from startingScale to 1 over pingTime seconds, then snaps back to the base.
 */
using UnityEngine;

public class ScalePing : MonoBehaviour
{    
    private bool pinging;
    private float pingTime;
    private float startingScale;
    private float t;

    private Vector3 baseScale;

    private void Awake()
    {
        baseScale = transform.localScale;
    }

    public void Ping(float _pingTime = 0.25f, float _startingScale = 1.5f)
    {
        // Resetting first keeps a mid-ping scale from becoming the new base.
        if(pinging)
        {
            transform.localScale = baseScale;
        }

        baseScale = transform.localScale;
        pinging = true;
        pingTime = _pingTime;
        t = 0;
        startingScale = _startingScale;
    }

    private void Update()
    {
        if (pinging)
        {
            transform.localScale = baseScale * Mathf.SmoothStep(startingScale, 1, t / pingTime);

            t += Time.deltaTime;
            if(t > pingTime)
            {
                pinging = false;
                transform.localScale = baseScale;
            }
        }
    }
}
