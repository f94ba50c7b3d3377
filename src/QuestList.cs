/*
 * Drives a tabbed journal menu with five pages: quests, win-condition goals, read letters, special
 * items, and resources (the Notes mode). Each page is rebuilt from the active session's profile
 * whenever the page changes and whenever an entry is hovered or clicked. Refresh clears the
 * GamepadMultiRowMenu and returns the pooled children, resets tab sprites and info panels, then
 * hands off to one builder per page. Each builder creates pooled buttons, lays them out as a
 * column or a grid and registers them with the menu by row. The builders take optional forced row
 * and column indices from the button callbacks, and with them they restore the selection and fill
 * an info panel for that entry. inputHandler is only assigned in Show, and Update reads it, so
 * Show runs before any gamepad scrolling.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class QuestList : MonoBehaviour
{
    /// <summary>
    /// Declaration order sets the tab cycle used by MoveGameModeUp and MoveGameModeDown. Last is a
    /// sentinel one past the highest page, not a page of its own.
    /// </summary>
    public enum Mode : short
    {
        Quests = 0,

        GameGoals=1,

        Letters=2,
        SpecialItems = 3,
        Notes=4,

        Last=5
    }

    /// <summary>
    /// Each inner array is one grid row of special items, and its strings serve as session flag
    /// names, sprite lookup keys and translation keys. RefreshSpecialItems indexes this table as
    /// [row][column] straight from menu coordinates, so button positions must match the table
    /// shape.
    /// </summary>
    static readonly string[][] SPECIAL_ITEM_FLAGS = new string[][]
{
        new string[]{ "SA", "SB", "SC"},

         new string[]{ "S1", "S2", "S3"},

         new string[]{ "S4", "S5", "S6" },

         new string[]{ "SD", "SE" }

};

    public GamepadMultiRowMenu menu;
    public GameObject questButtonPrefab;

    public GameObject letterButtonPrefab;
    public GameObject specialItemButtonPrefab;
    public GameObject noteButtonPrefab;
    public GameObject closeItemButtonPrefab;
    public GameObject closeNotesButtonPrefab;
    public SoundSheet soundSheet;
    /// <summary>
    /// Passed unchanged to every soundSheet.Init call in the special item details.
    /// </summary>
    public Color[] colorCodes;
    public Sprite[] potentialNoteSprites;
    public Color lockedItemColor;
    public Material specialItemMaterial;

    public QuestDataDisplay questInfo;
    public GameObject goalInfo;
    public GameObject plainInfo;

    public TextMeshProUGUI plainInfoHeader;
    public TextMeshProUGUI plainInfoText;
    public TextMeshProUGUI goalDesc;

    public RectTransform questListContainer;
    public Button questListButton;
    public Button winconditionButton;
    public Button noteButton;
    public Button letterButton;
    public Button itemButton;
    public Sprite questListNormal;
    public Sprite questListPressed;

    public Sprite winconditionNormal;
    public Sprite winconditionPressed;

    public Sprite noteNormal;
    public Sprite notePressed;
    public Sprite letterNormal;
    public Sprite letterPressed;

    public Sprite itemNormal;
    public Sprite itemPressed;
    public TextMeshProUGUI pageName;

    /// <summary>
    /// Rewired player 0, fetched in Show and read every frame in Update.
    /// </summary>
    private Rewired.Player inputHandler;
    private Mode currentMode;

    /// <summary>
    /// Scroll target shared by Update, ScrollUp, ScrollDown and ScrollGamepad. Refresh points it at
    /// questRect for quests and at plainTextRect for notes and letters; goals and special items
    /// leave it as it was.
    /// </summary>
    public ScrollRect activeRect;

    public ScrollRect questRect;
    public ScrollRect plainTextRect;
    /// <summary>
    /// Normalized scroll units per second, scaled by Time.deltaTime in ScrollGamepad.
    /// </summary>
    private const float SCROLL_SPEED = 0.5f;

    /// <summary>
    /// Becomes true after the first special item build, so a fresh Material copy is only made on
    /// that build. Later builds set the shader float on whatever material the pooled image already
    /// carries.
    /// </summary>
    private bool materialApplied =false;

    /// <summary>
    /// Held shoulder buttons scroll only on the quest and letter pages. R1 passes -1, which raises
    /// the normalized y toward the top; R2 passes 1, which lowers it toward the bottom.
    /// </summary>
    private void Update()
    {
        if (currentMode == Mode.Quests || currentMode == Mode.Letters)
        {
            if (inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName()))
            {
                ScrollGamepad(-1);

            }
            else if (inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName()))
            {
                ScrollGamepad(1);
            }
        }
    }
    /// <summary>
    /// Both wrappers defer to Util with the current activeRect, so they scroll whichever page
    /// Refresh last selected.
    /// </summary>
    public void ScrollDown(float amount = 0.1f)
    {
        Util.ScrollDown(activeRect, amount);
    }

    public void ScrollUp(float amount = 0.1f)
    {
        Util.ScrollUp(activeRect, amount);
    }

    /// <summary>
    /// Normalized y runs from 1 at the top to 0 at the bottom and is clamped to that range. For
    /// example, y 0.5 with dir 1 and deltaTime 0.02 gives 0.5 - 0.5*0.02*1 = 0.49. The x component
    /// is always forced to 0.
    /// </summary>
    public void ScrollGamepad(float scrollDir)
    {
        float newY = activeRect.normalizedPosition.y - SCROLL_SPEED * Time.deltaTime * scrollDir;

        if (newY < 0f)
        {
            newY = 0f;
        }
        else if (newY > 1f)
        {
            newY = 1f;
        }

        activeRect.normalizedPosition = new Vector2(0f, newY);
    }

    /// <summary>
    /// Quests is the lowest value, so stepping up from it wraps to Notes, the highest real page.
    /// Any other mode is decremented and then rebuilt.
    /// </summary>
    public void MoveGameModeUp()
    {
        if (currentMode == Mode.Quests)
        {
            SetMode(Mode.Notes);
        }
        else
        {
            currentMode--;
            SetMode(currentMode);
        }
    }

    /// <summary>
    /// The mode is incremented first and then checked, so Notes (4) becomes Last (5) and wraps to
    /// Quests.
    /// </summary>
    public void MoveGameModeDown()
    {
        currentMode++;
        if (currentMode >= Mode.Last)
        {
            SetMode(Mode.Quests);
        }
        else
        {
            SetMode(currentMode);
        }
    }

    /// <summary>
    /// The selection indicator is shrunk to zero until the overlay's open callback restores it and
    /// re-syncs it with the menu. Refresh runs at once, so the page is built during the opening
    /// slide. It uses whatever currentMode was left from the last visit, which is Quests on first
    /// use.
    /// </summary>
    public void Show()
    {
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        inputHandler = Rewired.ReInput.players.GetPlayer(0);
        MenuManager.OpenWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500), delegate ()
        {
            menu.selectionIndicator.transform.localScale = Vector3.one;
            menu.RefreshIndicator();
        });
        Refresh();
    }

    /// <summary>
    /// All five tabs go back to their normal sprite and all three info panels are hidden. Refresh
    /// then presses exactly one tab, and each builder re-enables only the panel its selected entry
    /// needs.
    /// </summary>
    void ResetButtonStates()
    {
        winconditionButton.image.sprite = winconditionNormal;
        questListButton.image.sprite = questListNormal;
        noteButton.image.sprite = noteNormal;
        letterButton.image.sprite = letterNormal;
        itemButton.image.sprite = itemNormal;
        questInfo.gameObject.SetActive(false);
        goalInfo.gameObject.SetActive(false);
        plainInfo.gameObject.SetActive(false);
    }

    /// <summary>
    /// A value of -1 in either index means no selection is restored and no detail panel is filled.
    /// The sound sheet is hidden first, so only the special item details can bring it back. Buttons
    /// are cleared and children returned to the pool before building; otherwise stale buttons would
    /// stay registered with the menu next to the new ones.
    /// </summary>
    void Refresh(int forceYIndex = -1, int forceXIndex = -1)
    {
        soundSheet.gameObject.SetActive(false);
        menu.ClearButtons();
        Util.ReturnAllChildren(questListContainer);
        ResetButtonStates();
        switch (currentMode)
        {
            case Mode.Quests:
                pageName.text = TranslationHandler.Translate("quest_list");
                questListButton.image.sprite = questListPressed;
                activeRect = questRect;
                activeRect.normalizedPosition = new Vector2(0f, 1f);
                RefreshQuests(forceYIndex);
                break;

            case Mode.GameGoals:
                winconditionButton.image.sprite = winconditionPressed;
                pageName.text = TranslationHandler.Translate("goal_list");
                RefreshGoals(forceYIndex);
                break;

            case Mode.Notes:
                noteButton.image.sprite = notePressed;
                pageName.text = TranslationHandler.Translate("resource_list");
                activeRect = plainTextRect;
                activeRect.normalizedPosition = new Vector2(0f, 1f);
                RefreshNotes(forceYIndex, forceXIndex);
                break;

            case Mode.Letters:
                letterButton.image.sprite = letterPressed;
                pageName.text = TranslationHandler.Translate("letter_list");
                activeRect = plainTextRect;
                activeRect.normalizedPosition = new Vector2(0f, 1f);
                RefreshLetters(forceYIndex, forceXIndex);
                break;
            case Mode.SpecialItems:
                itemButton.image.sprite = itemPressed;
                pageName.text = TranslationHandler.Translate("special_item_list");
                RefreshSpecialItems(forceYIndex, forceXIndex);
                break;
        }
    }

    /// <summary>
    /// Only letters already marked read become buttons, and validMail keeps them in button order so
    /// that grid position row*4+column maps back to the letter. The loop runs one extra time to
    /// append the close button. For example, with 5 read letters the close button is buttonCount 5,
    /// placed at x = 50+1*64 = 114 and y = -40-64*1 = -104 in menu row 1.
    /// </summary>
    void RefreshLetters(int forceYIndex = -1, int forceXIndex = -1)
    {
        var mail = Profile.getInstance().activeSession.playerMail;
        List<Mail> validMail = new List<Mail>();
        int buttonCount = 0;
        for (int i = 0; i < mail.Count + 1; i++)
        {
            GameObject buttonGO = null;

            if (i < mail.Count)
            {
                if (mail[i].wasRead)
                {
                    buttonGO = IxnenexPoolManager.Create(letterButtonPrefab, Vector3.zero, Quaternion.identity);
                    buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = OnHoverLetter;
                    buttonGO.GetComponent<MultirowMenuButton>().buttonPressed = OnClickLetter;
                    buttonGO.GetComponent<MultirowMenuButton>().buttonSelected = OnHoverLetter;
                    validMail.Add(mail[i]);
                    buttonGO.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[mail[i].key].from_name);
                }
            }
            else
            {
                buttonGO = IxnenexPoolManager.Create(closeItemButtonPrefab, Vector3.zero, Quaternion.identity);
                buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = null;
                buttonGO.GetComponent<MultirowMenuButton>().buttonPressed = CloseMenu;
            }

            if (buttonGO != null)
            {
                buttonGO.transform.SetParent(questListContainer);
                buttonGO.transform.localScale = Vector3.one;
                (buttonGO.transform as RectTransform).anchoredPosition = new Vector2(50+(buttonCount % 4) * 64, -40 - 64 * (buttonCount / 4));
                menu.Add(buttonGO.GetComponent<Button>(), buttonCount / 4);
                buttonCount++;
            }
        }

        // The forced indices come from OnHoverLetter. Row 1, column 0 selects validMail[4], and
        // the sender's name and letter text are loaded through the LETTER_VARIANTS entry for that
        // key. The panel scroll then resets to the top.
        if (forceYIndex != -1 && forceXIndex != -1)
        {
            menu.SetY(forceYIndex);
            menu.SetX(forceXIndex);
            plainInfo.gameObject.SetActive(true);
            plainInfoText.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[validMail[forceYIndex * 4 + forceXIndex].key].text_key);
            plainInfoHeader.text = TranslationHandler.Translate(Mail.LETTER_VARIANTS[validMail[forceYIndex * 4 + forceXIndex].key].from_name);
            activeRect.normalizedPosition = new Vector2(0f, 1f);

        }
    }

    /// <summary>
    /// The Notes page lists the resource loader's default resources rather than session notes,
    /// skipping the three names tested below. Buttons are spaced 70 px apart in rows of 4. The
    /// close button is nudged 4 px lower through offset.
    /// </summary>
    void RefreshNotes(int forceYIndex = -1, int forceXIndex = -1)
    {
        var mail = Profile.getInstance().activeSession.playerNotes;
        List<ResourceLoader.Resource> resources = new List<ResourceLoader.Resource>();

        for (int i = 0; i < ResourceLoader.activeLoader.defaultResources.Length; i++)
        {

            string name = ResourceLoader.activeLoader.defaultResources[i].resourceName;
            if (name != "res_coal" && name != "res_scrap" && name != "res_paper")
            { 

                //if not straight up quest resources
                resources.Add(ResourceLoader.activeLoader.defaultResources[i]);
            }
        }

        int buttonCount = 0;
        for (int i = 0; i < resources.Count+1; i++)
        {
            var offset = 0;
            GameObject buttonGO = null;
            if (i < resources.Count)
            {
                buttonGO = IxnenexPoolManager.Create(noteButtonPrefab, Vector3.zero, Quaternion.identity);
                // Each resource button shows the resource icon with no label. Its second child
                // image is disabled, and the root image is sized to double its sprite's pixel
                // dimensions.
                buttonGO.GetComponentInChildren<Image>().sprite = resources[i].icon;

                buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = OnHoverLetter;
                buttonGO.GetComponent<MultirowMenuButton>().buttonPressed = OnClickLetter;
                buttonGO.GetComponent<MultirowMenuButton>().buttonSelected = OnHoverLetter;
                buttonGO.GetComponentInChildren<TextMeshProUGUI>().text = string.Empty;
                buttonGO.GetComponentsInChildren<Image>()[1].enabled = false;
                int index = (i + i / 2) % potentialNoteSprites.Length;
                buttonGO.GetComponent<Image>().rectTransform.sizeDelta = new Vector2(buttonGO.GetComponent<Image>().sprite.rect.width * 2, buttonGO.GetComponent<Image>().sprite.rect.height * 2);

            }
            else
            {
                offset = 4;
                buttonGO = IxnenexPoolManager.Create(closeItemButtonPrefab, Vector3.zero, Quaternion.identity);
                buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = null;
                buttonGO.GetComponent<MultirowMenuButton>().buttonPressed = CloseMenu;
            }


            if (buttonGO != null)
            {
                buttonGO.transform.SetParent(questListContainer);
                buttonGO.transform.localScale = Vector3.one;
                (buttonGO.transform as RectTransform).anchoredPosition = new Vector2(50+ (buttonCount % 4) * 70, -40 - 64 * (buttonCount / 4)-offset);
                menu.Add(buttonGO.GetComponent<Button>(), buttonCount / 4);
                buttonCount++;
            }
        }

        // The header is the translated resource name, and the body uses the same name with "_desc"
        // appended as the key. Both look up the resource at row*4+column in the filtered list.
        if (forceYIndex != -1 && forceXIndex != -1)
        {
            menu.SetY(forceYIndex);
            menu.SetX(forceXIndex);
            plainInfo.gameObject.SetActive(true);
            plainInfoText.text = TranslationHandler.Translate(resources[forceYIndex * 4 + forceXIndex].resourceName + "_desc");
            plainInfoHeader.text = TranslationHandler.Translate(resources[forceYIndex * 4 + forceXIndex].resourceName);

        }
    }

    /// <summary>
    /// One menu row is built per flag group, with columns 96 px apart and rows 92 px apart. A
    /// missing sprite hides the child image but still leaves a selectable button.
    /// </summary>
    void RefreshSpecialItems(int forceYIndex = -1, int forceXIndex = -1)
    {
        for (int i = 0; i < SPECIAL_ITEM_FLAGS.Length; i++)
        {
            for (int j = 0; j < SPECIAL_ITEM_FLAGS[i].Length; j++)
            {
                GameObject buttonGO = null;

                buttonGO = IxnenexPoolManager.Create(specialItemButtonPrefab, Vector3.zero, Quaternion.identity);
                buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = OnHoverLetter;
                buttonGO.GetComponent<MultirowMenuButton>().buttonPressed = OnClickLetter;
                buttonGO.GetComponent<MultirowMenuButton>().buttonSelected = OnHoverLetter;
                Sprite bgSprite = UILookup.instance.GetSpecialItemSprite(SPECIAL_ITEM_FLAGS[i][j]);
                Image spriteGO = buttonGO.GetComponentsInChildren<Image>()[1];

                // Items whose flag the session holds are drawn white with _OneColorStrength 0.
                // Others use lockedItemColor with _OneColorStrength 1.
                if (bgSprite == null)
                {
                    spriteGO.enabled = false;
                }
                else
                {
                    spriteGO.enabled = true;
                    spriteGO.sprite = bgSprite;

                    spriteGO.rectTransform.sizeDelta = new Vector2(spriteGO.sprite.rect.width * 2, spriteGO.sprite.rect.height * 2);
                    if(!materialApplied)
                      spriteGO.material = new Material(specialItemMaterial);

                    if (Profile.getInstance().activeSession.hasFlag(SPECIAL_ITEM_FLAGS[i][j]))
                    {
                        spriteGO.color = Color.white;
                        spriteGO.material.SetFloat("_OneColorStrength", 0);
                    }
                    else
                    {
                        spriteGO.color = lockedItemColor;
                        spriteGO.material.SetFloat("_OneColorStrength", 1);
                    }
                }

                buttonGO.transform.SetParent(questListContainer);
                buttonGO.transform.localScale = Vector3.one;
                (buttonGO.transform as RectTransform).anchoredPosition = new Vector2(50 + j * (64 + 32), -40 - (64 + 28) * i);
                menu.Add(buttonGO.GetComponent<Button>(), i);
            }

        }
        // The close button goes at the end of the last flag row. With the current table it sits at
        // column 2 of row 3: x = 50+2*96 = 242 and y = -40-92*3 = -316.
        GameObject closeButtonGO = IxnenexPoolManager.Create(closeItemButtonPrefab, Vector3.zero, Quaternion.identity);
        closeButtonGO.GetComponent<MultirowMenuButton>().buttonHovered = null;
        closeButtonGO.GetComponent<MultirowMenuButton>().buttonPressed = CloseMenu;
        closeButtonGO.transform.SetParent(questListContainer);
        closeButtonGO.transform.localScale = Vector3.one;
        (closeButtonGO.transform as RectTransform).anchoredPosition = new Vector2(50 + SPECIAL_ITEM_FLAGS[SPECIAL_ITEM_FLAGS.Length - 1].Length * (32 +64), -40 - (64 + 28) * (SPECIAL_ITEM_FLAGS.Length-1 ));
        menu.Add(closeButtonGO.GetComponent<Button>(), SPECIAL_ITEM_FLAGS.Length-1);
        materialApplied = true;

        // Details only appear when the session holds the hovered item's flag; otherwise generic
        // unknown-item text is shown. SA, SB and SC also open the sound sheet, each with its own
        // note sequence and sprite set. The matching AD, BD or CD flag passes false as the sheet's
        // active argument.
        if (forceYIndex != -1 && forceXIndex != -1)
        {
            menu.SetY(forceYIndex);
            menu.SetX(forceXIndex);
            plainInfo.gameObject.SetActive(true);
            if (Profile.getInstance().activeSession.hasFlag(SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex]))
            {
                plainInfoHeader.text = TranslationHandler.Translate(SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex]);
                plainInfoText.text = TranslationHandler.Translate(SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] + "_desc");
                // With AD held, extra translated text is appended after a space.
                if (SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] == "SA")
                {
                    bool sheetActive = true;
                    if(Profile.getInstance().activeSession.hasFlag("AD"))
                    {
                        plainInfoText.text += " " + (TranslationHandler.Translate("scroll_a_extra"));
                        sheetActive = false;
                    }
                    soundSheet.gameObject.SetActive(true);
                    soundSheet.Init(colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.HANDS), sheetActive, UILookup.instance.sheetSpriteGiants, soundSheet.DEFAULT_NOTE_POSITIONS, 0, 8, TranslationHandler.Translate("scroll_a_header"), new Vector2(185, -380));
                }
                else if (SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] == "SB")
                {
                    // With BD held, the extra text is appended. If G1, G2 and G3 are also held, a
                    // second extra line is added and the sheet switches from the STATUE_ONE
                    // sequence and three-statue sprite to STATUE_LAST with the fourth-statue
                    // sprite.
                    bool firstChime = true;
                    bool statuesActive = true;
                    if (Profile.getInstance().activeSession.hasFlag("BD"))
                    {
                        statuesActive = false;
                        plainInfoText.text += " " + (TranslationHandler.Translate("scroll_b_extra"));
                        Profile profile = Profile.getInstance();
                        if(profile.activeSession.hasFlag("G1")
                            && profile.activeSession.hasFlag("G2")
                            && profile.activeSession.hasFlag("G3"))
                        {
                            firstChime = false;
                            plainInfoText.text += " " + (TranslationHandler.Translate("scroll_b_extra_2"));
                        }
                    }
                    soundSheet.gameObject.SetActive(true);
                    if (firstChime)
                    {

                        soundSheet.Init(colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_ONE), statuesActive, UILookup.instance.sheetSpriteStatues3, new Vector2(140, -214), 12, 6, string.Empty, new Vector2(185, -380));
                    }
                    else
                    {
                        soundSheet.Init(colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.STATUE_LAST), statuesActive, UILookup.instance.sheetSpriteFourthStatue, new Vector2(140, -214), 12, 6, string.Empty, new Vector2(185, -380));
                    }
                }
                if (SPECIAL_ITEM_FLAGS[forceYIndex][forceXIndex] == "SC")
                {
                    bool sheetActive = true;
                    if (Profile.getInstance().activeSession.hasFlag("CD"))
                    {
                        sheetActive = false;
                    }
                    soundSheet.gameObject.SetActive(true);
                    soundSheet.Init(colorCodes, LocalMapScene.GetNoteSequence(LocalMapScene.NOTE_SEQUENCE_TYPE.BOTANICAL), sheetActive, UILookup.instance.sheetBotanical, new Vector2(110, -160), 0, 8, TranslationHandler.Translate("scroll_c_header"), new Vector2(185, -380));
                }
            }else
            {
                plainInfoHeader.text = TranslationHandler.Translate("special_item_unknown");
                plainInfoText.text = TranslationHandler.Translate("special_item_unknown_desc");
            }
        }
    }

    /// <summary>
    /// Only revealed win conditions get a row, and validGoalIndices maps each row back to its index
    /// in wincons. For example, revealed flags [true,false,true] give validGoalIndices [0,2] on
    /// rows 0 and 1, with the cancel entry on row 2. Rows start at y -100 and step 50 px down.
    /// </summary>
    void RefreshGoals(int forceYIndex = -1)
    {
        var wincons = Profile.getInstance().activeSession.GetWinconditionList();
        Debug.Log("win condition amount? " + wincons.Count);
        List<int> validGoalIndices = new List<int>();
        int buttonCount = 0;
        for (int i = 0; i < wincons.Count + 1; i++)
        {
            if ((i < wincons.Count && wincons[i].revealed) || i == wincons.Count)
            {
                if (i < wincons.Count)
                {
                    validGoalIndices.Add(i);
                }
                var buttonGO = IxnenexPoolManager.Create(questButtonPrefab, Vector3.zero, Quaternion.identity);
                buttonGO.transform.SetParent(questListContainer);
                buttonGO.transform.localScale = Vector3.one;
                (buttonGO.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - 50 * buttonCount);
                if (i < wincons.Count)
                {
                    if (wincons[i].triggered)
                    {
                        // Conditions already triggered are shown struck through with TextMeshPro
                        // rich-text tags.
                        buttonGO.GetComponentInChildren<TextMeshProUGUI>().text = "<s>" + wincons[i].GetName() + "</s>";
                    }
                    else
                    {
                        buttonGO.GetComponentInChildren<TextMeshProUGUI>().text = wincons[i].GetName();
                    }
                }
                else
                {
                    buttonGO.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("cancel_interaction");
                }
                buttonGO.GetComponent<MultirowMenuButton>().buttonPressed = OnClickGoal;
                if (i < wincons.Count)
                {
                    buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = OnHoverGoal;
                    buttonGO.GetComponent<MultirowMenuButton>().buttonSelected = OnHoverGoal;
                }
                else
                {
                    buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = null;
                    buttonGO.GetComponent<MultirowMenuButton>().buttonSelected = null;
                }
                menu.Add(buttonGO.GetComponent<Button>(), buttonCount);
                buttonCount++;
            }
        }

        if (forceYIndex != -1)
        {
            menu.SetY(forceYIndex);
        }


        // The row the menu now points at, forced or kept from before, shows its progress text. The
        // cancel row fails this test, so the goal panel stays hidden as ResetButtonStates left it.
        if (menu.GetYIndex() < validGoalIndices.Count)
        {
            goalInfo.gameObject.SetActive(true);
            goalDesc.text = wincons[validGoalIndices[menu.GetYIndex()]].getProgress(Profile.getInstance().activeSession);
        }
    }

    public void SwitchToQuests()
    {
        SetMode(Mode.Quests);
    }

    public void SwitchToGoals()
    {
        SetMode(Mode.GameGoals);
    }

    public void SwitchToNotes()
    {
        SetMode(Mode.Notes);
    }

    public void SwitchToLetters()
    {
        SetMode(Mode.Letters);
    }

    public void SwitchToItems()
    {
        SetMode(Mode.SpecialItems);
    }

    /// <summary>
    /// Every tab switch rebuilds with no forced selection.
    /// </summary>
    public void SetMode(Mode mode)
    {
        currentMode = mode;
        Refresh();
    }

    /// <summary>
    /// Every quest gets a row, with no reveal filter, plus a final cancel row at index
    /// questList.Count. Rows are 50 px apart starting at y -100.
    /// </summary>
    void RefreshQuests(int forceYIndex = -1)
    {
        var questList = Profile.getInstance().activeSession.questList;

        for (int i = 0; i < questList.Count + 1; i++)
        {
            var buttonGO = IxnenexPoolManager.Create(questButtonPrefab, Vector3.zero, Quaternion.identity);
            buttonGO.transform.SetParent(questListContainer);
            buttonGO.transform.localScale = Vector3.one;
            (buttonGO.transform as RectTransform).anchoredPosition = new Vector2(0, -100 - 50 * i);
            if (i < questList.Count)
            {
                buttonGO.GetComponentInChildren<TextMeshProUGUI>().text = questList[i].GetName();
            }
            else
            {
                buttonGO.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate("cancel_interaction");
            }

            // On quest rows, hover and select also use OnClickQuest, so moving the selection
            // rebuilds the page with that quest's details. On the cancel row, hover and select are
            // cleared, so only pressing it acts.
            buttonGO.GetComponent<MultirowMenuButton>().buttonPressed = OnClickQuest;
            if (i < questList.Count)
            {
                buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = OnClickQuest;
                buttonGO.GetComponent<MultirowMenuButton>().buttonSelected = OnClickQuest;
            }
            else
            {
                buttonGO.GetComponent<MultirowMenuButton>().buttonHovered = null;
                buttonGO.GetComponent<MultirowMenuButton>().buttonSelected = null;
            }
            menu.Add(buttonGO.GetComponent<Button>(), i);
        }

        if (forceYIndex != -1)
        {
            menu.SetY(forceYIndex);
        }

        // The detail panel shows the selected quest's name, description and rewards, and is hidden
        // when the cancel row is selected.
        if (menu.GetYIndex() < questList.Count)
        {
            questInfo.gameObject.SetActive(true);
            questInfo.Init(questList[menu.GetYIndex()].GetName(), questList[menu.GetYIndex()].GetDescription(), questList[menu.GetYIndex()].goldReward, questList[menu.GetYIndex()].ticketReward);
        }
        else
        {
            questInfo.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A row index at or past the quest count can only be the cancel row, so the menu closes. Any
    /// other row triggers a rebuild that forces that row's selection.
    /// </summary>
    public void OnClickQuest(int x, int y)
    {
        Debug.Log("Clicked?" + y + "Quest count?" + Profile.getInstance().activeSession.questList.Count);
        if (y >= Profile.getInstance().activeSession.questList.Count)
        {
            Close();
        }
        else
        {
            Refresh(y);
        }
    }

    /// <summary>
    /// Rebuilds the goals page with the hovered row kept selected, so the progress text follows the
    /// selection.
    /// </summary>
    public void OnHoverGoal(int x, int y)
    {
        if (y < Profile.getInstance().activeSession.GetWinconditionList().Count)
        {
            Refresh(y);
        }
    }

    /// <summary>
    /// Shared by the letter, notes and special item grids. The arguments are swapped because
    /// Refresh takes the row first and the column second.
    /// </summary>
    public void OnHoverLetter(int x, int y)
    {
        Refresh(y,x);
    }

    /// <summary>
    /// Clicking a grid entry does the same as hovering it.
    /// </summary>
    public void OnClickLetter(int x, int y)
    {
        OnHoverLetter(x, y);
    }

    public void CloseMenu(int x, int y)
    {
        Close();
    }

    /// <summary>
    /// The revealed list is rebuilt with the same filter as RefreshGoals, so a row index maps to
    /// the same win condition. The cancel row closes the menu. When the map's win condition is a
    /// MultipleConditions, the chosen underlying index becomes its selected condition and an
    /// "objrefresh" message is sent on the "objectives" channel; otherwise the click acts as a
    /// hover.
    /// </summary>
    public void OnClickGoal(int x, int y)
    {
        var wincons = Profile.getInstance().activeSession.GetWinconditionList();
        List<int> validGoalIndices = new List<int>();
        for (int i = 0; i < wincons.Count; i++)
        {
            if (wincons[i].revealed)
            {
                validGoalIndices.Add(i);
            }
        }

        if (y >= validGoalIndices.Count)
        {
            Close();
        }
        else
        {
            if (Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition != null)
            {
                if (Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition is MultipleConditions)
                {
                    MultipleConditions mc = Profile.getInstance().activeSession.currentMap.gamemodeSettings.wincondition as MultipleConditions;
                    mc.currentlySelectedConditionIndex = validGoalIndices[y];
                    SingletonTemplate<ObserverEngine>.instance.SendGameMessage("objectives", new ObserverEngine.ObserverMessage("objrefresh"));
                }
                else
                {
                    OnHoverGoal(x, y);
                }
            }
            else
            {
                OnHoverGoal(x, y);
            }
        }
    }

    /// <summary>
    /// Input is disabled and the indicator hidden before the overlay slides out to the same offset
    /// Show used. The close callback does nothing.
    /// </summary>
    public void Close()
    {
        soundSheet.gameObject.SetActive(false);
        Debug.Log("Trying to close");
        menu.interactable = false;
        menu.selectionIndicator.transform.localScale = Vector3.zero;
        MenuManager.CloseWithOverlay(gameObject, menu.gameObject, menu, new Vector2(0, -1500), delegate ()
        {
        });
    }
}
