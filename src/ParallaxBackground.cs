/*
 * Fills a horizontal band with randomly chosen pooled prefabs, then moves the whole layer with the
 * camera at a scaled rate. Init walks x from fromX to toX and places each piece at a random height
 * between the bottom and top bounds. It steps x by the width its FloatingElement.PreGenerate
 * reports plus gap. The Y overrides replace the bounds given to Init, both for placement and for
 * the vectors passed to PreGenerate.
 */
using UnityEngine;
using DG.Tweening;

public class ParallaxBackground : MonoBehaviour {
    public interface BGElement {
        float PreGenerate(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight);
        void GenerateNew(ParallaxBackground parent, Vector2 topLeft, Vector2 bottomRight);
    }

    public float relativeToCameraMovementX = 1;
    public float relativeToCameraMovementY = 1;

    public GameObject[] backgroundPrefabs;

    public Camera targetCamera;

    public bool overrideTopY;
    public float overrideTopYValue;

    public bool overrideBottomY;
    public float overrideBottomYValue;

    float fromX, toX;

    [HideInInspector]
    public float currentX;

    Vector2 topLeft, bottomRight;

    void Awake() {
        if(targetCamera == null) {
            targetCamera = Camera.main;
        }
    }
    public float getTopY() {
        if(overrideTopY) {
            return overrideTopYValue;
        } else {
            return topLeft.y;
        }
    }

    public float getBottomY() {
        if(overrideBottomY) {
            return overrideBottomYValue;
        } else {
            return bottomRight.y;
        }
    }

    public Vector2 getTopLeftVector() {
        if(overrideTopY) {
            return new Vector2(topLeft.x, overrideTopYValue);
        } else {
            return topLeft;
        }
    }

    public Vector2 getBottomRightVector() {
        if(overrideBottomY) {
            return new Vector2(bottomRight.x, overrideBottomYValue);
        } else {
            return bottomRight;
        }
    }

    public void Init(Vector2 _topLeft, Vector2 _bottomRight, bool assignColorFilter, Color colorFilter, float gap = 0f) {
        topLeft = _topLeft;
        bottomRight = _bottomRight;

        // The span widens by 2|relativeToCameraMovementX| once that exceeds 1: with topLeft.x -10
        // and a factor of 2, fromX is -40; with 0.5 it stays -10.
        fromX = topLeft.x * Mathf.Max(1, Mathf.Abs(relativeToCameraMovementX * 2));
        toX = bottomRight.x * Mathf.Max(1, Mathf.Abs(relativeToCameraMovementX * 2));
        currentX = fromX;

        // The loop ends only if each PreGenerate result plus gap is positive.
        while(currentX < toX) {
            GameObject go =IxnenexPoolManager.Create(
                backgroundPrefabs[Random.Range(0, backgroundPrefabs.Length)], 
                new Vector3(currentX, Random.Range(getBottomY(), getTopY()), transform.position.z), Quaternion.identity);
            if(assignColorFilter) {
                go.GetComponent<SpriteRenderer>().color = colorFilter;
            }
            // SetParent keeps the world position set by Create.
            go.transform.SetParent(transform);
            currentX += go.GetComponent<FloatingElement>().PreGenerate(this, getTopLeftVector(), getBottomRightVector()) + gap;
            
        }
    }
    void Update() {
        // With camera x 10 and a factor of 0.5 the layer sits at x 5; z is kept.
        transform.position = new Vector3(targetCamera.transform.position.x * relativeToCameraMovementX, targetCamera.transform.position.y * relativeToCameraMovementY, transform.position.z);
        
    }
}
