using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start's scene table (the scenes themselves are not written): per scene, the component types at its root
/// and the Inspector element counts the game's code needs. Loading a scene builds it from here.
/// </summary>
public static class Scenes
{
    /// <summary>Per scene, the game's component types at its root (one object each, named after the type), in order.
    /// Names not (yet) in the Game assembly are skipped. "Type+Image" also gives that object the UI components the
    /// scene puts on it (a menu's overlay image, which fills the screen as the scene's does; an EventSystem, or a game component beside it). "Parent+Image/Type" puts
    /// that object under a plain parent object of that name (a menu whose overlay is its parent). A leading "-" hides the object again right after its activation (a
    /// menu the scene holds hidden until the game opens it; the stand-in wires its Inspector fields only on activation).</summary>
    static readonly Dictionary<string, string[]> roots = new Dictionary<string, string[]>
    {
        ["LoadingScene"] = new string[] { "MenuManager", "MusicHandler", "MusicHolder", "Fader", "LanguageChoiceMenu+Image", "LoadingScene" },
        ["MainMenuScene"] = new string[] { "MenuManager", "ModalMenu", "ToastPanel", "MusicHandler", "MusicHolder", "Fader", "UILookup", "MainMenuScene",
            "-SessionChoiceOverlay+Image/SessionChoiceMenu", "-ModeSetupMenu+Image", "-SandboxSetupMenu+Image", "-SettingsMenu+Image", "-GameSettingsMenu+Image",
            "-GraphicSettingsMenu+Image", "-CreditsMenu+Image" },
        ["NavigationScene"] = new string[] { "IxnenexPoolManager", "MenuManager", "ModalMenu", "ToastPanel", "MusicHandler", "MusicHolder", "Fader",
            "EffectDirector", "AmbientPlayer+DictionaryHolder", "ControllerEngine", "UILookup", "ContainerControls", "BottomMenu/BottomActionMenu",
            "ResourceHolder/ResourceInfoDisplay", "ShipInfoMenu", "-PriceComparer+Image", "-CaravanMenu", "-NewWeekDisplay+Image", "-PauseMenu+Image",
            "-VictoryMenu+Image", "-CampaignVictoryMenu+Image", "-DefeatMenu+Image", "MapWindow+Image", "WeekClockIndicator", "UnusedCaravanDisplay",
            "NavigationSceneControls+EventSystem" },
        ["MapScene"] = new string[] { "IxnenexPoolManager", "MenuManager", "MusicHandler", "MusicHolder", "BuildingInteractionMenu",
            "EffectDirector", "ToastPanel", "FactionPanel", "LocalMapScene", "ResourceGatheringSceneControls+EventSystem", "ContainerControls",
            "ModalMenu", "Fader", "UILookup", "AmbientPlayer+DictionaryHolder", "CarrotMinigameMenu", "UnspentSkillpointDisplay", "MapWindow+Image",
            "-PauseMenu+Image", "-SettingsMenu+Image", "-PriceComparer+Image", "-MansionTileSelector+Image", "-ShipPurchaseMenu+Image", "-ShipPurchasedMenu+Image",
            "-ShipModuleUpgradeMenu+Image", "-ShipFleetMenu+Image", "-QuestOfferWindow+Image", "-QuestList+Image", "-LetterDisplay+Image",
            "-ItemGainedMenu+Image", "-CharacterSkillWindow+Image", "-VictoryMenu+Image", "-CampaignVictoryMenu+Image", "-DefeatMenu+Image" },
    };

    /// <summary>The Inspector parts ("TypeName.fieldName") every scene holds inactive until the game shows them
    /// (a panel's sub-panels that it toggles).</summary>
    static readonly string[] hiddenParts = { "ShipInfoMenu.storage", "ShipInfoMenu.waterBarrel", "ShipInfoMenu.humanDisplay" };

    /// <summary>Inspector parts ("TypeName.fieldName") that sit on a root object (named) instead of a blank child, where
    /// the code closes or rebuilds them as that object: the save slots' menu is their overlay, the caravan menu's is the
    /// menu itself.</summary>
    static readonly Dictionary<string, string> partsOn = new Dictionary<string, string>
    {
        ["SessionChoiceMenu.profileSelectionMenu"] = "SessionChoiceOverlay",
        ["CaravanMenu.menu"] = "CaravanMenu",
    };

    /// <summary>The root objects of the scene loaded last, shown or hidden.</summary>
    public static List<GameObject> built = new List<GameObject>();

