/*
 * Runs a note memory minigame: the player repeats a sequence on the carrot minigame menu, and once
 * the chosen range is played correctly, the tune plays back on its own. StartPlaying sets the
 * range, shows the sheet and menu and enters READING_INPUT. RegisterInput checks each pressed note
 * against the sequence, and StartPlayback switches to PLAYBACK, which Update advances through
 * PlayTune until DONE and onDone. HoldupPlay and ContinuePlay suspend and resume input.
 */
using UnityEngine;

using DG.Tweening;

public class SpellPlaying : MonoBehaviour, CarrotMinigameMenu.ButtonPressRegisterer
{
    public AudioClip[] notes;
    int[] noteSequence;
    int idx;

    public Color[] colorCodes;

    public GameObject notePrefab;

    public SoundSheet sheet;


    Util.VoidCallback onDone;
    Util.VoidCallback onCancel;

    /// <summary>
    /// Inclusive bounds of the notes to play; both index into noteSequence.
    /// </summary>
    int noteStartIdx;
    int noteEndIdx;

    public AudioClip wrongNote;

    public delegate void OnSpecialNotePlayed(int idx);
    OnSpecialNotePlayed onGapNotePlayed;

    public void StartPlaying(int[] _noteSequence, Sprite sheetSprite,Util.VoidCallback _onDone, Util.VoidCallback _onCancel, Vector2 noteStartPos, float noteYGap, int overrideStartNote, int overrideEndNote, int notesPerLine, string _header, OnSpecialNotePlayed _onGapNotePlayed = null)
    {
        noteSequence = _noteSequence;
        onDone = _onDone;
        onCancel = _onCancel;

        onGapNotePlayed = _onGapNotePlayed;

        MusicHandler.currentHandler.FadeOutMusic(0.25f);
        AmbientPlayer.instance.FadeOutSounds();

        // An override of -1 means the whole sequence: start 0 and end Length - 1.
        if (overrideStartNote != -1)
            noteStartIdx = overrideStartNote;
        else
            noteStartIdx = 0;

        if (overrideEndNote != -1)
            noteEndIdx = overrideEndNote;
        else
            noteEndIdx = _noteSequence.Length - 1;

        idx = noteStartIdx;

        sheet.Init(colorCodes, noteSequence, false, sheetSprite, noteStartPos, noteYGap, notesPerLine, _header);

        CarrotMinigameMenu.carrotMenu.Show(colorCodes, this);
        CarrotMinigameMenu.carrotMenu.EnableInput();
        status = Status.READING_INPUT;
        // The sheet's cursor starts on the first note of the range.
        sheet.ActivateNoteChoice(idx);
    }

    public void RegisterInput(int note)
    {
        if (status == Status.READING_INPUT)
        {
            // Every press spawns a flying note, right or wrong, 263 screen units right of the
            // choice menu plus 40 world units, with z then set to 0.
            GameObject noteObj = IxnenexPoolManager.Create(notePrefab, Camera.main.ScreenToWorldPoint(CarrotMinigameMenu.carrotMenu.choiceMenu.transform.position + new Vector3(263f, 0f)) + new Vector3(40f,0,0), Quaternion.identity);
            noteObj.GetComponent<FlyingNote>().Init(colorCodes[note], note);
            noteObj.transform.position = new Vector3(noteObj.transform.position.x, noteObj.transform.position.y, 0f);
            if (noteSequence[idx] != note)
            {
                // A wrong note restarts the range from its first note rather than stepping back
                // one.
                idx = noteStartIdx;
                MusicHandler.currentHandler.PlayAudio(wrongNote);
            }
            else
            {
                int channel = MusicHandler.currentHandler.PlayAudio(notes[note], 1f, 1f, 1f, false, false, true, true, 0.35f);

                Sequence sequence = DOTween.Sequence();

                // A correct note sounds for 0.62 seconds before its channel is faded out.
                sequence.AppendInterval(0.62f).AppendCallback(() =>
                {
                    MusicHandler.currentHandler.StopChannel(channel, 0.1f);
                });

                idx++;

                // Counted on the absolute index, every fifth note hands the group number to the
                // callback; e.g. idx going from 4 to 5 calls it with 1.
                if (((idx) % 5) == 0)
                {
                    if(onGapNotePlayed != null)
                    {
                        onGapNotePlayed((idx / 5));
                    }
                }

                // Passing the inclusive end starts playback right after the last correct note.
                if (idx > noteEndIdx)
                {
                    StartPlayback();
                }
            }

            // After the last note idx can equal the note count, which hides the sheet's cursor.
            sheet.ActivateNoteChoice(idx);
        }
    }

