/*
 * Writes a header string and an extra-information string into the two text labels of a storage
 * tooltip.
 */
using UnityEngine;
using TMPro;

public class StorageTooltip : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI additionalInfo;

    public void Set(string _header, string _additionalInfo)
    {
        this.header.text = _header;
        this.additionalInfo.text = _additionalInfo;
    }
}
