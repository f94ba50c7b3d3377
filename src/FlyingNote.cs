using UnityEngine;

/// <summary>
/// A played note that floats up from the instrument in its colour, swaying to one side, fades
/// and goes back to the pool.
/// </summary>
public class FlyingNote : MonoBehaviour
{
    public SpriteRenderer noteRenderer;

    private const float LIFETIME = 1.2f;
    private const float RISE_SPEED = 40f;
    private const float SWAY_SPEED = 12f;

    private Color color;
    private float sway;
    private float t;

    /// <summary>
    /// Even numbers sway left, odd ones right, so notes in a row spread apart.
    /// </summary>
    public void Init(Color _color, int note)
    {
        color = _color;
        sway = (note % 2 == 0) ? -SWAY_SPEED : SWAY_SPEED;
        t = 0f;
        noteRenderer.color = color;
    }

    void Update()
    {
        t += Time.deltaTime;
        transform.position += new Vector3(sway * Time.deltaTime, RISE_SPEED * Time.deltaTime, 0f);
        // Fades over the second half of its life.
        float alpha = Mathf.Clamp01(2f * (1f - t / LIFETIME));
        noteRenderer.color = new Color(color.r, color.g, color.b, color.a * alpha);
        if (t >= LIFETIME)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }
}
