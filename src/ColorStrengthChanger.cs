/*
 * Pulses the _OneColorStrength shader float on the target Image's material as strengthMin + |sin(t
 * × speedMultiplier)| × strengthDiff, capped at 1 but not floored.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorStrengthChanger : MonoBehaviour
{
    public float strengthMin;
    public float strengthDiff;
    public Image target;
    private bool materialApplied;

    private float t;

    public float speedMultiplier = 1f;

    void OnEnable()
    {
        if (!materialApplied)
        {
            // Copied once, on first enable, so the pulsing touches only this Image and later
            // enables reuse the same copy.
            target.material = new Material(target.material);
            materialApplied = true;
        }

        t = 0;
    }

    void OnDestroy()
    {
        // The copy made in OnEnable belongs to this component and goes with it.
        if (materialApplied)
        {
            Destroy(target.material);
        }
    }

    void Update()
    {
        t += Time.deltaTime;
        target.material.SetFloat("_OneColorStrength", Mathf.Min(strengthMin + Mathf.Abs(Mathf.Sin(t * speedMultiplier)) * strengthDiff,1f));
    }
}
