/*
 * Displays a sheet of notes as pooled UI images and animates it in and out. Init returns any
 * previous notes to the pool, builds one image per note value (its colored symbol, or a random
 * encrypted glyph), lays them out in rows and slides the sheet up. ActivateNoteChoice moves a
 * cursor to the note at an index and enlarges it. Reveal turns each note into its symbol one after
 * another and then calls Hide, which slides the sheet away before returning the notes and
 * deactivating the object. All of them share the createdNotes list.
 */
using System.Collections.Generic;
using UnityEngine;

using TMPro;

using DG.Tweening;

public class SoundSheet : MonoBehaviour
{
    public UnityEngine.UI.Image sheetImage;
    public Sprite[] noteOutlines;
    public Sprite[] noteVariations;
    public GameObject noteImagePrefab;
    public Sprite[] encryptionVariations;
    public GameObject encryptedImagePrefab;
    public TextMeshProUGUI header;

    Color[] colors;
    int[] notes;
    public const int DEFAULT_NOTES_PER_LINE = 8;
    public int NOTES_PER_LINE = DEFAULT_NOTES_PER_LINE;

    bool encrypted = false;

    /// <summary>
    /// Holds the pooled note objects in sheet order, so index i matches notes[i].
    /// </summary>
    List<GameObject> createdNotes = new List<GameObject>();

    GameObject activeSelectedNote;
    public GameObject noteCursor;

     public Vector2 DEFAULT_NOTE_POSITIONS = new Vector2(95, -150);

    /// <summary>
    /// An index at or past the note count hides the cursor and leaves the enlarged note as it is.
    /// </summary>
    public void ActivateNoteChoice(int noteIdx)
    {
        if (noteCursor != null)
        {
            if (noteIdx >= createdNotes.Count)
            {
                noteCursor.gameObject.SetActive(false);
            }
            else
            {
                noteCursor.gameObject.SetActive(true);
                noteCursor.transform.DOMove(createdNotes[noteIdx].transform.position, 0.1f);
            }
           
        }

        if (createdNotes.Count > noteIdx)
        {
            if (activeSelectedNote != null)
            {
                // The previously selected note shrinks back to normal size before the new one
                // grows to 1.5 times.
                activeSelectedNote.transform.DOScale(1f, 0.1f);
            }

            activeSelectedNote = createdNotes[noteIdx];

            activeSelectedNote.transform.DOScale(1.5f, 0.1f);
        }
    }

    public void Init(Color[] _colors, int[] _notes, bool _encrypted, Sprite sheetSprite, Vector2 startPivot, float extraYGap, int notesPerLine, string _header)
    {
        Init(_colors, _notes, _encrypted, sheetSprite, startPivot, extraYGap, notesPerLine, _header, new Vector2(0, 0), true);
    }

    public GamepadMultiRowMenu fakeMenu;

