/*
 * Holds one inspector-assigned text label and has no behaviour of its own.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class PriceHintAvgCosts : MonoBehaviour
{
	public TextMeshProUGUI priceLabel;
    
}
