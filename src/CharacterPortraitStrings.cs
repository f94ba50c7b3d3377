/*
 * Holds string constants: portrait keys that CharacterPortrait.Show switches on, and a set of name
 * keys; being const, they are read without any instance of this component.
 */
using UnityEngine;

public class CharacterPortraitStrings : MonoBehaviour
{
    /// <summary>
    /// Show compares against these exact strings, so changing one here changes which key selects
    /// that portrait.
    /// </summary>
    public const string CARROT_CHAR = "carrot";
    public const string CARROT_CHAR_SAD = "sad_carrot";
    public const string UNCLE_CHAR = "uncle";
    public const string ASH_CHAR = "ash";
    public const string WISEMAN_CHAR = "wiseman";
    public const string YVO_CHAR = "yvo";
    public const string ORA_CHAR = "ora";
    public const string IAN_CHAR = "ian";
    public const string NEA_CHAR = "nea";
    public const string IRA_CHAR = "ira";
    public const string IRA_CHAR_GRUMPY = "ira_grumpy";
    public const string SAM_CHAR = "sam";

    /// <summary>
    /// None of these equals a portrait key, so passing one to Show keeps the previous sprite.
    /// </summary>
    public const string ASH_NAME = "ash_name";
    public const string UNCLE_NAME = "uncle_name_new";
    public const string WISEMAN_NAME = "wiseman_name";
    public const string YVO_NAME = "yvo_name";
    public const string ORA_NAME = "ora_name";
    public const string IAN_NAME = "ian_name";
    public const string NEA_NAME = "nea_name";
    public const string IRA_NAME = "ira_name";

    public const string SAM_NAME_HIDDEN = "ixnenex_hugefish";
    public const string SAM_NAME = "sam_name";
}
