/*
 * Shows the victory screen, spawning fireworks at random spots on either side until the player
 * heads back, then fades to black and loads the main menu scene.
 */
using UnityEngine;


using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class VictoryMenu : MonoBehaviour
{
    public Canvas canvas;

    bool backingToMenu = false;

    public GameObject[] fireworkPrefabs;

    float lastFirework = 0;
    /// <summary>
    /// Counted in unscaled time, so fireworks keep coming while the game's time scale is zero.
    /// </summary>
    const float FIREWORK_INTERVAL = 0.2f;

    void Update()
    {
        if (!backingToMenu)
        {
            // The frame that spawns a firework resets the timer without adding its own delta.
            if (lastFirework > FIREWORK_INTERVAL)
            {
                lastFirework = 0;
                GameObject firework = IxnenexPoolManager.Create(fireworkPrefabs[UnityEngine.Random.Range(0, fireworkPrefabs.Length)], Vector3.zero, Quaternion.identity);
                RectTransform rt = firework.transform as RectTransform;
                RectTransform parentRt = this.gameObject.transform as RectTransform;
                rt.SetParent(parentRt);
                rt.localScale = Vector3.one * 2f;
                Debug.Log("Parent rt name?" + parentRt.gameObject.name);
                Debug.Log("Parent rt size?" + parentRt.sizeDelta.x);
                // Range(0, 2) returns 0 or 1, so each side is picked half the time. With a
                // centered pivot, rect.x is minus half the width, so a width of 1920 gives x in
                // 480..960 or -480..-960, and y spans the full height.
                if (UnityEngine.Random.Range(0, 2) < 1)
                    rt.anchoredPosition = new Vector2(UnityEngine.Random.Range(-parentRt.rect.x / 2f, -parentRt.rect.x), UnityEngine.Random.Range(-parentRt.rect.y, parentRt.rect.y));
                else
                    rt.anchoredPosition = new Vector2(UnityEngine.Random.Range(parentRt.rect.x / 2f, parentRt.rect.x), UnityEngine.Random.Range(-parentRt.rect.y, parentRt.rect.y));


            }
            else
                lastFirework += Time.unscaledDeltaTime;

        }
    }



    public void BackToMenu()
    {
        // Setting this stops new fireworks.
        backingToMenu = true;

        SingletonTemplate<Fader>.instance.SetColor(Color.black);

        UnityEvent transition = new UnityEvent();
        // The win condition is marked and the scene loaded only inside this transition, which is
        // handed to the fader rather than run here.
        transition.AddListener(() =>
        {
            Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition.triggered = true;
            LoadingIndicator.Show(TranslationHandler.Translate("loading"));
            SceneManager.LoadScene("MainMenuScene");

        });

        MusicHandler.currentHandler.FadeOutMusic(0.5f);
        AmbientPlayer.instance.FadeOutSounds();

        SingletonTemplate<Fader>.instance.Fade(canvas.transform as RectTransform, 0f, 1, 1f, true, transition);
    }
}
