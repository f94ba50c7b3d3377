using System.Collections.Generic;
using System.IO;

/// <summary>
/// A letter the player receives at a post office or a trade guild mailbox. key selects its
/// variant in LETTER_VARIANTS; wasRead is set once the player has opened it.
/// </summary>
public class Mail
{
    /// <summary>
    /// Translation keys of a letter: its text and the sender's name.
    /// </summary>
    public class LetterVariant
    {
        public string text_key;
        public string from_name;

        public LetterVariant(string _text_key, string _from_name)
        {
            text_key = _text_key;
            from_name = _from_name;
        }
    }

    /// <summary>
    /// Letter variants by mail key. Whoever sends a letter registers its variant here; src itself
    /// sends none.
    /// </summary>
    public static Dictionary<string, LetterVariant> LETTER_VARIANTS = new Dictionary<string, LetterVariant>();

    public string key;
    public bool wasRead;

    public Mail(string _key)
    {
        key = _key;
        wasRead = false;
    }

    public Mail(BinaryReader reader, int loadedSaveVer)
    {
        key = reader.ReadString();
        wasRead = reader.ReadBoolean();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(key);
        writer.Write(wasRead);
    }
}
