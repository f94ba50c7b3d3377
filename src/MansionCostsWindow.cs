using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// The mansion editor's summary of what the changes cost: one line per cost with what the player
/// has towards it (items in the ship and mansion storage together, gold or guild tickets in the
/// purse), in red when it falls short.
/// </summary>
public class MansionCostsWindow : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI costText;

    /// <summary>
    /// Null costs show an empty summary.
    /// </summary>
    public void Show(Dictionary<string, ResourceCostHint.ResourceCostRecord> costs, ResourceContainer shipStorage, ResourceContainer mansionStorage)
    {
        gameObject.SetActive(true);
        header.text = TranslationHandler.Translate("mansion_block_cost");
        StringBuilder lines = new StringBuilder();
        if (costs != null)
        {
            ResourceHolder purse = Profile.getInstance().activeSession.resources;
            foreach (ResourceCostHint.ResourceCostRecord cost in costs.Values)
            {
                int owned = cost.rType == ResourceCostHint.ResourceCostRecord.resType.item
                    ? shipStorage.CountAmount(cost.id) + mansionStorage.CountAmount(cost.id)
                    : purse.GetValue(cost.GetPurseType());
                string line = cost.amount + " " + TranslationHandler.Translate(cost.id) + " (" + owned + ")";
                if (owned < cost.amount)
                {
                    line = "<color=red>" + line + "</color>";
                }
                lines.AppendLine(line);
            }
        }
        costText.text = lines.ToString().TrimEnd();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
