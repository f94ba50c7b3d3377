/*
 * Writes a given header string and body string into the two text labels of a hint panel.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class BasicHint : MonoBehaviour
{
    public TextMeshProUGUI text;
    public TextMeshProUGUI header;

    public void ShowHint(string _header, string _text)
    {
        this.header.text = _header;
        this.text.text = _text;
    }

    public void HideHint()
    {
    }
}
