using UnityEngine;

/// <summary>
/// A scenery piece laid out by a ParallaxBackground: it takes up its width on the layer and can be placed anew at a
/// random height between the layer's edges.
/// </summary>
public class FloatingElement : MonoBehaviour, ParallaxBackground.BGElement
{
    public float width = 100f;

    public float PreGenerate(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight)
    {
        return width;
    }

    public void GenerateNew(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight)
    {
        transform.position = new Vector3(transform.position.x, Random.Range(parent.getBottomY(), parent.getTopY()), transform.position.z);
    }
}
