/*
 * Gives a character a random hat sprite, or none, on Awake, and lets callers set its sorting.
 */
using UnityEngine;

public class Hat : MonoBehaviour
{
    public SpriteRenderer sr;
    public Sprite[] possibleSprites;
    public bool alwaysHasAHat = false;

    public float noHatChance = 0.25f;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        // With noHatChance at 0.25, a roll above it (about three times in four) picks a hat;
        // alwaysHasAHat skips the roll.
        if (alwaysHasAHat || Random.Range(0f, 1f) > noHatChance)
        {
            sr.sprite = possibleSprites[Random.Range(0, possibleSprites.Length)];
        }
        else
        {
            sr.sprite = null;
        }
    }

    public void SetDrawOrder(int order, int sortingLayerID)
    {
        if (sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
        sr.sortingOrder = order;
        sr.sortingLayerID = sortingLayerID;
    }
}
