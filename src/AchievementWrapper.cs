// A plain stand-in for a store's achievements service, which cannot exist here: completing an
// achievement only logs it.
using UnityEngine;

public static class AchievementWrapper
{
    public enum AType
    {
        BOUGHT_AN_ISLAND,
        BOUGHT_A_SHIP,
        FIND_GIANT_ISLAND
    }

    public static void Complete(AType achievement)
    {
        Debug.Log("Achievement completed: " + achievement);
    }
}
