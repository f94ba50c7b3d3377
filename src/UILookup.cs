/*
 * Scene-wide table of UI sprites, colours and prefabs set in the inspector, reached through a
 * static instance that Awake sets. Both lookup methods scan their array in order and return the
 * first entry whose key matches, or null when none does.
 */
using System;
using UnityEngine;

public class UILookup : MonoBehaviour
{
    /// <summary>
    /// The last UILookup to run Awake wins; it stays null before any has run.
    /// </summary>
    public static UILookup instance;

    public ShipModuleSprite[] moduleSprites;
    public Color[] caravanColors;
    public Sprite[] caravanSprites;
    public Sprite[] daySprites;
    public Texture2D customMouseCursor;
    public Sprite goldCoinResource;
    public Sprite ticketResource;
    public GameObject glowPrefab;
    public Sprite sheetSpriteGiants;
    public Sprite sheetSpriteStatues3;
    public Sprite sheetSpriteFourthStatue;
    public Sprite sheetBotanical;
    public SpecialItemSprite[] mainGoalItems;

    public Sprite GetModuleIcon(ShipData.SHIP_ADDON addon)
    {
        for (int i = 0; i < moduleSprites.Length; i++)
        {
            if (moduleSprites[i].addon == addon)
                return moduleSprites[i].sprite;
        }
        return null;
    }

    public Sprite GetSpecialItemSprite(string spriteFlag)
    {
        for (int i = 0; i < mainGoalItems.Length; i++)
        {
            if (mainGoalItems[i].spriteFlag == spriteFlag)
                return mainGoalItems[i].sprite;
        }
        return null;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// Inspector pair linking a ship addon to the icon GetModuleIcon returns.
    /// </summary>
    [Serializable]
    public struct ShipModuleSprite
    {
        public ShipData.SHIP_ADDON addon;
        public Sprite sprite;
    }

    /// <summary>
    /// Inspector pair linking a text flag to the sprite GetSpecialItemSprite returns.
    /// </summary>
    [Serializable]
    public struct SpecialItemSprite
    {
        public string spriteFlag;
        public Sprite  sprite;
    }
}
