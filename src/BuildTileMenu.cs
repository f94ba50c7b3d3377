using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list of buildings the player can put up on an owned island, each with its cost; choosing
/// one hands its name to the caller, who pays and builds.
/// </summary>
public class BuildTileMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    public RectTransform optionHolder;
    public GameObject optionPrefab;

    void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Show(Action<string> onBuild)
    {
        gameObject.SetActive(true);
        Util.ReturnAllChildren(optionHolder);
        menu.ClearButtons(true, true);
        foreach (string tileName in BuildingRequirements.POSSIBLE_BUILDINGS.Keys)
        {
            string chosen = tileName;
            GameObject line = IxnenexPoolManager.Create(optionPrefab, Vector3.zero, Quaternion.identity);
            line.transform.SetParent(optionHolder);
            line.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(tileName) + " " + CostText(BuildingRequirements.POSSIBLE_BUILDINGS[tileName].costs);
            Button button = line.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => onBuild(chosen));
            menu.Add(button, menu.rows.Length);
        }
        MenuManager.AttemptOpen(menu);
        menu.RefreshIndicator();
    }

    public void Close()
    {
        MenuManager.AttemptClose(menu);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The costs as "amount name" pairs in brackets.
    /// </summary>
    private static string CostText(ResourceCostHint.ResourceCostRecord[] costs)
    {
        return costs.Length == 0 ? string.Empty : "(" + string.Join(", ", costs.Select(cost => cost.amount + " " + TranslationHandler.Translate(cost.id))) + ")";
    }
}
