using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The running total of a pending deal, kept on a trade panel. Goods the player buys add their
/// price; goods the player sells take off their price less the income tax. sum is the player's net
/// cost (negative when the player earns), and the two tables hold each kind's amount and average
/// unit price (after tax for sales).
/// </summary>
public class TradePendingContainer : MonoBehaviour
{
    public TextMeshProUGUI valueText;
    public int sum;
    public Dictionary<string, Economy.AveragePrice> itemsSoldByPlayer = new Dictionary<string, Economy.AveragePrice>();
    public Dictionary<string, Economy.AveragePrice> itemsSoldByAI = new Dictionary<string, Economy.AveragePrice>();

    private float incomeTax;
    private float total;

    public void Clear()
    {
        itemsSoldByPlayer.Clear();
        itemsSoldByAI.Clear();
        total = 0;
        sum = 0;
        SetValDisplay(sum);
    }

    /// <summary>
    /// The share of a sale's price that goes to tax, e.g. 0.2.
    /// </summary>
    public void SetIncomeTax(float tax)
    {
        incomeTax = tax;
    }

    public void SetValDisplay(int value)
    {
        valueText.text = value.ToString();
    }

    /// <summary>
    /// buying: the player buys amount at price each; otherwise the player sells them.
    /// </summary>
    public void Add(string key, int amount, int price, bool buying)
    {
        float unitPrice = buying ? price : price * (1f - incomeTax);
        Dictionary<string, Economy.AveragePrice> table = buying ? itemsSoldByAI : itemsSoldByPlayer;
        Economy.AveragePrice record;
        if (!table.TryGetValue(key, out record))
        {
            record = new Economy.AveragePrice();
            table.Add(key, record);
        }
        record.averagePrice = (record.averagePrice * record.amount + unitPrice * amount) / (record.amount + amount);
        record.amount += amount;
        ChangeTotal(buying ? unitPrice * amount : -unitPrice * amount);
    }

    /// <summary>
    /// Takes goods back out of the deal at the given price; a kind with nothing left leaves its table.
    /// </summary>
    public void Remove(string key, int amount, int price, bool buying)
    {
        float unitPrice = buying ? price : price * (1f - incomeTax);
        Dictionary<string, Economy.AveragePrice> table = buying ? itemsSoldByAI : itemsSoldByPlayer;
        Economy.AveragePrice record;
        if (table.TryGetValue(key, out record))
        {
            record.amount -= amount;
            if (record.amount <= 0)
            {
                table.Remove(key);
            }
        }
        ChangeTotal(buying ? -unitPrice * amount : unitPrice * amount);
    }

    private void ChangeTotal(float change)
    {
        total += change;
        sum = Mathf.RoundToInt(total);
        SetValDisplay(sum);
    }
}
