/*
 * Lets the player pick mansion tiles from a scrollable palette, one mansion layer at a time.
 * SetStage picks the layer's tileset from MansionTileLoader and groups it by subGroupIndex into
 * tileGroups. Refresh then lays those groups out as headed sections of five-wide tile rows and
 * registers each button with the gamepad menu. Picking a tile or the eraser disables the menu and
 * hands control to MansionDisplay, which calls Refocus to give it back. Close uses a modal to buy
 * or discard unsaved changes, and CloseWithCallback finalizes the design and restores scene
 * controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using TMPro;
using Rewired;

public class MansionTileSelector : MonoBehaviour {
    public const int TILES_PER_ROW = 5;
    private const int Y_TILE_DISTANCE = 27;
    private const int GROUP_HEADER_HEIGHT = 44;
    private const float BASE_X = 0f;
    private const float ISLAND_X = 15f;
    private const float CITY_X = 31f;
    private const float CITY_DISTANCE_X = 147f;
    /// <summary>
    /// This is the sum of the section heights from the last Refresh, compared with baseHeight to
    /// size the scroll content.
    /// </summary>
    private float totalHeight;
    private MansionTileStruct.MansionLayer currentStage;
    public Image activePartTarget;
    public Button eraserButton;
    public Sprite eraserDown;
    public Sprite eraserUp;
    public Button[] modeButtons;
    public Image referenceImage;
    public Sprite[] sampleImages;
    
    /// <summary>
    /// basePos is the menu's anchored position as first seen by Show, and the menu slides in from
    /// and out to 250 left of it.
    /// </summary>
    private bool basePosSet = false;
    private Vector2 basePos = new Vector2();

    public TextMeshProUGUI header;
    public ResourceCostDisplays blockPriceHint;

    public RectTransform listContainer;
    public GamepadMultiRowMenu menu;
    public GameObject tileButtonPrefab;
    public GameObject sectionPrefab;

    /// <summary>
    /// This is true when the last Refresh produced more content than baseHeight, and AdjustElement
    /// only acts when it is set.
    /// </summary>
    private bool adjustable = false;

    /// <summary>
    /// Maps a subgroup key to its tiles (tile id to tile image) for the current layer, and each
    /// SetStage rebuilds it from scratch.
    /// </summary>
    public Dictionary<string, Dictionary<int, MansionTileImage>> tileGroups = new Dictionary<string, Dictionary<int, MansionTileImage>>();
    public Dictionary<int, MansionTileImage> currentSelectedTileset;

    const float SCROLL_SPEED = 0.5f;
    const float SCROLL_DELAY = 0.2f;

    public ScrollRect scrollableRect;
    public MansionCostsWindow mansionCostWindow;

    /// <summary>
    /// The visible height of the list, taken on the first OnEnable while it is still below 1 and
    /// kept after that.
    /// </summary>
    float baseHeight = 0f;

    private Player inputHandler;

    private MansionDisplay mansionDisplay;

    public void ShowMansionCosts() {
        this.mansionCostWindow.Show(this.mansionDisplay.mansionCosts, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, this.mansionDisplay.mansion.inventory);
    }

    private void OnEnable() {
        this.inputHandler = ReInput.players.GetPlayer(0);
        if(this.baseHeight < 1f) {
            this.baseHeight = this.listContainer.rect.height;
        }
    }

    public void Show(MansionDisplay _display, bool reset) {
        // Scene controls stay off until the close animation in CloseWithCallback finishes.
        LocalMapScene.instance.sceneControls.disableControls = true;
        this.activePartTarget.sprite = null;
        this.activePartTarget.rectTransform.sizeDelta = Vector2.zero;
        this.mansionDisplay = _display;
        this.mansionCostWindow.Show(this.mansionDisplay.mansionCosts, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, this.mansionDisplay.mansion.inventory);
        MusicHolder.instance.PlayButtonConfirm();

        // Only the first Show records basePos, so later calls reuse it even if the menu has moved
        // since.
        if(!this.basePosSet) {
            this.basePosSet = true;
            this.basePos = ((RectTransform)this.menu.transform).anchoredPosition;
        }

        // Without reset, the previous stage and tileset are kept, which relies on an earlier
        // SetStage having run.
        if(reset) {
            this.SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
        }
            
        // The indicator stays hidden at scale zero during the slide-in, and it returns only if the
        // layer has any tiles.
        this.menu.selectionIndicator.transform.localScale = Vector3.zero;

        MenuManager.OpenWithOverlay(this.gameObject, this.menu.gameObject, this.menu, basePos - new Vector2(250f, 0f), delegate () {
            if(this.currentSelectedTileset.Count > 0) {
                this.menu.selectionIndicator.transform.localScale = Vector3.one;
                this.menu.RefreshIndicator();

                //show costs
                this.mansionCostWindow.Show(null, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, this.mansionDisplay.mansion.inventory);
            }
        }, basePos, true, true, true);
        // This runs right away, so the list is built while the open animation is still playing.
        this.Refresh();
    }

    /// <summary>
    /// The layers run STRUCTURE_BASICS, FACADE_COLUMNS, STRUCTURE_FACADE, STRUCTURE_DECORATIONS,
    /// GROUND_DECOR. This steps one place toward STRUCTURE_BASICS, so STRUCTURE_FACADE goes to
    /// FACADE_COLUMNS, and it does nothing at that end.
    /// </summary>
    public void SwapModeUp() {
        if(currentStage != MansionTileStruct.MansionLayer.STRUCTURE_BASICS) {
            switch(currentStage) {
                case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
                break;
                case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
                break;
                case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
                SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
                break;
                case MansionTileStruct.MansionLayer.GROUND_DECOR:
                SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
                break;
            }
            Refresh();
        }
    }

    /// <summary>
    /// This mirrors SwapModeUp, moving one step toward GROUND_DECOR, and nothing changes from
    /// GROUND_DECOR.
    /// </summary>
    public void SwapModeDown() {
        if(currentStage != MansionTileStruct.MansionLayer.GROUND_DECOR) {
            switch(currentStage) {
                case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
                SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
                break;
                case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
                break;
                case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
                break;
                case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
                SetStage(MansionTileStruct.MansionLayer.GROUND_DECOR);
                break;
            }
            Refresh();
        }
    }

    public void SetStage(MansionTileStruct.MansionLayer newStage) {
        foreach(Button modeButton in this.modeButtons) {
            // Running tweens are killed first, so an unfinished slide to 60 can't override this
            // reset to 45 on the button that was selected before.
            DOTween.Kill(modeButton.transform as RectTransform, false);
            (modeButton.transform as RectTransform).anchoredPosition = new Vector2(45f, (modeButton.transform as RectTransform).anchoredPosition.y);
        }
        // This index picks both the mode button and the sample image, so modeButtons and
        // sampleImages each need at least five entries.
        int referenceButton = 0;
        this.currentStage = newStage;
        switch(newStage) {
            case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
            referenceButton = 0;
            this.currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.structTileImages;
            this.header.text = TranslationHandler.Translate("tab_structure");
            break;
            case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
            referenceButton = 3;
            this.currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.structureDecorTileImages;
            this.header.text = TranslationHandler.Translate("tab_decorations");
            break;
            case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
            referenceButton = 2;
            this.currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.facadeTileImages;
            this.header.text = TranslationHandler.Translate("tab_facade");
            break;
            case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
            referenceButton = 1;
            this.currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.columnTileImages;
            this.header.text = TranslationHandler.Translate("tab_columns");
            break;
            case MansionTileStruct.MansionLayer.GROUND_DECOR:
            referenceButton = 4;
            this.currentSelectedTileset = SingletonTemplate<MansionTileLoader>.instance.groundDecorImages;
            this.header.text = TranslationHandler.Translate("Ground and Roof Decor");
            break;
        }
        ((RectTransform)this.modeButtons[referenceButton].transform).DOAnchorPosX(60f, 0.4f);
        this.referenceImage.sprite = this.sampleImages[referenceButton];
        // A fresh dictionary keeps groups from the previous layer from mixing in. Each tile is
        // filed under its subGroupIndex and keeps its id as the key.
        this.tileGroups = new Dictionary<string, Dictionary<int, MansionTileImage>>();
        foreach(KeyValuePair<int, MansionTileImage> kvp in this.currentSelectedTileset) {
            if(!this.tileGroups.ContainsKey(kvp.Value.subGroupIndex)) {
                this.tileGroups.Add(kvp.Value.subGroupIndex, new Dictionary<int, MansionTileImage>());
            }
            // The ids come from the keys of a single dictionary, so Add never meets a repeated id
            // within a group.
            this.tileGroups[kvp.Value.subGroupIndex].Add(kvp.Key, kvp.Value);
        }
        // If the eraser was active, removal restarts for the new layer so it keeps applying there;
        // otherwise the eraser icon is shown raised.
        if(this.mansionDisplay.getCurrentCursorMode() == MansionDisplay.CURSOR_MODE.REMOVAL) {
            this.mansionDisplay.StartRemoval(this.currentStage, new Util.VoidCallback(this.Refocus), new Util.VoidCallback(this.ShowMansionCosts));
            this.eraserButton.image.sprite = this.eraserDown;
        } else {
            this.eraserButton.image.sprite = this.eraserUp;
        }
    }

    public void HideOverlay() {
        FadeUtil.FadeOutBg(this.gameObject, 0.25f, 0f, 0f, null);
    }

    /// <summary>
    /// Each SwitchTo method makes the menu the open one, then sets its layer and rebuilds the list.
    /// </summary>
    public void SwitchToStructureSelection() {
        MenuManager.AttemptOpen(this.menu, true);
        this.SetStage(MansionTileStruct.MansionLayer.STRUCTURE_BASICS);
        this.Refresh();
    }

    public void SwitchToFacadeSelection() {
        MenuManager.AttemptOpen(this.menu, true);
        this.SetStage(MansionTileStruct.MansionLayer.STRUCTURE_FACADE);
        this.Refresh();
    }

    public void SwitchToStructureDecorSelection() {
        MenuManager.AttemptOpen(this.menu, true);
        this.SetStage(MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS);
        this.Refresh();
    }

    public void SwitchToStairColumnSelection() {
        MenuManager.AttemptOpen(this.menu, true);
        this.SetStage(MansionTileStruct.MansionLayer.FACADE_COLUMNS);
        this.Refresh();
    }

    public void SwitchToGroundDecorSelection() {
        MenuManager.AttemptOpen(this.menu, true);
        this.SetStage(MansionTileStruct.MansionLayer.GROUND_DECOR);
        this.Refresh();
    }

    public void Close() {
        this.Close(null);
    }
    
    /// <summary>
    /// With no changes the menu closes at once and callback runs afterwards. With changes a modal
    /// decides, and callback isn't passed on in those branches.
    /// </summary>
    public void Close(Util.VoidCallback callback) {
        if(this.mansionDisplay.HasMadeChanges()) {
            //confirm purchase
            this.mansionCostWindow.Show(this.mansionDisplay.mansionCosts, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, this.mansionDisplay.mansion.inventory);
            // If affordable, "yes" pays from the session resources, ship container and mansion
            // inventory and then approves the redesign, while "no" discards it; either way the
            // menu closes.
            if(this.mansionDisplay.CanAfford(Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, this.mansionDisplay.mansion.inventory)) {
                ModalMenu.currentMenu.Show(TranslationHandler.Translate("mansion_changed_confirm_purchase"), TranslationHandler.Translate("mansion_yes"), TranslationHandler.Translate("mansion_no"), delegate () {
                    this.mansionDisplay.Purchase(Profile.getInstance().activeSession.resources, Profile.getInstance().activeSession.getPlayerShip().mainShipContainer, this.mansionDisplay.mansion.inventory);
                    this.mansionDisplay.ApproveRedesign();
                    this.CloseWithCallback(null);
                }, delegate () {
                    this.mansionDisplay.CancelRedesign();
                    this.CloseWithCallback(null);
                }, true);
            } else {
                // If not affordable, the go-back option has no action and leaves the editor open,
                // while discard cancels the redesign and closes.
                ModalMenu.currentMenu.Show(TranslationHandler.Translate("mansion_not_enough_resources"), TranslationHandler.Translate("mansion_go_back"), TranslationHandler.Translate("mansion_discard"), null, delegate () {
                    this.mansionDisplay.CancelRedesign();
                    this.CloseWithCallback(null);
                }, true);
            }
        } else {
            this.CloseWithCallback(callback);
        }
    }

    public void CloseWithCallback(Util.VoidCallback callback) {
        // The design is finalized and the cost window hidden before the slide-out begins.
        this.mansionDisplay.FinalizeDesign();

        this.mansionCostWindow.Hide();

        MenuManager.CloseWithOverlay(this.gameObject, this.menu.gameObject, this.menu, basePos - new Vector2(250f, 0f), delegate () {
            // Scene controls come back only when the close animation ends, and then callback runs
            // if one was given.
            LocalMapScene.instance.sceneControls.disableControls = false;
            if(callback != null) {
                callback();
            }
        }, 0.33f, true, true);
    }

    private void Update() {
        // Holding R1 scrolls toward the top and R2 toward the bottom, and R1 wins when both are
        // held.
        if(this.menu.interactable) {
            if(this.inputHandler.GetButton(PlayerInputAxes.GetR1SpecialName())) {
                this.ScrollGamepad(-1.0f);
            }
            else if(this.inputHandler.GetButton(PlayerInputAxes.GetR2SpecialName())) {
                this.ScrollGamepad(1.0f);
            }
        }
    }

    public void ScrollDown(float amount = 0.1f) {
        // Normalized y runs from 0 at the bottom to 1 at the top, and it is clamped: from 0.05,
        // ScrollDown() lands on 0 rather than -0.05. x is set to 0 each time.
        this.scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Max(0f, this.scrollableRect.normalizedPosition.y - amount));
    }

    public void ScrollUp(float amount = 0.1f) {
        this.scrollableRect.normalizedPosition = new Vector2(0f, Mathf.Min(1f, this.scrollableRect.normalizedPosition.y + amount));
    }

    private Vector2 getLinepos(int lineIdx) {
        return new Vector2(0f, -30 * lineIdx - 1);
    }

    private void Refresh() {
        // The indicator lives inside listContainer, and parking it on this object first keeps it
        // from being returned along with the pooled children.
        this.menu.selectionIndicator.transform.SetParent(this.transform);
        Util.ReturnAllChildren(this.listContainer);
        this.menu.selectionIndicator.transform.SetParent(this.listContainer);
        this.totalHeight = 0f;
        this.menu.ClearButtons(false, false);
        GameSession gs = Profile.getInstance().activeSession;
        // tile is the slot index across the whole list, padded so that each group and each newLine
        // start at a multiple of five. line counts finished rows across all groups, and group
        // counts the sections placed so far.
        int tile = 0;
        int group = 0;
        int line = 0;
        foreach(KeyValuePair<string, Dictionary<int, MansionTileImage>> kvp in this.tileGroups) {
            // The number of rows this group takes up, used for its section height.
            int lines = 0;
            GameObject gObj = IxnenexPoolManager.Create(this.sectionPrefab, Vector3.zero, Quaternion.identity);
            gObj.GetComponentInChildren<TextMeshProUGUI>().text = TranslationHandler.Translate(kvp.Key);
            gObj.transform.SetParent(this.listContainer);
            gObj.transform.localScale = Vector3.one;
            RectTransform rt = gObj.transform as RectTransform;
            rt.anchoredPosition = new Vector2(0f, -(line + group) * MansionTileSelector.Y_TILE_DISTANCE - MansionTileSelector.GROUP_HEADER_HEIGHT * (group));

            foreach(KeyValuePair<int, MansionTileImage> tilePair in kvp.Value) {
                GameObject tileButt = IxnenexPoolManager.Create(this.tileButtonPrefab, Vector3.zero, Quaternion.identity);
                tileButt.transform.SetParent(this.listContainer);
                tileButt.transform.localScale = Vector3.one;
                tileButt.GetComponent<Image>().sprite = tilePair.Value.tileSprite;
                RectTransform tileRect = tileButt.transform as RectTransform;
                // Columns are 36 apart starting at 25. y follows the header formula plus one more
                // header height, so the second group's first row in that example sits at -169.
                tileRect.anchoredPosition = new Vector2(25 + 36 * (tile % MansionTileSelector.TILES_PER_ROW), -(line + group) * MansionTileSelector.Y_TILE_DISTANCE - MansionTileSelector.GROUP_HEADER_HEIGHT * (group + 1));
                Button butt = tileButt.GetComponent<Button>();
                // The menu row is the slot index divided by five, which matches the layout because
                // tile is padded to row starts.
                this.menu.Add(butt, tile / TILES_PER_ROW);
                tile++;
                // After the increment, a remainder of 1 means the tile went into column 0, so the
                // group gains a row. A remainder of 0 means it filled column 4, so line advances;
                // for example, slot 4 makes tile 5 and line goes to 1.
                if((tile % TILES_PER_ROW) == 1 || tilePair.Value.newLine) {
                    lines++;
                }
                if((tile % TILES_PER_ROW) == 0 || tilePair.Value.newLine) {
                    line++;
                }
                int localtile = tile;
                // A new click event replaces any listeners a pooled button kept from an earlier
                // Refresh, and the handler captures this tile's key and sprite.
                Button.ButtonClickedEvent bce = new Button.ButtonClickedEvent();
                bce.AddListener(delegate () {
                    this.menu.MenuDisable(true);
                    this.HideOverlay();
                    this.eraserButton.image.sprite = this.eraserUp;
                    // Refocus and ShowMansionCosts are passed for MansionDisplay to call back
                    // while and after this tile is placed.
                    this.mansionDisplay.StartDesign(tilePair.Key, tilePair.Value.tileSprite, this.currentStage, new Util.VoidCallback(this.Refocus), new Util.VoidCallback(this.ShowMansionCosts));
                });
                butt.onClick = bce;
                EventTrigger ett = butt.GetComponent<EventTrigger>();
               
                Util.VoidCallback cb = delegate () {
                    this.blockPriceHint.Init(TranslationHandler.Translate("mansion_block_cost"), tilePair.Value.costs);
                    this.ShowPart(tilePair.Value.tileSprite);
                };

                // Triggers are cleared for the same reason as onClick, so select and hover show
                // only this tile's cost and preview.
                ett.triggers.Clear();

                Util.AddEventTriggerListener(ett, EventTriggerType.Select, cb);
                Util.AddEventTriggerListener(ett, EventTriggerType.PointerEnter, cb);
                if(tilePair.Value.newLine) {
                    // A newLine tile closes its row: tile jumps to the next multiple of five above
                    // it, so the next tile starts in column 0.
                    tile += MansionTileSelector.TILES_PER_ROW - tile % MansionTileSelector.TILES_PER_ROW;
                }
            }

            // The section height covers the header, the rows and 14 of padding, so the 7-tile
            // group gives 44 + 2*27 + 14 = 112.
            rt.sizeDelta = new Vector2(rt.sizeDelta.x, MansionTileSelector.GROUP_HEADER_HEIGHT + lines * MansionTileSelector.Y_TILE_DISTANCE + 14);
            this.totalHeight += rt.sizeDelta.y;
            group++;
            // A partly filled last row is padded out, so for 7 tiles tile becomes 10 and line goes
            // from 1 to 2.
            if((tile % MansionTileSelector.TILES_PER_ROW) != 0) {
                tile += MansionTileSelector.TILES_PER_ROW - tile % MansionTileSelector.TILES_PER_ROW;
                line++;
            }
        }

        // Only the overflow past the visible height is added, so a 600 total against 400 gives
        // 200. Content that fits sets 0 and turns AdjustElement off.
        if(this.totalHeight > this.baseHeight) {
            this.adjustable = true;
            this.listContainer.sizeDelta = new Vector2(this.listContainer.sizeDelta.x, this.totalHeight - this.baseHeight);
        } else {
            this.adjustable = false;
            this.listContainer.sizeDelta = new Vector2(this.listContainer.sizeDelta.x, 0f);
        }
        // Each rebuild starts scrolled to the top.
        this.scrollableRect.normalizedPosition = new Vector2(0, 1);
        //trying to fix the indicator survival
        this.menu.selectionIndicator.transform.SetAsLastSibling();
    }

    public void ScrollGamepad(float scrollDir) {
        // Moves half the full range per second of scaled time, so crossing the whole list takes
        // two seconds. A scrollDir of -1 moves toward the top, and the result is clamped to 0
        // through 1.
        float newScroll = this.scrollableRect.normalizedPosition.y - MansionTileSelector.SCROLL_SPEED * Time.deltaTime * scrollDir;
        if(newScroll < 0) {
            newScroll = 0;
        } else if(newScroll > 1) {
            newScroll = 1;
        }
        this.scrollableRect.normalizedPosition = new Vector2(0f, newScroll);
    }

    /// <summary>
    /// MansionDisplay calls this after a design or removal step; it re-enables the menu, takes
    /// focus again and fades the overlay back to 0.5.
    /// </summary>
    public void Refocus() {
        this.eraserButton.image.sprite = this.eraserUp;
        this.menu.MenuEnable(true);
        MenuManager.AttemptOpen(this.menu, true);
        FadeUtil.FadeOutBg(this.gameObject, 0.25f, 0.5f, 0f, null);
    }

    public void AdjustElement() {
        if(this.adjustable) {
            this.menu.ScrollwithButtonPress(this.scrollableRect, this.listContainer);
        }
    }

    public void EnableDeleteMode() {
        // If removal is already running with design enabled, nothing happens, so a second press
        // doesn't restart it.
        if(!(this.mansionDisplay.designEnabled && this.mansionDisplay.getCurrentCursorMode() == MansionDisplay.CURSOR_MODE.REMOVAL)) {
            this.eraserButton.image.sprite = this.eraserDown;
            this.menu.MenuDisable(true);
            this.HideOverlay();
            this.mansionDisplay.StartRemoval(this.currentStage, new Util.VoidCallback(this.Refocus), new Util.VoidCallback(this.ShowMansionCosts));
        }
    }

    public void ShowPart(Sprite sprite) {
        this.activePartTarget.sprite = sprite;
        // The preview starts at 3x size. While either side, doubled, exceeds 100 (a side over 50),
        // it drops to 2x once and then keeps halving. A 16x16 sprite stays at 48x48, 20x10 goes
        // from 60x30 to 40x20, and 60x30 goes 180x90, 120x60, 60x30, 30x15. Each side ends at 50
        // or less.
        float rectX = sprite.rect.width * 3;
        float rectY = sprite.rect.height * 3;
        bool doubled = false;
        while(rectX * 2 > 100 || rectY * 2 > 100) {
            //large enough to split?
            if(!doubled) {
                rectX = sprite.rect.width * 2;
                rectY = sprite.rect.height * 2;
                doubled = true;
            } else {
                //too big still
                rectX /= 2f;
                rectY /= 2f;
            }
        }
        this.activePartTarget.rectTransform.sizeDelta = new Vector2(rectX, rectY);
        this.activePartTarget.preserveAspect = true;
    }
}
