using TMPro;
using UnityEngine;

/// <summary>
/// The weekly summary shown at the start of a new week: each upkeep cost and their total, which is
/// taken from the player's gold. Closing it runs the callback it was shown with.
/// </summary>
public class NewWeekDisplay : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    public TextMeshProUGUI crewSalaryText;
    public TextMeshProUGUI shipMaintenanceText;
    public TextMeshProUGUI baseMaintenanceText;
    public TextMeshProUGUI caravanMaintenanceText;
    public TextMeshProUGUI totalText;

    private Util.VoidCallback closeCallback;

    /// <summary>
    /// Charges the week's costs to the player's gold; the gold may drop below zero.
    /// </summary>
    public static void ConsumeCosts(int costs)
    {
        Profile.getInstance().activeSession.resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GOLD, costs);
    }

    public void Show(Util.VoidCallback callback, int crewSalary, int shipMaintenance, int baseMaintenance, int caravanMaintenance)
    {
        closeCallback = callback;
        int total = crewSalary + shipMaintenance + baseMaintenance + caravanMaintenance;
        crewSalaryText.text = crewSalary.ToString();
        shipMaintenanceText.text = shipMaintenance.ToString();
        baseMaintenanceText.text = baseMaintenance.ToString();
        caravanMaintenanceText.text = caravanMaintenance.ToString();
        totalText.text = total.ToString();
        ConsumeCosts(total);
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500), null);
    }

    /// <summary>
    /// The summary's confirm button.
    /// </summary>
    public void Close()
    {
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500), () =>
        {
            closeCallback?.Invoke();
        });
    }
}