    public void Init(Color[] _colors, int[] _notes, bool _encrypted, Sprite sheetSprite, Vector2 startPivot, float extraYGap, int notesPerLine, string _header, Vector2 anchodPos, bool hasOverlay = true)
    {
        // notesPerLine must be above zero, since it is used as a divisor and modulus when placing
        // notes.
        NOTES_PER_LINE = notesPerLine;

        colors = _colors;
        notes = _notes;
        encrypted = _encrypted;

        sheetImage.sprite = sheetSprite;
        // The sheet is drawn at twice its sprite's pixel size, matching the doubled note sizes
        // below.
        sheetImage.rectTransform.sizeDelta = new Vector2(sheetSprite.rect.width * 2, sheetSprite.rect.height * 2);

        gameObject.SetActive(true);
        // The Image on this object sits behind the sheet as an overlay; hasOverlay only toggles
        // its visibility.
        gameObject.GetComponent<UnityEngine.UI.Image>().enabled = hasOverlay;

        header.text = _header;
        // The header text is set but kept hidden.
        header.gameObject.SetActive(false);

        // Notes from a previous Init go back to the pool before new ones are made, so repeated
        // calls do not pile up images.
        for (int i = 0; i < createdNotes.Count; i++)
        {
            IxnenexPoolManager.Return(createdNotes[i]);
        }

        createdNotes.Clear();

        // Each note value indexes noteOutlines, noteVariations and colors, so those arrays need an
        // entry for every value in notes.
        for (int i = 0; i < notes.Length; i++)
        {
            GameObject noteObject = null; ;

            if (encrypted)
            {
                noteObject = IxnenexPoolManager.Create(encryptedImagePrefab, Vector3.zero, Quaternion.identity);
                noteObject.transform.SetParent(sheetImage.transform);
                // Encrypted notes get a random white glyph whose sprite does not depend on the
                // note value.
                int randEnc = UnityEngine.Random.Range(0, encryptionVariations.Length);
                noteObject.GetComponent<UnityEngine.UI.Image>().sprite = encryptionVariations[randEnc];
                noteObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            }
            else
            {
                noteObject = IxnenexPoolManager.Create(noteImagePrefab, Vector3.zero, Quaternion.identity);
                noteObject.transform.SetParent(sheetImage.transform);
                noteObject.GetComponent<UnityEngine.UI.Image>().sprite = noteOutlines[notes[i]];
                // GetComponentsInChildren lists the object's own Image first, so index 1 is the
                // child Image holding the colored note symbol.
                noteObject.GetComponentsInChildren<UnityEngine.UI.Image>()[1].sprite = noteVariations[notes[i]];
                noteObject.GetComponentsInChildren<UnityEngine.UI.Image>()[1].rectTransform.sizeDelta = noteVariations[notes[i]].rect.size * 2;
                noteObject.GetComponentsInChildren<UnityEngine.UI.Image>()[1].color = colors[notes[i]];
            }

            createdNotes.Add(noteObject);
            RectTransform parentTransform = (noteObject.transform as RectTransform);
            parentTransform.localScale = Vector3.one;
            // Size always comes from the note's outline, even for encrypted notes, so both modes
            // lay out the same.
            parentTransform.sizeDelta = noteOutlines[notes[i]].rect.size * 2;
            // Notes fill rows left to right: column i % NOTES_PER_LINE is spaced by 1.5 note
            // widths, and row i / NOTES_PER_LINE is lowered by 50 + extraYGap. E.g. with 8 per
            // line, width 40 and pivot (95, -150), note 10 sits at column 2, row 1: x = 95 + 2 *
            // 60 = 215, y = -150 - (50 + extraYGap).
            parentTransform.anchoredPosition = new Vector2(startPivot.x + ((i % NOTES_PER_LINE) * (parentTransform.sizeDelta.x * 1.5f)), startPivot.y - ((50 + extraYGap) * (i / NOTES_PER_LINE)));

        }

        MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);

        // The sheet starts far below at y -1500 and slides to anchodPos in a quarter second.
        sheetImage.rectTransform.anchoredPosition = new Vector2(sheetImage.rectTransform.anchoredPosition.x, -1500);
        sheetImage.rectTransform.DOAnchorPos(anchodPos, 0.25f);
    }

    public void Hide()
    {
        MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.appearDone);
        // Cleanup waits for the slide-out, so notes stay visible while leaving; the returned notes
        // are then dropped from createdNotes, so a later Init does not return them again.
        sheetImage.rectTransform.DOAnchorPosY(-1500, 1.5f).OnComplete(() =>
        {
            // A fake menu, when set, is closed through the menu manager once the sheet has
            // finished sliding away.
            if (fakeMenu != null)
            {
                MenuManager.AttemptClose(fakeMenu);
            }

            for (int i = 0; i < createdNotes.Count; i++)
            {
                IxnenexPoolManager.Return(createdNotes[i]);
            }
            createdNotes.Clear();

            gameObject.SetActive(false);

        });
    }

    public void Reveal()
    {
        MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.lightningThunder, 0.95f, 1.05f, 0.25f, true, false, false, true);
        Sequence mainSequence = DOTween.Sequence();

        // A 1.5 second pause, after the thunder starts, comes before the first note changes.
        mainSequence.AppendInterval(1.5f);

        for (int i = 0; i < createdNotes.Count; i++)
        {
            UnityEngine.UI.Image imageRef = createdNotes[i].GetComponent<UnityEngine.UI.Image>();
            // The index is copied on each pass so each callback reads its own note rather than the
            // loop's final value.
            int indexRef = i;
            mainSequence.Append(imageRef.DOFade(0, 0.1f)).AppendCallback(() =>
            {
                imageRef.sprite = noteVariations[notes[indexRef]];
                // The revealed sprite is swapped in while invisible, keeping alpha at 0 so the
                // next fade brings it in; e.g. five notes take about one second after the pause.
                imageRef.color = new Color(colors[notes[indexRef]].r, colors[notes[indexRef]].g, colors[notes[indexRef]].b, 0);
            }).Append(imageRef.DOFade(1, 0.1f)).AppendCallback(() =>
            {
                MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.noteRevealed);
            });
        }
        mainSequence.AppendCallback(() =>
        {
            MusicHandler.currentHandler.PlayAudio(MusicHolder.instance.successSound);
            ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("scroll_info_updated"), true);
        });

        // Hide runs only after every reveal and the success toast, so the sheet leaves once
        // everything is shown.
        mainSequence.AppendCallback(Hide);


    }

}
