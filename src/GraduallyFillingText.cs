using TMPro;
using UnityEngine;

/// <summary>
/// Reveals a text letter by letter, one letter per delay, then calls back once.
/// </summary>
public class GraduallyFillingText : MonoBehaviour
{
    public TextMeshProUGUI textDisplay;

    private string fullText = "";
    private bool unscaledTime;
    private Util.VoidCallback onFilled;
    private float letterDelay;
    private float elapsed;
    private bool filling;

    /// <summary>
    /// Starts revealing the text from empty. With unscaledTime false the reveal follows the game's
    /// time scale, so speeding up the game speeds it up too.
    /// </summary>
    public void Init(string text, bool _unscaledTime, Util.VoidCallback callback, float _letterDelay)
    {
        fullText = text;
        unscaledTime = _unscaledTime;
        onFilled = callback;
        letterDelay = _letterDelay;
        elapsed = 0f;
        filling = true;
        textDisplay.text = "";
    }

    void Update()
    {
        if (!filling)
        {
            return;
        }
        elapsed += unscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        int shown = letterDelay > 0f ? Mathf.Min(fullText.Length, (int)(elapsed / letterDelay)) : fullText.Length;
        textDisplay.text = fullText.Substring(0, shown);
        if (shown >= fullText.Length)
        {
            filling = false;
            onFilled?.Invoke();
        }
    }
}
