/*
 * Fills a bank panel's header, subheader and gold figure. The gold amount is shown without its
 * sign, so a negative amount is marked only by turning the number red.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BankInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI subheader;

    public TextMeshProUGUI goldValue;

    public void Init(string _header, string _subheader, int goldAmount)
    {
        header.text = _header;
        subheader.text = _subheader;
        if (goldAmount < 0) {
            goldValue.color = new Color32(192, 0, 0, 255);
        } else {
            goldValue.color = Color.white;
        }
        goldValue.text = Mathf.Abs(goldAmount).ToString();
    }
}
