/*
 * Fills one text label with a summary of a game session. With no session, or one not yet started,
 * it shows the start-new-game prompt. Otherwise it shows the win condition's translated
 * description, or the infinite-mode text when there is no win condition, followed by a line with
 * the current gold. Refresh must be called by other code whenever the session changes, because
 * nothing here updates the text on its own.
 */
using UnityEngine;
using TMPro;

public class ProfileInfoDisplay : MonoBehaviour
{
    public TextMeshProUGUI info;

    public void Refresh(GameSession data)
    {
        
        if (data == null || !data.gameStarted)
        {
            info.text = TranslationHandler.Translate("start_new_game");
        }
        else
        {


            if (data.currentMap.gamemodeSettings.wincondition != null)
            {
                bool deprecated = false;

                // A multiple-story-campaign condition gets the translated deprecated indicator in
                // front of it when the session has the flag "CO"; no other condition type is
                // marked.
                if(data.currentMap.gamemodeSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
                {
                    if (data.hasFlag("CO"))
                        deprecated = true;
                }

                if(deprecated)
                    info.text = TranslationHandler.TranslateRichText("deprecated_indicator") +" "+ TranslationHandler.Translate(data.currentMap.gamemodeSettings.wincondition.getModeDescription(data));
                else
                    info.text = TranslationHandler.Translate(data.currentMap.gamemodeSettings.wincondition.getModeDescription(data));

                
            }
            else
            {

                info.text = TranslationHandler.Translate("infinite_mode");

            }

            // The += keeps whichever description was set above and appends the gold line after it;
            // the translated "game_gold" text is used as the format pattern, with the gold amount
            // as its argument.
            info.text += "\n" + string.Format(TranslationHandler.Translate("game_gold"), data.resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD));

        }

    }

}
