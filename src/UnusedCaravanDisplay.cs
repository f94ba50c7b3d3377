/*
 * Badge showing a spare caravan count received through the observer engine, hidden by zero scale
 * when the count is zero or less.
 */
using TMPro;
using UnityEngine;

public class UnusedCaravanDisplay : MonoBehaviour, ObserverEngine.ObserverListener
{
    private int caravanAmount;
    public TextMeshProUGUI displayText;

    public void Awake()
    {
        SingletonTemplate<ObserverEngine>.instance.AddListener("caravan_info", this);
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        // Only caravan_amount messages update the count, and their data[0] must be a boxed int.
        if (!(message.key == "caravan_amount"))
            return;
        this.caravanAmount = (int) message.data[0];
        Debug.Log("Spare caravan amount updated: " + this.caravanAmount);
        this.Refresh();
    }

    public void Refresh()
    {
        if (this.caravanAmount > 0)
        {
            this.transform.localScale = Vector3.one;
            this.displayText.text = this.caravanAmount.ToString();
        }
        else
            this.transform.localScale = Vector3.zero;
    }
}
