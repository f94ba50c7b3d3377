using System.IO;
using UnityEngine;

/// <summary>
/// The player's profile: settings and the save slots, one session each. It is read from
/// Application.persistentDataPath on first use: profile.sav holds the settings, sessionN.sav slot N.
/// </summary>
public class Profile
{
    /// <summary>
    /// Version written at the head of every save file; loaders branch on older values.
    /// </summary>
    public const int SAVE_VERSION = 15;
    public const int SESSION_SLOTS = 3;
    private const string PROFILE_FILE = "profile.sav";

    private static Profile instance;

    /// <summary>
    /// Language picked before the profile is loaded; saved with the profile.
    /// </summary>
    public static string preliminaryLanguage;

    public Settings settings;
    public GameSession[] sessions;
    public GameSession activeSession;
    public bool startedFirstGame;

    public static Profile getInstance()
    {
        if (instance == null)
        {
            instance = new Profile();
            instance.Load();
        }
        return instance;
    }

    private Profile()
    {
        Clear();
    }

    /// <summary>
    /// Back to a fresh profile: default settings and empty slots. The slot files are deleted, so
    /// a following Save(false) makes the wipe last.
    /// </summary>
    public void Reset()
    {
        Clear();
        for (int i = 0; i < SESSION_SLOTS; i++)
        {
            if (File.Exists(SessionPath(i)))
            {
                File.Delete(SessionPath(i));
            }
        }
    }

    private void Clear()
    {
        settings = new Settings();
        startedFirstGame = false;
        activeSession = null;
        sessions = new GameSession[SESSION_SLOTS];
        for (int i = 0; i < SESSION_SLOTS; i++)
        {
            sessions[i] = new GameSession(DefaultSettings());
        }
    }

    /// <summary>
    /// Puts a fresh session with these settings into the slot and makes it the active one.
    /// startingGame is set when a game is being started in it (not when a slot is erased). The
    /// profile is saved, so an erased slot stays erased.
    /// </summary>
    public void PrepareNewSession(int slot, bool startingGame, GameSession.SessionSettings sessionSettings)
    {
        sessions[slot] = new GameSession(sessionSettings);
        activeSession = sessions[slot];
        if (startingGame)
        {
            startedFirstGame = true;
        }
        Save();
    }

    public void SetSession(int slot)
    {
        activeSession = sessions[slot];
    }

    /// <summary>
    /// Writes the profile file and, unless saveSessions is false, every slot.
    /// </summary>
    public void Save(bool saveSessions = true)
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        using (BinaryWriter writer = new BinaryWriter(File.Create(ProfilePath())))
        {
            writer.Write(SAVE_VERSION);
            settings.Save(writer);
            writer.Write(startedFirstGame);
            writer.Write(preliminaryLanguage ?? string.Empty);
        }

        if (saveSessions)
        {
            for (int i = 0; i < SESSION_SLOTS; i++)
            {
                using (BinaryWriter writer = new BinaryWriter(File.Create(SessionPath(i))))
                {
                    writer.Write(SAVE_VERSION);
                    sessions[i].Save(writer);
                }
            }
        }
    }

    private void Load()
    {
        if (File.Exists(ProfilePath()))
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(ProfilePath())))
            {
                int loadedSaveVer = reader.ReadInt32();
                settings = new Settings(reader, loadedSaveVer);
                startedFirstGame = reader.ReadBoolean();
                string language = reader.ReadString();
                if (language != string.Empty)
                {
                    preliminaryLanguage = language;
                }
            }
        }

        for (int i = 0; i < SESSION_SLOTS; i++)
        {
            if (File.Exists(SessionPath(i)))
            {
                Debug.Log("Loading session " + i);
                using (BinaryReader reader = new BinaryReader(File.OpenRead(SessionPath(i))))
                {
                    int loadedSaveVer = reader.ReadInt32();
                    sessions[i] = new GameSession(reader, loadedSaveVer);
                }
            }
        }
    }

    /// <summary>
    /// The settings of an empty slot: starter ship, 150 gold, stable prices, 1x upkeep.
    /// </summary>
    private static GameSession.SessionSettings DefaultSettings()
    {
        return new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true, 1, false);
    }

    private static string ProfilePath()
    {
        return Path.Combine(Application.persistentDataPath, PROFILE_FILE);
    }

    private static string SessionPath(int slot)
    {
        return Path.Combine(Application.persistentDataPath, "session" + slot + ".sav");
    }
}
