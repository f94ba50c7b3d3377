using TMPro;
using UnityEngine;

/// <summary>
/// The "loading" text shown while a scene changes. Once a Show has kept it through a load (the default), it
/// survives every later load too, until a scene hides it; shown only the other way, it goes with its scene.
/// </summary>
public static class LoadingIndicator
{
    private static TextMeshProUGUI text;

    public static void Show(string message, bool keepThroughLoad = true)
    {
        if (text == null)
        {
            text = new GameObject("LoadingIndicator").AddComponent<TextMeshProUGUI>();
        }
        if (keepThroughLoad)
        {
            Object.DontDestroyOnLoad(text.gameObject);
        }
        text.text = message;
        text.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        if (text != null)
        {
            text.gameObject.SetActive(false);
        }
    }
}
