using UnityEngine;

/// <summary>
/// Which kind of controller each player is using. No gamepad exists here, so the one player is always on mouse and
/// keyboard.
/// </summary>
public class ControllerEngine : SingletonTemplate<ControllerEngine>
{
    public enum CONTROL_TYPE
    {
        MOUSE_AND_KEYBOARD,
        GAMEPAD,
    }

    /// <summary>
    /// The active controller type, by player id.
    /// </summary>
    [HideInInspector]
    public CONTROL_TYPE[] activeControllerType = { CONTROL_TYPE.MOUSE_AND_KEYBOARD };
}
