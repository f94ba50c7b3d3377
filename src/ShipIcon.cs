/*
 * Sets this Image to a sprite chosen by the player ship's type, then sizes it to that sprite's
 * native rect. The index wraps with modulo: type 5 with 3 sprites picks index 2.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShipIcon : MonoBehaviour
{
    public Sprite[] spriteVariations;
    private void OnEnable()
    {
        Image shipImage = GetComponent<Image>();
        shipImage.sprite = spriteVariations[(short)Profile.getInstance().activeSession.getPlayerShip().shipType % spriteVariations.Length];
        // The size comes from the sprite's rect, so the image shows at pixel size.
        shipImage.rectTransform.sizeDelta = spriteVariations[(short)Profile.getInstance().activeSession.getPlayerShip().shipType % spriteVariations.Length].rect.size;
    }

    // Use this for initialization
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter2D(Collider2D other)
    {

    }
}
