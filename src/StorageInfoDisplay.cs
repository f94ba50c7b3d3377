/*
 * Lists a container's filled slots as a two-column grid of pooled rows. Rows from an earlier call
 * are returned to the pool first. Filled slots are then counted to size the panel, and each stored
 * item gets a row with its icon and amount.
 */
using UnityEngine;
using TMPro;

public class StorageInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI name;

    public GameObject descriptionPrefab;

    public void Init(ResourceContainer inventory,string _name)
    {
        name.text = _name;
        Util.ReturnAllChildrenOfType<InfoDayDisplay>(transform);

        // Counts filled slots only, because empty ones get no row.
        int inventoryStored = 0;
        for(int i = 0; i < inventory.storageCapacity;i++) {
            if (inventory.GetItemAt(i) != null) {
                inventoryStored++;
            }
        }

        // Height is the name height plus 32 for each started row of two, plus 12. With 5 items,
        // that is 2*32 + 1*32, or 96 extra.
        transform.localScale = Vector3.one;
        (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, name.rectTransform.sizeDelta.y + ((inventoryStored / 2) * 32) + ((inventoryStored % 2) * 32) + 12);

        int actualIndex = 0;
        for (int i = 0; i < inventory.storageCapacity; i++) {
            ResourceContainer.StoredItem currentItem = inventory.GetItemAt(i);
            if (currentItem != null) {
                GameObject go = IxnenexPoolManager.Create(descriptionPrefab, Vector3.zero, Quaternion.identity);
                go.GetComponent<InfoDayDisplay>().Set(ResourceLoader.activeLoader.GetResource(currentItem.key).icon);
                // The amount's digits are passed to Translate as the key.
                go.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(currentItem.amount.ToString());
                // Even positions sit at x = 4 and odd ones at x = 139. The row is actualIndex / 2,
                // so the fourth item lands in the second row.
                go.transform.SetParent(transform);
                (go.transform as RectTransform).anchoredPosition = new Vector2(4 + (actualIndex % 2) * 135, -(name.rectTransform.sizeDelta.y + (go.transform as RectTransform).sizeDelta.y * (actualIndex / 2)));
                // actualIndex counts only filled slots, so empty slots leave no gaps in the grid.
                actualIndex++;
                go.transform.localScale = Vector3.one;
                // Scale is reset on the row and its direct children after the row is parented.
                for(int ti = 0; ti < go.transform.childCount; ti++) {
                    go.transform.GetChild(ti).transform.localScale = Vector3.one;

                }
            }
        }
    }
}
