/*
 * Collects sandbox game options, each chosen by cycling through a fixed table: starting ship,
 * starting gold and maintenance multiplier, plus two toggles. Left and right input or the Next
 * methods move an index with wrap-around, and each change calls Refresh to redraw the labels.
 * ConfirmStart turns the current indices into session settings, creates the session and generates
 * its map from w and h, then hands off to the mode menu for loading.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SandboxSetupMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    private static readonly int[] MAINTENANCE_MULTIPLIER = new int[]{0,1,2,4};
    private static readonly int[] GOLD_CHOICES = new int[]{50,150,500,1000};
    private static readonly ShipData.SHIP_TYPE[] POSSIBLE_SHIPS = new ShipData.SHIP_TYPE[]{ShipData.SHIP_TYPE.STARTER, ShipData.SHIP_TYPE.TINY, ShipData.SHIP_TYPE.VERY_SMOL, 
        ShipData.SHIP_TYPE.SMOL, ShipData.SHIP_TYPE.MEDIUM};
    [HideInInspector]
    public int w;
    [HideInInspector]
    public int h;
    public TextMeshProUGUI shipText;
    public TextMeshProUGUI maintenanceText;
    public TextMeshProUGUI goldText;
    private int shipidx;
    /// <summary>
    /// The gold and maintenance indices start at 1, so the defaults are 150 gold and a multiplier
    /// of 1, with the first ship in the list.
    /// </summary>
    private int maintenanceIdx = 1;
    private int goldIdx = 1;
    public ModeSetupMenu modeMenu;
    public GameMap.MapSettings mapSettings;
    public Toggle priceToggle;
    public Toggle freeFFToggle;
    public bool freeFF = false;
    public bool stablePrices = true;

    public void Refresh(){
        shipText.text = string.Format(TranslationHandler.Translate("starting_ship"), TranslationHandler.Translate(ShipData.ShipTypeToSizeString(POSSIBLE_SHIPS[shipidx])));
        goldText.text =  string.Format(TranslationHandler.Translate("starting_gold"), GOLD_CHOICES[goldIdx]);
        maintenanceText.text = string.Format(TranslationHandler.Translate("maintenance_cost_multiplier"), MAINTENANCE_MULTIPLIER[maintenanceIdx]);
    }

    public void Cancel(){
        modeMenu.CloseSandbox();
    }

    /// <summary>
    /// A checked price toggle sets stablePrices to false.
    /// </summary>
    public void OnStablePricesToggle(){
        stablePrices = !priceToggle.isOn;
    }
    public void TogglePrices(){
        priceToggle.isOn = !priceToggle.isOn;
    }
    public void OnFFToggle(){
        freeFF = freeFFToggle.isOn;
    }
    public void ToggleFF(){
        freeFFToggle.isOn = !freeFFToggle.isOn;
    }

    /// <summary>
    /// Order matters here: the session must exist before a map can be assigned to it and before its
    /// tutorial step and flags are set.
    /// </summary>
    public void ConfirmStart(){
        MenuManager.AttemptClose(menu);
        Profile.getInstance().PrepareNewSession(modeMenu.activeGameIndex, stablePrices,
        new GameSession.SessionSettings(POSSIBLE_SHIPS[shipidx], GOLD_CHOICES[goldIdx],
        stablePrices, MAINTENANCE_MULTIPLIER[maintenanceIdx], freeFF));
        Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(w, h, mapSettings));
        Profile.getInstance().activeSession.gameStarted = true;
        // When the tutorial is replayed the session starts at the intro step; otherwise it is
        // marked as having finished the tutorial.
        if(modeMenu.replayTutorial){
            Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO, false);
        } else {
            Profile.getInstance().activeSession.flagList.Add("SD");
            Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TUTORIAL_OVER_COMPLETELY, false);
        }
        modeMenu.StartLoading();
    }
    public void NextGold(){
        SwapGold(1);
    }
    public void NextShip(){
        SwapShip(1);
    }
    public void NextMaintenance(){
        SwapMaintenance(1);
    }
    /// <summary>
    /// Wraps in both directions: with 4 choices, index 3 plus 1 becomes 0 and index 0 minus 1
    /// becomes 3. Both bounds are checked, so any dx of ±1 stays in range.
    /// </summary>
    public void SwapGold(int dx){
        goldIdx+=dx;
        if(goldIdx >= GOLD_CHOICES.Length){
            goldIdx = 0;
        }
        if(goldIdx < 0){
            goldIdx = GOLD_CHOICES.Length - 1;
        }
        Refresh();
    }
    public void SwapShip(int dx){
        shipidx+=dx;
        if(shipidx >= POSSIBLE_SHIPS.Length){
            shipidx = 0;
        }
        if(shipidx < 0){
            shipidx = POSSIBLE_SHIPS.Length - 1;
        }
        Refresh();
    }
    public void SwapMaintenance(int dx){
        maintenanceIdx+=dx;
        if(maintenanceIdx >= MAINTENANCE_MULTIPLIER.Length){
            maintenanceIdx = 0;
        }
        if(maintenanceIdx < 0){
            maintenanceIdx = MAINTENANCE_MULTIPLIER.Length - 1;
        }
        Refresh();
    }
    /// <summary>
    /// Menu rows 0, 1 and 2 map to ship, gold and maintenance. Other rows, such as the toggles,
    /// ignore left and right.
    /// </summary>
    public void OnLeft(){
        if(menu.GetYIndex() == 0){
            SwapShip(-1);
        }
        if(menu.GetYIndex() == 1){
            SwapGold(-1);
        }
        if(menu.GetYIndex() == 2){
            SwapMaintenance(-1);
        }
    }
    public void OnRight(){
        if(menu.GetYIndex() == 0){
            SwapShip(1);
        }
        if(menu.GetYIndex() == 1){
            SwapGold(1);
        }
        if(menu.GetYIndex() == 2){
            SwapMaintenance(1);
        }
    }
}
