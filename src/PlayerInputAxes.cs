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
}
