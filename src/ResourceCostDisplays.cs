/*
 * Builds a titled panel that lists resource costs in a two-column grid. Init sets the header,
 * returns entries spawned earlier to the pool and sizes the panel to fit the rows. It then creates
 * one pooled entry per cost record, picking an item icon, a guild-ticket icon or a gold icon,
 * writes the amount, and places the entry by its index.
 */
using UnityEngine;
using TMPro;

public class ResourceCostDisplays : MonoBehaviour
{
    public TextMeshProUGUI header;
    public GameObject resourceDescPrefab;

    /// <summary>
    /// Panel width used to place the second column; -1 means the default width of 270.
    /// </summary>
    public int overrideLen = -1;

    private const float LINE_SIZE = 32f;

    public void Init(string _name, ResourceCostHint.ResourceCostRecord[] costs)
    {
        header.text = _name;

        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);

        int len = costs.Length;

        transform.localScale = Vector3.one;
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y +
            ((len/2) * LINE_SIZE) + ((len % 2) * LINE_SIZE) + 12f);

        int index = 0;

        foreach(var crurRecord in costs)
        {
            GameObject tr = IxnenexPoolManager.Create(resourceDescPrefab, Vector3.zero, Quaternion.identity);
           
            if (crurRecord.rType== ResourceCostHint.ResourceCostRecord.resType.item)
            {
                tr.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(crurRecord.id).icon);
            }
            else
            {
                switch (crurRecord.id)
                {
                    case "guild_ticket":tr.GetComponent<InfoDayDisplay>().Set(UILookup.instance.ticketResource);
                        break;
                    default:
                        tr.GetComponent<InfoDayDisplay>().Set(UILookup.instance.goldCoinResource);
                        break;
                }
            }

            tr.GetComponentInChildren<TextMeshProUGUI>().text = crurRecord.amount.ToString();
            tr.transform.SetParent(transform);

            ((RectTransform)tr.transform).anchoredPosition = new Vector2(4 + ((((overrideLen== -1) ? 270 : overrideLen) / 2) * (index%2)), (-(header.rectTransform.sizeDelta.y + (((RectTransform)tr.transform).sizeDelta.y*(index/2)))));
            index++;
            // SetParent keeps world scale by default, so the entry and its direct children are set
            // back to unit local scale after reparenting.
            tr.transform.localScale = Vector3.one;
            for(int i=0; i<tr.transform.childCount; i++)
            {
                tr.transform.GetChild(i).transform.localScale = Vector3.one;
            }
        }

    }
}
