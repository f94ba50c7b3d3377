using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// The game's texts by key, read from Resources/strings/&lt;language&gt;.txt: one `key|text` line
/// each, `\n` in a text is a line break, lines starting with # are comments. Texts may carry
/// TextMeshPro tags (&lt;color=...&gt;, &lt;b&gt;); Translate leaves them out, TranslateRichText keeps them.
/// A key without a text translates to itself.
/// </summary>
public class TranslationHandler
{
    public const string DEFAULT_LANGUAGE = "english";

    private static TranslationHandler handler;

    private static readonly Regex RICH_TEXT_TAG = new Regex("<[^<>]+>");

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    /// <summary>
    /// The one handler, with the default language loaded on first use.
    /// </summary>
    public static TranslationHandler getInstance()
    {
        if (handler == null)
        {
            handler = new TranslationHandler();
            handler.SetLanguage(DEFAULT_LANGUAGE, null);
        }
        return handler;
    }

    /// <summary>
    /// Loads the language's texts, then calls done (when given). A language without a strings file
    /// falls back to the default one.
    /// </summary>
    public void SetLanguage(string _language, Util.VoidCallback done)
    {
        TextAsset file = Resources.Load("strings/" + _language, typeof(TextAsset)) as TextAsset;
        if (file == null && _language != DEFAULT_LANGUAGE)
        {
            Debug.LogWarning("No strings for language " + _language + ", using " + DEFAULT_LANGUAGE);
            _language = DEFAULT_LANGUAGE;
            file = Resources.Load("strings/" + _language, typeof(TextAsset)) as TextAsset;
        }
        texts.Clear();
        if (file != null)
        {
            foreach (string line in file.text.Split('\n'))
            {
                string entry = line.TrimEnd('\r');
                int separator = entry.IndexOf('|');
                if (entry.StartsWith("#") || separator <= 0)
                {
                    continue;
                }
                texts[entry.Substring(0, separator)] = entry.Substring(separator + 1).Replace("\\n", "\n");
            }
        }
        if (done != null)
        {
            done();
        }
    }

    public static string Translate(string key)
    {
        return RICH_TEXT_TAG.Replace(TranslateRichText(key), string.Empty);
    }

    public static string TranslateRichText(string key)
    {
        if (key != null && getInstance().texts.TryGetValue(key, out string text))
        {
            return text;
        }
        return key;
    }
}
