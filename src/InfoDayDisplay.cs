/*
 * Holds the icon, extra price image and unknown-price marker of one item row; Set changes only the
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoDayDisplay : MonoBehaviour
{
    public Image resourceImage;
    public Image additionalPriceImage;
    public GameObject unknownPriceIndicator;

    public void Set(Sprite icon) {
        resourceImage.sprite = icon;
    }
}
