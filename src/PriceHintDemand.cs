/*
 * Holds one inspector-assigned image and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class PriceHintDemand : MonoBehaviour
{
	public Image demandBarFill;
}
