/*
 * Sizes a panel to fit a header, an optional translated subheader and a grid of produced goods,
 * then fills the grid with one icon-and-amount entry per cost record. Entries left from an earlier
 * call are returned first, so Init can be called again on the same panel.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ProductionBuildingDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;
    public TextMeshProUGUI subheader;
    public GameObject resourceDescPrefab;
    /// <summary>
    /// Number of entries per grid row; the 270 unit width is split evenly between them.
    /// </summary>
    public int itemsPerLine = 2;
    private const float LINE_SIZE = 32;
    private const float GAP_SIZE = 6;


    public void Init(string _name, ResourceCostHint.ResourceCostRecord[] costs)
    {
        header.text = _name;
        float subheaderHeight = 0;
        if (subheader != null)
        {
            subheader.text = TranslationHandler.Translate("goods_produced");
            subheaderHeight = subheader.rectTransform.sizeDelta.y;
        }
        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);

        int itemCount = 0;
        if (costs != null)
        {
            itemCount = costs.Length;
        }
        // Height is a 6 gap, header and subheader heights, 32 per full row, one more row for any
        // remainder, and 12: a 40 header, no subheader and 5 entries at 2 per row give 6 + 40 + 64
        // + 32 + 12 = 154.
        transform.localScale = Vector3.one;
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, GAP_SIZE + header.rectTransform.sizeDelta.y + subheaderHeight + itemCount / itemsPerLine * LINE_SIZE + (itemCount % itemsPerLine > 0 ? LINE_SIZE : 0) + 12);

        int idx = 0;
        if (costs != null)
        {
            foreach (ResourceCostHint.ResourceCostRecord rec in costs)
            {
                GameObject description = IxnenexPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);
                if (rec.rType == ResourceCostHint.ResourceCostRecord.resType.item)
                {
                    description.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(rec.id).icon);
                }
                else
                {
                    // Non-item records show a ticket icon for guild_ticket and a gold coin for any
                    // other id.
                    switch (rec.id)
                    {
                        case "guild_ticket":
                            description.GetComponent<InfoDayDisplay>().Set(UILookup.instance.ticketResource);
                            break;
                        default:
                            description.GetComponent<InfoDayDisplay>().Set(UILookup.instance.goldCoinResource);
                            break;
                    }
                }
                // A zero amount reads as the translated off text rather than a per-day count.
                if (rec.amount == 0)
                {
                    description.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("off");
                }
                else
                {
                    description.GetComponentInChildren<TextMeshProUGUI>().text = string.Format(TranslationHandler.Translate("per_day_counter"), rec.amount + "");
                }
                // Column x is 4 + (270 / itemsPerLine) * column with integer division, so with 2
                // per line entry 3 lands in column 1 at x = 139, one entry height below the first
                // row.
                description.transform.SetParent(transform);
                (description.transform as RectTransform).anchoredPosition = new Vector2(4 + 270 / itemsPerLine * (idx % itemsPerLine), -(GAP_SIZE + header.rectTransform.sizeDelta.y + subheaderHeight + (description.transform as RectTransform).sizeDelta.y * (idx / itemsPerLine)));
                idx++;
                description.transform.localScale = Vector3.one;
                for (int j = 0; j < description.transform.childCount; j++)
                {
                    description.transform.GetChild(j).transform.localScale = Vector3.one;
                }
            }
        }
    }
}
