using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Costs and how they are paid. A cost record is either an item taken from a container or a
/// purse value ("guild_ticket" for guild tickets, any other id for gold) taken from a
/// ResourceHolder.
/// </summary>
public class ResourceCostHint : MonoBehaviour
{
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI costText;

    public class ResourceCostRecord
    {
        public enum resType
        {
            item,
            resource,
            global,
        }

        public int amount;
        public resType rType;
        public string id;

        public ResourceCostRecord(int _amount, resType _rType, string _id)
        {
            amount = _amount;
            rType = _rType;
            id = _id;
        }

        public void AddAmount(int _amount)
        {
            amount += _amount;
        }

        public ResourceHolder.RESOURCE_TYPE GetPurseType()
        {
            return id == "guild_ticket" ? ResourceHolder.RESOURCE_TYPE.GUILD_TICKET : ResourceHolder.RESOURCE_TYPE.GOLD;
        }
    }

    public static bool CanAfford(ResourceCostRecord[] costs, ResourceHolder holder, ResourceContainer container)
    {
        foreach (ResourceCostRecord cost in costs)
        {
            int owned = cost.rType == ResourceCostRecord.resType.item
                ? container.CountAmount(cost.id)
                : holder.GetValue(cost.GetPurseType());
            if (owned < cost.amount)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Takes every cost; check CanAfford first.
    /// </summary>
    public static void Purchase(ResourceCostRecord[] costs, ResourceHolder holder, ResourceContainer container)
    {
        foreach (ResourceCostRecord cost in costs)
        {
            if (cost.rType == ResourceCostRecord.resType.item)
            {
                container.RemoveItem(cost.id, cost.amount);
            }
            else
            {
                holder.ChangeResourceBy(cost.GetPurseType(), cost.amount);
            }
        }
    }

    /// <summary>
    /// Shows the header, the description and one line per cost, the costs in red when the holder
    /// and the container cannot pay them all.
    /// </summary>
    public void Init(string header, string description, ResourceCostRecord[] costs, ResourceHolder holder, ResourceContainer container)
    {
        headerText.text = header;
        descriptionText.text = description;
        costText.text = string.Join("\n", costs.Select(cost => cost.amount + " " + TranslationHandler.Translate(cost.id)));
        costText.color = CanAfford(costs, holder, container) ? Color.white : Color.red;
    }

    /// <summary>
    /// The costs of count units: new records, each amount times count.
    /// </summary>
    public static ResourceCostRecord[] MultiplyCosts(ResourceCostRecord[] costs, int count)
    {
        return costs.Select(cost => new ResourceCostRecord(cost.amount * count, cost.rType, cost.id)).ToArray();
    }
}
