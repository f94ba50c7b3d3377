/*
 * Shows the refuel station's header and its gold amount as plain text, keeping any minus sign.
 */
using TMPro;
using UnityEngine;

public class RefuelStationInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI goldValue;

    public void Init(string _header, int goldAmount) {
        header.text = _header;
        goldValue.text = goldAmount.ToString();
    }
}
