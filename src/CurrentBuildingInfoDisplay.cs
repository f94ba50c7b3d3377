using TMPro;
using UnityEngine;

/// <summary>
/// The name plate of the building under the camera.
/// </summary>
public class CurrentBuildingInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI titleText;

    public void Open(string title)
    {
        titleText.text = title;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