    public void StartPlayback()
    {
        sheet.gameObject.SetActive(false);
        idx = noteStartIdx;
        // The first playback note waits 0.93 seconds.
        lastNote = 0.93f;
        status = Status.PLAYBACK;
    }

    /// <summary>
    /// Base gap between playback notes, in seconds.
    /// </summary>
    const float LAST_NOTE_PLAYED_INTERVAL = 0.31f;
    float lastNote = 0;

    enum Status
    {
        READING_INPUT,
        PLAYBACK,
        DONE,
        SUSPENDED
    };

    Status status;

    float lastNotePlayed = 0;

    void Update()
    {
        if (status == Status.PLAYBACK)
        {
            PlayTune();
        }
    }

    void PlayTune()
    {
       
        lastNote -= Time.deltaTime;

        if (lastNote <= 0)
        {
            int channel = MusicHandler.currentHandler.PlayAudio(notes[noteSequence[idx]], 1f, 1f, 1f, false, false, true, true, 0.35f);

            GameObject noteObj = IxnenexPoolManager.Create(notePrefab, Camera.main.ScreenToWorldPoint(CarrotMinigameMenu.carrotMenu.choiceMenu.transform.position + new Vector3(263f, 0f)) + new Vector3(40f, 0, 0), Quaternion.identity);
            noteObj.GetComponent<FlyingNote>().Init(colorCodes[noteSequence[idx]], noteSequence[idx]);
            noteObj.transform.position = new Vector3(noteObj.transform.position.x, noteObj.transform.position.y, 0f);

            lastNote = LAST_NOTE_PLAYED_INTERVAL;

            // The gap doubles after the fifth note of each group of five and doubles again after
            // the final note; e.g. a final note at index 9 waits 0.31 * 2 * 2 = 1.24 seconds.
            if ((idx % 5) == 4)
            {
                lastNote *= 2f;
            }

            if (idx == noteEndIdx)
            {
                lastNote *= 2f;
            }

            Sequence sequence = DOTween.Sequence();

            // Each note's channel stays open for the same gap before it fades out.
            sequence.AppendInterval(lastNote).AppendCallback(() =>
            {
                MusicHandler.currentHandler.StopChannel(channel, 0.1f);
            });

            idx++;

            if (idx > noteEndIdx)
            {

                status = Status.DONE;
                Debug.Log("DONE");
                CarrotMinigameMenu.carrotMenu.Hide();
                // The music that StartPlaying faded out fades back in to the settings volume over
                // 1.5 seconds.
                MusicHandler.FadeIn(MusicHandler.currentHandler.musicSource, 0f, MusicHandler.currentHandler.activeInterface.getMusicVolume(), 1.5f);
                if (onDone != null) onDone();
            }
        }
    }

    public void CancelInput()
    {
        // Cancelling works only while reading input; during playback it does nothing.
        if (status == Status.READING_INPUT)
        {
            CarrotMinigameMenu.carrotMenu.Hide();
            onCancel();
        }
    }

    public void HoldupPlay()
    {
        status = Status.SUSPENDED;
    }

    public void ContinuePlay()
    {
        // Resuming always returns to input reading, even if playback was running when suspended.
        status = Status.READING_INPUT;
    }

} 
