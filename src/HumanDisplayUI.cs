using TMPro;
using UnityEngine;

/// <summary>
/// The ship panel's crew view: the crew aboard against the most it can carry, and how many it
/// needs to sail at full speed.
/// </summary>
public class HumanDisplayUI : MonoBehaviour
{
    public TextMeshProUGUI crewText;
    public TextMeshProUGUI optimalCrewText;

    /// <summary>
    /// Opens the view on the ship's crew.
    /// </summary>
    public void Init(ShipData ship)
    {
        gameObject.SetActive(true);
        crewText.text = ship.crew + "/" + ship.maxCrew;
        optimalCrewText.text = string.Format(TranslationHandler.Translate("ship_necessary_people_size"), ship.optimalCrew);
    }
}
