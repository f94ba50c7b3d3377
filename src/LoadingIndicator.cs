using TMPro;
using UnityEngine;

/// <summary>
/// The "loading" text shown while a scene changes. Kept through the load (the default), it stays until the next
/// scene hides it; otherwise it goes with the scene it was shown in.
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
