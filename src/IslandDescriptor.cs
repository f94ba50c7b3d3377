using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// The world map's island info panel: the island's name over a list of rows (its buildings,
/// upgrade costs, quests) that the map window adds one by one.
/// </summary>
public class IslandDescriptor : MonoBehaviour
{
    public TextMeshProUGUI islandNameText;
    /// <summary>
    /// The heading over the building rows, shown only when the island's buildings can be seen.
    /// </summary>
    public GameObject buildingsHeader;
    public RectTransform rowHolder;
    public GameObject questDisplayPrefab;
    public GameObject resourceCostPrefab;

    private const float ROW_SCALE_TIME = 0.15f;

    /// <summary>
    /// Gives the old rows back to the pool and shows the island's name.
    /// </summary>
    public void Reset(bool hidden, string islandName, bool instant)
    {
        for (int i = 0; i < rowHolder.childCount; i++)
        {
            rowHolder.GetChild(i).DOComplete();
        }
        Util.ReturnAllChildren(rowHolder);
        islandNameText.text = islandName;
        buildingsHeader.SetActive(!hidden);
    }

    /// <summary>
    /// Adds a row under the last one; unless instant, it grows in.
    /// </summary>
    public void Add(GameObject row, bool instant)
    {
        row.transform.SetParent(rowHolder);
        row.transform.DOComplete();
        if (instant)
        {
            row.transform.localScale = Vector3.one;
        }
        else
        {
            row.transform.localScale = Vector3.zero;
            row.transform.DOScale(1f, ROW_SCALE_TIME);
        }
    }

    /// <summary>
    /// Shrinks every row away (at once when instant); the rows stay until the next Reset.
    /// </summary>
    public void HideAll(bool instant)
    {
        for (int i = 0; i < rowHolder.childCount; i++)
        {
            Transform row = rowHolder.GetChild(i);
            row.DOComplete();
            if (instant)
            {
                row.localScale = Vector3.zero;
            }
            else
            {
                row.DOScale(0f, ROW_SCALE_TIME);
            }
        }
    }
}
