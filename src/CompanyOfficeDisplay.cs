/*
 * Copies three already formatted strings into the office panel's header, caravan and unused-ship
 * fields, with no checks of its own.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CompanyOfficeDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI caravanAmount;
    public TextMeshProUGUI unusedShips;

    public void Init(string _header, string _caravanAmount, string _unusedShips)
    {
        header.text = _header;
        caravanAmount.text = _caravanAmount;
        unusedShips.text = _unusedShips;
    }
}
