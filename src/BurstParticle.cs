/*
 * Moves a UI particle with a velocity that gravityX and gravityY reduce every frame. Its alpha
 * fades linearly to zero between fadeStartTime and lifetime, and once lifetime passes it goes back
 * to IxnenexPoolManager. Init copies a ParticleSettings and must run after each Create, since it
 * resets the clock, position, scale and colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class BurstParticle : MonoBehaviour
{
    public Image image;

    private float gravityY;
    private float gravityX;

    private float dy;
    private float dx;

    private float fadeStartTime;
    private float lifetime;

    private float t;

    private float scale;

    public void Init(ParticleSettings settings)
    {
        dx = settings.dx;
        dy = settings.dy;

        gravityY = settings.gravityY;
        gravityX = settings.gravityX;

        scale = settings.scale;
        transform.localScale = new Vector3(scale, scale);

        fadeStartTime = settings.fadeStartTime;
        lifetime = settings.lifetime;

        t = 0;

        (transform as RectTransform).anchoredPosition = Vector2.zero;

        SetColor(settings.color);
    }

    void Update ()
    {
        // The move uses this frame's velocity before gravity changes it.
        transform.Translate(dx * Time.deltaTime, dy * Time.deltaTime, 0);
        dy -= gravityY * Time.deltaTime;
        dx -= gravityX * Time.deltaTime;

        t += Time.deltaTime;

        if(t >= fadeStartTime)
        {
            // E.g. fadeStartTime 1 and lifetime 2 at t 1.5 give alpha 0.5.
            SetFade(1f - (t - fadeStartTime) / (lifetime - fadeStartTime));
        }

        if(t > lifetime)
        {
            IxnenexPoolManager.Return(gameObject);
        }
    }

    private void SetColor(Color color)
    {
        if(image != null)
        {
            image.color = color;
        }
    }

    private void SetFade(float fade)
    {
        if (image != null)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, fade);
        }
    }

    public class ParticleSettings
    {
        public float dx;
        public float dy;

        public float gravityY;
        public float gravityX;

        public float fadeStartTime;
        public float lifetime;

        public float scale;

        public Color color;

        /// <summary>
        /// By default the fade starts at spawn and the colour is white; every other field starts at
        /// zero.
        /// </summary>
        public ParticleSettings()
        {
            fadeStartTime = 0f;
            color = Color.white;
        }
    }
}
