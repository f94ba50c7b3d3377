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
    /// Index 0 is the main confirm button; any other index is the alternative one.
    /// </summary>
    public static string GetConfirmButtonName(int index)
    {
        return index == 0 ? "Confirm" : "ConfirmAlt";
    }

    public static string GetCancelButtonName()
    {
        return "Cancel";
    }
}
