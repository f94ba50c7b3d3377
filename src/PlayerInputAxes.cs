/// <summary>
/// The names of the input actions the game reads from its player, in one place.
/// </summary>
public static class PlayerInputAxes
{
    public static string GetHMovementAxis()
    {
        return "MoveHorizontal";
    }

    public static string GetVMovementAxis()
    {
        return "MoveVertical";
    }

    /// <summary>
    /// The game asks only for the main confirm button, index 0.
    /// </summary>
    public static string GetConfirmButtonName(int index)
    {
        return "Confirm";
    }

    public static string GetCancelButtonName()
    {
        return "Cancel";
    }

    public static string GetPauseButtonName()
    {
        return "Pause";
    }

    public static string GetXSpecialButtonName()
    {
        return "SpecialX";
    }

    public static string GetYSpecialButtonName()
    {
        return "SpecialY";
    }

    public static string GetL1SpecialName()
    {
        return "SpecialL1";
    }

    public static string GetR1SpecialName()
    {
        return "SpecialR1";
    }

    public static string GetL2SpecialName()
    {
        return "SpecialL2";
    }

    public static string GetR2SpecialName()
    {
        return "SpecialR2";
    }

    public static string GetNewCaravanButtonHotkey()
    {
        return "NewCaravan";
    }

    public static string GetHScrollAxis()
    {
        return "ScrollHorizontal";
    }

    public static string GetVScrollAxis()
    {
        return "ScrollVertical";
    }
}
