using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The first scene's controller: loads the profile and the strings of its language, then goes on to the main
/// menu. On the very first run, with no language chosen yet, the language choice comes first; choosing one loads
/// this scene again.
/// </summary>
public class LoadingScene : MonoBehaviour
{
    public LanguageChoiceMenu languageMenu;

    void Start()
    {
        Profile profile = Profile.getInstance();
        if (Profile.preliminaryLanguage == null)
        {
            languageMenu.Show(null);
            return;
        }
        TranslationHandler.getInstance().SetLanguage(Profile.preliminaryLanguage, () =>
        {
            profile.Save(false);
            SceneManager.LoadScene("MainMenuScene");
        });
    }
}
