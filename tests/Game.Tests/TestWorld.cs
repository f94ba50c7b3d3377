using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Puts each test on a fresh engine and a wiped profile in a save folder of the test run's own, and starts a game
/// the way ModeSetupMenu.StartGame does, past the tutorial.
/// </summary>
public static class TestWorld
{
    /// <summary>The name of the scene the engine loaded last.</summary>
    public static string loadedScene;

    static TestWorld()
    {
        SceneManager.sceneLoaded += (scene, mode) => loadedScene = scene.name;
    }

    /// <summary>What the game does on its next start: the profile singleton is made anew and reads the save folder.</summary>
    public static Profile Restart()
    {
        typeof(Profile).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return Profile.getInstance();
    }

    /// <summary>A new run of the start on the same save folder: the profile is read again, then LoadingScene runs.</summary>
    public static Profile NewRun()
    {
        Profile.preliminaryLanguage = null;
        Restart();
        Scenes.Load("LoadingScene");
        EngineLoop.Run(3);
        return Profile.getInstance();
    }

    public static Profile Fresh()
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable("GAME_DATA", Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId));
        Profile profile = Profile.getInstance();
        profile.Reset();
        return profile;
    }

    public static GameSession NewGame(Wincondition condition, int size = 8)
    {
        Profile profile = Fresh();
        profile.PrepareNewSession(0, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true));
        profile.activeSession.AssignMap(MapGenerator.Generate(size, size, new GameMap.MapSettings { wincondition = condition }));
        profile.activeSession.gameStarted = true;
        profile.activeSession.tutorialStep = GameSession.TUTORIAL_STEP.END;
        return profile.activeSession;
    }

    public static int Gold(GameSession s) => s.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD);

    public static int Stack(string key) => ResourceLoader.GetMaxStackSize(key);

    public static string Toast() => ToastPanel.activeToastPanel.toastText.text;

    /// <summary>The open panel showing that container.</summary>
    public static ResourceContainerUI Panel(ResourceContainer container)
    {
        return UnityEngine.Object.FindObjectsOfType<ResourceContainerUI>().Single(p => p.currentContainer == container);
    }

    /// <summary>The open building menu's active line with that text, if there is one.</summary>
    public static Button Line(string text)
    {
        Transform holder = BuildingInteractionMenu.activeMenu.optionHolder;
        return Enumerable.Range(0, holder.childCount).Select(i => holder.GetChild(i)).SingleOrDefault(t => t.gameObject.activeSelf && t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text == text)?.GetComponent<Button>();
    }

    /// <summary>Every message sent on a channel from now on.</summary>
    public class Messages : ObserverEngine.ObserverListener
    {
        public List<ObserverEngine.ObserverMessage> got = new List<ObserverEngine.ObserverMessage>();

        public void Receive(ObserverEngine.ObserverMessage message)
        {
            got.Add(message);
        }
    }

    public static Messages Listen(string channel)
    {
        Messages messages = new Messages();
        SingletonTemplate<ObserverEngine>.instance.AddListener(channel, messages);
        return messages;
    }
}
