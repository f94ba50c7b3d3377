/*
 * Sizes the lighthouse panel around an optional restoration cost list. When there are no costs,
 * the list is hidden and the panel shrinks to the header's height.
 */
using TMPro;
using UnityEngine;

public class LighthouseInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI header;

    public ResourceCostDisplays rc;

    public void Init(string _header, ResourceCostHint.ResourceCostRecord[] costs)
    {
        header.text = _header;
        if (costs == null) {
            rc.gameObject.SetActive(false);
            (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y);
        }
        else {
            // Otherwise the list is filled and its y position is set to minus half its height
            // minus 45. For example, a list 90 high sits at -90. The panel then grows to the
            // header height plus the list height.
            rc.Init(TranslationHandler.Translate("restoration_cost"),costs);
            (rc.transform as RectTransform).anchoredPosition = new Vector2(0, -(rc.transform as RectTransform).sizeDelta.y / 2 - 3 * 15);
            (transform as RectTransform).sizeDelta = new Vector2((transform as RectTransform).sizeDelta.x, header.rectTransform.sizeDelta.y + (rc.transform as RectTransform).sizeDelta.y);
        }
    }
}
