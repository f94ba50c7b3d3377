/*
 * Pulses the target Image's alpha between alphaMin and alphaMin + alphaDiff as alphaMin + |sin(t ×
 * speedMultiplier)| × alphaDiff, keeping its RGB and restarting at alphaMin on enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaChanger : MonoBehaviour
{
    public float alphaMin;
    public float alphaDiff;
    public Image target;

    private float t;

    public float speedMultiplier = 1f;

    void OnEnable()
    {
        t = 0;
    }

	void Update ()
    {
        t += Time.deltaTime;
        target.color = new Color(target.color.r, target.color.g, target.color.b, alphaMin + Mathf.Abs(Mathf.Sin(t * speedMultiplier)) * alphaDiff);
	}
}
