/*
 * Map marker for one ship: Init stores it with its color index, clicks pass both to the window,
 * and hovering toggles the highlight.
 */
using UnityEngine;

public class CaravanMapShip : MonoBehaviour 
{
    public ShipData relevantShip;
    public GameObject highlight;

    private int idx;

    private MapWindow window;
	
    /// <summary>
    /// Must run before OnClick, which otherwise uses a null window.
    /// </summary>
    public void Init(ShipData _relevantShip, MapWindow _w, int colorIndex)
	{
        relevantShip = _relevantShip;
        window = _w;
        idx = colorIndex;
    }

    public void OnClick()
    {
        window.SetCaravanData(relevantShip, idx);
    }

    public void OnHoverIn()
    {
        highlight.gameObject.SetActive(true);
    }

    public void OnHoverOut()
    {
        highlight.gameObject.SetActive(false);
    }
}
