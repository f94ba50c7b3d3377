using System.IO;

/// <summary>
/// Player options kept in the profile: sound, display and control preferences. Saved with the
/// profile, not with a session.
/// </summary>
public class Settings
{
    /// <summary>
    /// Frame rate caps in the order of the graphic menu's names; -1 means no cap.
    /// </summary>
    public static int[] FRAMERATE_CAPS = new int[] { 30, 60, 90, 120, 144, -1 };

    public float soundVolume = 1f;
    public float musicVolume = 1f;

    public int screenW = 1920;
    public int screenH = 1080;
    public bool fullScreenMode = true;
    public int displayIndex = 0;
    public int frameLimitIndex = 1;
    public bool hardwareCursor = false;

    public bool showUpgradeCosts = true;
    public bool dockingAnimations = true;
    public bool showWeeklySummary = true;
    public bool fixedIslandScrollSpeed = false;
    public float mouseScrollwheelSensitivity = 5f;
    /// <summary>
    /// 10 moves the island view one to one with a mouse drag.
    /// </summary>
    public float islandScrollSensitivity = 10f;

    public Settings()
    {
    }

    public Settings(BinaryReader reader, int loadedSaveVer)
    {
        soundVolume = reader.ReadSingle();
        musicVolume = reader.ReadSingle();
        screenW = reader.ReadInt32();
        screenH = reader.ReadInt32();
        fullScreenMode = reader.ReadBoolean();
        displayIndex = reader.ReadInt32();
        frameLimitIndex = reader.ReadInt32();
        hardwareCursor = reader.ReadBoolean();
        showUpgradeCosts = reader.ReadBoolean();
        dockingAnimations = reader.ReadBoolean();
        showWeeklySummary = reader.ReadBoolean();
        fixedIslandScrollSpeed = reader.ReadBoolean();
        mouseScrollwheelSensitivity = reader.ReadSingle();
        islandScrollSensitivity = reader.ReadSingle();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(soundVolume);
        writer.Write(musicVolume);
        writer.Write(screenW);
        writer.Write(screenH);
        writer.Write(fullScreenMode);
        writer.Write(displayIndex);
        writer.Write(frameLimitIndex);
        writer.Write(hardwareCursor);
        writer.Write(showUpgradeCosts);
        writer.Write(dockingAnimations);
        writer.Write(showWeeklySummary);
        writer.Write(fixedIslandScrollSpeed);
        writer.Write(mouseScrollwheelSensitivity);
        writer.Write(islandScrollSensitivity);
    }

    public float getMusicVolume()
    {
        return musicVolume;
    }
}