    /// <summary>Inspector array/list lengths keyed "TypeName.fieldName" (otherwise one element), in every scene.</summary>
    static readonly Dictionary<string, int> counts = new Dictionary<string, int>
    {
        ["SessionChoiceMenu.profileDataDisplay"] = Profile.SESSION_SLOTS,
        ["SessionChoiceMenu.addProfileButtons"] = Profile.SESSION_SLOTS,
        ["SessionChoiceMenu.deleteProfileButtons"] = Profile.SESSION_SLOTS,
        ["MapWindow.tilePrefabs"] = 12,
        ["TradePostMapSceneInfoDisplay.priceSprites"] = TradePostTileStruct.POSSIBLE_PRICE_RATIOS.Length,
        ["TradePostMapSceneInfoDisplay.itemDisplays"] = 5,
        ["MarketInfoDisplay.days"] = MarketTileStruct.MAX_INDICATOR_VALUE,
        ["UILookup.caravanColors"] = 6,
        ["UILookup.caravanSprites"] = 6,
        ["UILookup.daySprites"] = InGameTimer.DAYS_IN_WEEK,
        ["PriceComparer.daySprites"] = InGameTimer.DAYS_IN_WEEK,
        ["PriceComparer.priceSprites"] = 5,
        ["ShipPurchaseMenu.shipSprites"] = 0,
        ["ShipModuleUpgradeMenu.shipSprites"] = 0,
        ["MansionTileSelector.modeButtons"] = 5,
        ["MansionTileSelector.sampleImages"] = 5,
        ["SpellPlaying.colorCodes"] = 5,
        ["SpellPlaying.notes"] = 5,
        ["CarrotMinigameMenu.buttons"] = 5,
        ["CarrotMinigameMenu.noteSprites"] = 5,
        ["SoundSheet.noteOutlines"] = 5,
        ["SoundSheet.noteVariations"] = 5,
        ["QuestList.colorCodes"] = 5,
    };

    static readonly Assembly game = Assembly.Load("Game");
    static bool installed;

    /// <summary>Builds each scene the engine loads from now on.</summary>
    public static void Install()
    {
        if (!installed)
        {
            installed = true;
            SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        }
    }

    /// <summary>For tests: a fresh engine with that scene loaded at the end of one frame (awake, not yet started).</summary>
    public static void Load(string scene)
    {
        Install();
        EngineLoop.Reset();
        SceneManager.LoadScene(scene);
        EngineLoop.Step();
    }

    /// <summary>Creates the scene's root objects inactive, then activates them all, so that the Inspector wiring
    /// finds every root before any Awake.</summary>
    static void Build(string scene)
    {
        foreach (KeyValuePair<string, int> pair in counts)
        {
            EngineLoop.InspectorCounts[pair.Key] = pair.Value;
        }
        var created = new List<GameObject>();
        var hidden = new List<GameObject>();
        foreach (string name in roots.TryGetValue(scene, out string[] names) ? names : new string[0])
        {
            string[] path = name.TrimStart('-').Split('/');
            string[] parts = path[path.Length - 1].Split('+');
            Type type = game.GetType(parts[0]);
            if (type == null)
            {
                continue;
            }
            GameObject go = WithParts(parts);
            if (path.Length > 1)
            {
                GameObject parent = WithParts(path[0].Split('+'));
                go.transform.SetParent(parent.transform);
                go.SetActive(true);
                go = parent;
            }
            created.Add(go);
            if (name.StartsWith("-"))
            {
                hidden.Add(go);
            }
        }
        built = created;
        foreach (KeyValuePair<string, string> part in partsOn)
        {
            FieldInfo field = game.GetType(part.Key.Split('.')[0])?.GetField(part.Key.Split('.')[1]);
            Component[] components = created.SelectMany(go => go.GetComponentsInChildren<Component>(true)).ToArray();
            Component owner = components.FirstOrDefault(c => field != null && field.DeclaringType.IsInstanceOfType(c));
            if (owner != null)
            {
                Component on = components.First(c => c.name == part.Value).gameObject.AddComponent(field.FieldType);
                EngineLoop.ScreenParts.Add(on);
                field.SetValue(owner, on);
            }
        }
        foreach (GameObject go in created)
        {
            go.SetActive(true);
            if (hidden.Contains(go))
            {
                go.SetActive(false);
            }
        }
        foreach (string part in hiddenParts)
        {
            FieldInfo field = game.GetType(part.Split('.')[0]).GetField(part.Split('.')[1]);
            foreach (MonoBehaviour c in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (field.DeclaringType.IsInstanceOfType(c))
                {
                    ((Component)field.GetValue(c)).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>An inactive object named parts[0] with the UI components parts[1..] name and, when parts[0] is a game type,
    /// that component.</summary>
    static GameObject WithParts(string[] parts)
    {
        var go = new GameObject(parts[0]);
        go.SetActive(false);
        for (int i = 1; i < parts.Length; i++)
        {
            Assembly ui = typeof(UnityEngine.UI.Image).Assembly;
            go.AddComponent(ui.GetType("UnityEngine.UI." + parts[i]) ?? ui.GetType("UnityEngine.EventSystems." + parts[i]) ?? game.GetType(parts[i]));
            if (parts[i] == "Image")
            {
                ((RectTransform)go.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            }
        }
        Type type = game.GetType(parts[0]);
        if (type != null && typeof(Component).IsAssignableFrom(type))
        {
            go.AddComponent(type);
        }
        return go;
    }
}
