/*
 * Draws the mansion on the island and lets the player add or remove tiles on five stacked layers,
 * one tile rectangle at a time. Awake binds to the active session's mansion and builds one editing
 * record per layer, holding its saved tile map, its working copy, its occupancy grid, a container
 * and a sort order. Refresh lays out the purchased body parts and rebuilds every layer's grid and
 * sprites from its working map. StartDesign and StartRemoval turn on editing, and Update then
 * sends mouse or gamepad input to HandleBuildMode or HandleRemoveMode. Those preview a dragged
 * rectangle and, on release, write into the active layer's working map, which drives
 * CalculateCosts. ApproveRedesign commits the working maps into the mansion, CancelRedesign
 * restores the saved ones, and FinalizeDesign tears down the edit UI.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Creates and manages the display of the Mansion on the Island Scene.
/// In edit mode allows the player to modify the mansion.
/// </summary>
public class MansionDisplay : MonoBehaviour, ObserverEngine.ObserverListener
{
    // What channel do Mansion messages come from?
    public const string MANSION_CHANNEL = "mansion_updates";
    /// <summary>
    /// Receive redraws on any message arriving on MANSION_CHANNEL and never compares the message
    /// with this name.
    /// </summary>
    public const string MANSION_EXPAND_MSG = "mansion_expanded";
    // Prefab for the surfaces of the mansion
    public GameObject[] mansionPartPrefabs;

    // The button to interact with the Mansion
    public GameObject interactionButton;
    // The display deals with two parts (to the left and right of the interaction point)
    public GameObject rightPart;
    /// <summary>
    /// Anchor for the repeated body parts: Refresh places part i at this object's x plus 28 plus i
    /// * PART_LENGTH_PX.
    /// </summary>
    public GameObject leftPart;
    /// <summary>
    /// Holds the pooled body-part objects, and Refresh returns all of them to the pool before
    /// laying the parts out again.
    /// </summary>
    public GameObject partContainer;
    // The sprite to display when the player is marking area for sprite deletion
    public Sprite deletionSprite;
    
    /// <summary>
    /// Each layer's container receives that layer's drawn tile sprites, and FillTiles empties it
    /// before redrawing.
    /// </summary>
    public GameObject structureContainer;
    public GameObject structureDecorContainer;
    public GameObject facadeContainer;
    public GameObject columnContainter;
    public GameObject groundDecorContainer;
    /// <summary>
    /// Holds the border, the red selection lines and the preview sprites. Its world position is
    /// added to the tile origin in Recalc, so moving it shifts the whole tile grid.
    /// </summary>
    public GameObject emptyTileUIContainer;
    // Single pixel sprite used to draw the border and selection lines
    public GameObject pixelPrefab;
    // Show this instead of the emptyTile sprite when using ExtractAndContinue to draw new tiles
    public GameObject drawnSpritePrefab;
    // The cursor that highlights spaces which the user is unable to modify
    // We use a sprite for ease
    public SpriteRenderer spriteCursor;
    /// <summary>
    /// Layer that previews and edits act on. ResetActiveArrays sets it, and Refresh(false) in Awake
    /// already points it at editingLayers[0], because currentStage still holds its default value
    /// then.
    /// </summary>
    MansionLayerEditingStruct activeEditingLayer = null;
    // What tiles were added
    List<GameObject> potentialSprites = new List<GameObject>();
    /// <summary>
    /// CalculateCosts sets this to true, and only FinalizeDesign sets it back to false.
    /// </summary>
    public bool madeChanges = false;
    /// <summary>
    /// Summed costs of the pending edit, keyed by resource id. The entries come from every layer's
    /// additions and are rebuilt on each CalculateCosts.
    /// </summary>
    public Dictionary<string, ResourceCostHint.ResourceCostRecord> mansionCosts = new Dictionary<string, ResourceCostHint.ResourceCostRecord>();

    /// <summary>
    /// Edit state for one mansion layer. preEditTileCoordinates is the mansion's own dictionary and
    /// currentTiles is a private copy that edits change. tileFill is a column-major occupancy grid
    /// in which each cell holds EMPTY_TILE_KEY or the key of the tile whose sprite covers it.
    /// </summary>
    class MansionLayerEditingStruct
    {
        /// <summary>
        /// Both dictionaries map a position key (x * VERTICAL_TILE_AMOUNT + y) to an index into
        /// spriteDictionary.
        /// </summary>
        public Dictionary<int, int> preEditTileCoordinates;
        public Dictionary<int, int> currentTiles;
        /// <summary>
        /// Indexed as tileFill[column][row]: 16 columns per bought part and VERTICAL_TILE_AMOUNT
        /// rows.
        /// </summary>
        public int[][] tileFill;
        public Dictionary<int, MansionTileImage> spriteDictionary;
        MansionTileStruct mansion;
        public Transform container;
        public int sortingOrder;
        int layerIndex;
        public MansionLayerEditingStruct(int _layerIndex, Dictionary<int, MansionTileImage> _activeSpriteLookupDictionary, MansionTileStruct _mansion, Transform _targetContainer, int _sortingOrder)
        {
            layerIndex = _layerIndex;
            mansion = _mansion;
            // This stores a reference to the mansion's dictionary, not a copy, so the baseline is
            // whatever the mansion currently holds for this layer.
            preEditTileCoordinates = mansion.layerTiles[layerIndex];
            // The working copy lets edits be previewed and costed without touching the saved map
            // until ApplyChanges.
            currentTiles = new Dictionary<int, int>(preEditTileCoordinates);
            spriteDictionary = _activeSpriteLookupDictionary;
            container = _targetContainer;
            sortingOrder = _sortingOrder;
            ClearFill();
        }

        public void ClearFill()
        {
            // A part is PART_LENGTH_PX / TILE_SIZE_PX = 16 cells wide, so 3 bought parts give 48
            // columns by 40 rows. The grid has to be rebuilt whenever partsBought changes, and
            // Refresh(true) does that.
            tileFill = new int[16 * mansion.partsBought][];
            for (int i = 0; i < tileFill.Length; i++)
            {
                tileFill[i] = new int[MansionDisplay.VERTICAL_TILE_AMOUNT];
                for (int j = 0; j < tileFill[i].Length; j++)
                {
                    tileFill[i][j] = EMPTY_TILE_KEY;
                }
            }
        }
        public void ApplyChanges()
        {
            // Stores a fresh copy in the mansion, makes it the new baseline and starts a new
            // working copy. Later cost calculations then compare against the committed state only.
            mansion.layerTiles[layerIndex] = new Dictionary<int, int>(currentTiles);
            preEditTileCoordinates = mansion.layerTiles[layerIndex];
            currentTiles = new Dictionary<int, int>(preEditTileCoordinates);
        }
        public void RevertChanges()
        {
            // Only the working map is reset here; tileFill keeps the edited occupancy until a
            // Refresh(true) rebuilds it, as CancelRedesign does.
            currentTiles = new Dictionary<int, int>(preEditTileCoordinates);
        }
    }
    Rewired.Player inputHandler = null;
    /// <summary>
    /// A real key is x * 40 + y and so is never negative, which keeps -1 free to mean an empty
    /// cell.
    /// </summary>
    const int EMPTY_TILE_KEY = -1;
    // The information about the user's Mansion
    public MansionTileStruct mansion = null;

    /// <summary>
    /// One tile cell is TILE_SIZE_PX world units on a side. Sprite pixel sizes are divided by this
    /// to get a footprint in cells, so an 8×4 px sprite covers 4×2 cells.
    /// </summary>
    public const int TILE_SIZE_PX = 2;
    public const int PART_LENGTH_PX = 32;
    /// <summary>
    /// Vertical offset of the body parts from this object's y position.
    /// </summary>
    public const float MID_PART_Y = -8.5f;

    /// <summary>
    /// Camera position that Update slides toward while editing.
    /// </summary>
    Vector3 targetPos;

    public enum CURSOR_MODE { ADDITION, REMOVAL }

    // Is the player allowed to edit?
    public bool designEnabled = false;
    // Marked positions on the mansion
    public int xStart;
    /// <summary>
    /// xStart/yStart is the cell where the current drag began and xCurrent/yCurrent is the latest
    /// end cell, both in tile-grid coordinates.
    /// </summary>
    public int yStart;
    public int xCurrent;
    public int yCurrent;
    /// <summary>
    /// Gamepad cursor cell, kept between 0 and width-1 and between 0 and 39 by
    /// HandleGamepadNavigation.
    /// </summary>
    public int xGamepad;
    public int yGamepad;
    // The tile that is being focused on, and its sprite
    int tileIndex;
    /// <summary>
    /// tileIndex above is the spriteDictionary key that FinalizePendingSprites writes into
    /// currentTiles for every placed tile.
    /// </summary>
    Sprite tileSprite;

    // What should be done after we're done with finetuning the stuff
    Util.VoidCallback stopCallback = null;
    /// <summary>
    /// True once the border lines are drawn. FinalizeDesign clears it so that the next
    /// SwitchToStage draws them again.
    /// </summary>
    bool uiInitialized = false;
    // What to do if prices were changed 
    Util.VoidCallback calculateCb = null;

    // Called to start design for the specified tile
    public void StartRemoval(MansionTileStruct.MansionLayer newDesignStage, Util.VoidCallback _doneCallback, Util.VoidCallback calculateCallback)
    {
        // Set default placements
        xGamepad = xCurrent;
        // The gamepad cursor starts where the last drag ended instead of jumping to a corner.
        yGamepad = yCurrent;
        calculateCb = calculateCallback;
        // In removal mode the cursor sprite is replaced by deletionSprite the first frame
        // HandleRemoveMode is idle over the mansion.
        currentCursorMode = CURSOR_MODE.REMOVAL;

        interactionButton.gameObject.SetActive(false);
        designEnabled = true;
        // Aiming the camera at itself means Update does not slide it until the cursor strays
        // toward a screen edge.
        targetPos = Camera.main.transform.position;
        spriteCursor.color = new Color(1f, 0.2f, 0.2f, 0.75f);
        // DELETION_ORDER (9999) puts the cursor above every layer's sort order.
        spriteCursor.sortingOrder = DELETION_ORDER;
        stopCallback = _doneCallback;

        // Draws the border if needed and selects the layer that edits will change.
        SwitchToStage(newDesignStage);
    }

    // Called to start design for the specified tile
    public void StartDesign(int _tileIdx, Sprite _tileSprite, MansionTileStruct.MansionLayer newDesignStage, Util.VoidCallback _doneCallback, Util.VoidCallback calculateCallback)
    {
        // Same setup as StartRemoval, but in addition mode with the chosen tile sprite as the
        // cursor.
        targetPos = Camera.main.transform.position;
        // Set default placements
        xGamepad = xCurrent;
        yGamepad = yCurrent;
        calculateCb = calculateCallback;
        currentCursorMode = CURSOR_MODE.ADDITION;

        interactionButton.gameObject.SetActive(false);
        designEnabled = true;
        // The cursor sprite's pixel size sets the footprint used for snapping, previews and
        // placement, so every tile in a drag has this sprite's size.
        spriteCursor.sprite = _tileSprite;
        spriteCursor.color = placementColor;
        spriteCursor.sortingOrder = DELETION_ORDER;
        // This key is stored into the working map for each tile placed, and CalculateCosts looks
        // it up again in spriteDictionary for prices.
        tileIndex = _tileIdx;
        tileSprite = _tileSprite;
        stopCallback = _doneCallback;

        SwitchToStage(newDesignStage);
    }

    // Called when the player has confirmed the change to the mansion
    public void ApproveRedesign()
    {
        // All five layers are committed together, not only the active one, so edits made on
        // several stages in one session are saved at once.
        for (int i = 0; i < editingLayers.Length; i++)
        {
            editingLayers[i].ApplyChanges();
        }
        // Rebuilds grids and sprites from the maps that were just committed.
        Refresh(true);
    }
    /// <summary>
    /// Discards the working edits on every layer.
    /// </summary>
    public void CancelRedesign()
    {
        for (int i = 0; i < editingLayers.Length; i++)
        {
            // After the revert, Refresh(true) below rebuilds each tileFill from the restored maps,
            // because RevertChanges leaves the grids as they were.
            editingLayers[i].RevertChanges();
        }
        Refresh(true);
    }

    public bool HasMadeChanges()
    {
        return madeChanges;
    }

    /// <summary>
    /// Leaves editing and hands control to stopCallback. The mode is left in place, so another
    /// Start call re-enters editing.
    /// </summary>
    public void GoBackToTileChoice()
    {
        designEnabled = false;
        if (stopCallback != null)
        {
            stopCallback();
        }
    }

    // Called when the immediate object for design isn't needed any more
    public void FinalizeDesign()
    {
        // Ends the session: shows the interaction button again, hides the cursor, returns the edit
        // UI to the pool and drops pending costs and the change flag.
        interactionButton.gameObject.SetActive(true);
        designEnabled = false;
        spriteCursor.gameObject.SetActive(false);
        // Clear the UI
        Util.ReturnAllChildren(emptyTileUIContainer.transform);
        // Lets the next SwitchToStage redraw the border that was just returned to the pool.
        uiInitialized = false;
        mansionCosts.Clear();
        madeChanges = false;
    }

    public void ResetActiveArrays(MansionTileStruct.MansionLayer stage)
    {
        // The stage's integer value is used as the layer index, so it must match the order Awake
        // fills editingLayers: structure, structure decor, facade, columns, ground decor.
        activeEditingLayer = editingLayers[(int)stage];
    }

    // What are we doing with this display at the moment?
    CURSOR_MODE currentCursorMode = CURSOR_MODE.ADDITION;
    /// <summary>
    /// Default value until a Start call or SwitchToStage sets it, and it selects the rules used in
    /// canPlaceArea and canPlaceTile.
    /// </summary>
    MansionTileStruct.MansionLayer currentStage;

    /// <summary>
    /// Five slots, one per layer, all filled in Awake before anything reads them.
    /// </summary>
    MansionLayerEditingStruct[] editingLayers = new MansionLayerEditingStruct[5];
    // Called when we should switch to editing the specified stage of the mansion
    public void SwitchToStage(MansionTileStruct.MansionLayer newStage) 
    {
        currentStage = newStage;
        // The border is drawn once per design session, not on each stage switch.
        if (!uiInitialized)
        {
            FillStructureUI();
        }
        ResetActiveArrays(newStage);
    }

    // Converts tile coordinates to the key used in the tile dictionaries
    private int getArrayIdx(int tx, int ty)
    {
        // Column-major key: cell (3, 5) gives 3 * 40 + 5 = 125, and getXFromIdx/getYFromIdx
        // recover 3 and 5. This only round-trips while ty is between 0 and 39.
        return tx * VERTICAL_TILE_AMOUNT + ty;
    }

	/// <summary>
	/// 40 rows of TILE_SIZE_PX units make the 80-unit height used for the borders in
	/// FillStructureUI.
	/// </summary>
	const int VERTICAL_TILE_AMOUNT = 40;

	// The tiles' array coordinates on the mansion representation
    Vector2 topLeft;
    /// <summary>
    /// topLeft.x is the grid's left edge in world space and bottomRight.y its bottom edge; these
    /// two values are the origin for all tile coordinates.
    /// </summary>
    Vector2 bottomRight;

    // The sorting orders of different parts of the mansion
    public const int STRUCTURE_SORTER_ORDER = 100;
    public const int STRUCTURE_DECOR_SORTER_ORDER = 500;
    public const int FACADE_SORTER_ORDER = 1000;
    public const int STAIR_SORTER_ORDER = 1500;
    public const int GROUND_DECOR_ORDER = 2000;
    /// <summary>
    /// Sort orders rise from structure to ground decor, so later layers draw over earlier ones and
    /// DELETION_ORDER sits over all of them.
    /// </summary>
    public const int DELETION_ORDER = 9999;

    // How far can the cursor be from the display
    const float ALLOWED_CURSOR_DIFFERENCE = 125f;

    // Was the button pressed down? (We need to know this for changes in mouse / gamepad controls)
    private bool btnDown;
    /// <summary>
    /// Wait in unscaled seconds before a held stick moves the gamepad cursor another cell.
    /// </summary>
    const float GAMEPAD_MOVE_DELAY = 0.044f;
    /// <summary>
    /// Per-axis countdowns, so horizontal and vertical repeat timing run on their own.
    /// </summary>
    float lastMoveDelayX = 0f;
    float lastMoveDelayY = 0f;

    // Called when the mansion changes its scale
    public void Recalc()
    {
        // Worked example with the container at (0,0) and 2 parts bought: topLeft = (6, 17.5 + 80)
        // = (6, 97.5) and bottomRight = (6 + 64, 17.5) = (70, 17.5).
        topLeft = new Vector2(GetTileZeroX() + emptyTileUIContainer.transform.position.x, GetTileZeroY() + emptyTileUIContainer.transform.position.y + VERTICAL_TILE_AMOUNT * TILE_SIZE_PX);
        // The right edge grows by PART_LENGTH_PX for each bought part, matching the grid width of
        // 16 cells per part.
        bottomRight = new Vector2(GetTileZeroX() + emptyTileUIContainer.transform.position.x + PART_LENGTH_PX * mansion.partsBought, GetTileZeroY() + emptyTileUIContainer.transform.position.y);
        // A full refresh is needed here because the grid width and the tile positions both depend
        // on the corners just computed.
        Refresh(true);
    }
    /// <summary>
    /// Local x offset of tile column 0 inside emptyTileUIContainer.
    /// </summary>
    public float GetTileZeroX()
    {
        return 6f;
    }
    public float GetTileZeroY()
    {
        return 17.5f;
    }
    /// <summary>
    /// Start runs after Awake, so mansion is already bound when Recalc reads partsBought.
    /// </summary>
    private void Start()
    {
        // Tile sprites first appear here: Refresh(false) in Awake drew only the body parts, and
        // tile placement needs the corners that Recalc sets.
        Recalc();
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // Binds to the session's current island, whose first tile is read as the mansion record.
        GameSession session = Profile.getInstance().activeSession;
        inputHandler = Rewired.ReInput.players.GetPlayer(0);
        // The cast uses as, so a first tile of another type leaves mansion null, and the layer
        // constructors below then fail when they read its layerTiles.
        mansion = (session.currentMap.islands[session.islandId].tiles[0] as MansionTileStruct);
        // Each layer pairs its tile-image lookup from MansionTileLoader with a container and a
        // sort order, and its index must match the stage value ResetActiveArrays uses.
        editingLayers[0] = new MansionLayerEditingStruct(0, SingletonTemplate<MansionTileLoader>.instance.structTileImages, mansion, structureContainer.transform, STRUCTURE_SORTER_ORDER);
        editingLayers[1] = new MansionLayerEditingStruct(1, SingletonTemplate<MansionTileLoader>.instance.structureDecorTileImages, mansion, structureDecorContainer.transform, STRUCTURE_DECOR_SORTER_ORDER);
        editingLayers[2] = new MansionLayerEditingStruct(2, SingletonTemplate<MansionTileLoader>.instance.facadeTileImages, mansion, facadeContainer.transform, FACADE_SORTER_ORDER);
        editingLayers[3] = new MansionLayerEditingStruct(3, SingletonTemplate<MansionTileLoader>.instance.columnTileImages, mansion, columnContainter.transform, STAIR_SORTER_ORDER);
        editingLayers[4] = new MansionLayerEditingStruct(4, SingletonTemplate<MansionTileLoader>.instance.groundDecorImages, mansion, groundDecorContainer.transform, GROUND_DECOR_ORDER);
        // Refresh(false) lays out body parts only; topLeft and bottomRight are still zero here, so
        // tiles wait for Recalc in Start.
        Refresh(false);
        // Subscribes so that outside changes to the mansion trigger Receive and a full redraw.
        SingletonTemplate<ObserverEngine>.instance.AddListener(MANSION_CHANNEL, this);
    }

    // Refresh the mansion's graphics (adapting for changed scaling)
	// Called
	// When we have changed the design of the mansion
	// When we're choosing the correct scale and want to see the scaled parts
    private void Refresh(bool refreshStructure)
    {
        // Returns the previous body parts to the pool before rebuilding them, so repeated
        // refreshes do not stack duplicates.
        Util.ReturnAllChildren(partContainer.transform);
        int type = 0;
        for (int i = 0; i < mansion.partsBought; i++)
        {
            // Picks a prefab index per part. Parts 0 to 8 get 0,1,2, 2,1,0, 3,1,2; from part 9 on,
            // case 0 gives i itself, wrapped by the modulo below.
            switch ((i / 3) % 3)
            {
                // 0 -> s1 m1 s2
                case 0:
                    // For parts 0 to 2 this is 0 to 2; from part 9 on it is the raw index, and the
                    // modulo on the prefab array brings it back into range.
                    type = i;
                    break;
                // 1 -> s2 m1 s1
                case 1:
                    // Reverses the first three: i = 3, 4, 5 gives 2, 1, 0.
                    type = 2 - (i % 3);
                    break;
                // 2 -> s3 s1 m1 s3 s2 m1  
                default:
                    // For parts 6 to 8, i % 3 gives 0, 1, 2, which maps to types 3, 1, 2.
                    if (i % 3 == 0)
                    {
                        type = 3;
                    }
                    else if (i % 3 == 1)
                    {
                        type = 1;
                    }
                    else
                    {
                        type = 2;
                    }
                    break;
            }
            // Create parts that make our display
            GameObject go = IxnenexPoolManager.Create(mansionPartPrefabs[type % mansionPartPrefabs.Length], new Vector2(leftPart.transform.position.x - GetTileZeroX() + 28f + i * PART_LENGTH_PX, MID_PART_Y), Quaternion.identity);
            go.transform.SetParent(partContainer.transform);
            // Final placement: part i starts 28 units right of leftPart plus i part widths, at
            // MID_PART_Y below this object.
            go.transform.position = new Vector3(leftPart.transform.position.x + 28f + i * PART_LENGTH_PX, transform.position.y + MID_PART_Y, transform.position.z);
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            // Later parts get higher orders, so each overlaps the one before it.
            sr.sortingOrder = i + 1;
        }
        // The right end cap goes just past the last part: with 3 parts that is leftPart.x + 28 +
        // 96.
        rightPart.transform.position = new Vector3(leftPart.transform.position.x + 28f + mansion.partsBought * PART_LENGTH_PX, rightPart.transform.position.y, rightPart.transform.position.z);
        // partsBought + 2 keeps the end cap above every body part, whose orders run from 1 to
        // partsBought.
        rightPart.GetComponent<SpriteRenderer>().sortingOrder = mansion.partsBought + 2;
        // Body parts are always rebuilt, but tile layers are rebuilt only when requested.
        if (refreshStructure)
        {
            for (int i = 0; i < editingLayers.Length; i++)
            {
				// The grid must be cleared first, because FillTiles skips any tile whose origin
				// cell is already marked. Clearing also resizes the grid to the current part
				// count.
				editingLayers[i].ClearFill ();
                FillTiles(editingLayers[i]);
            }
        }
        // Keeps the active layer pointing at the current stage after a rebuild.
        ResetActiveArrays(currentStage);
    }

	// Given the position in the list, convert the index from the array to the actual position
	public int getXFromIdx(int index) {
		// Inverse of getArrayIdx for the column: key 125 gives 3.
		return index / VERTICAL_TILE_AMOUNT;
	}

	// Given the position in the list, convert the index from the array to the actual position
	public int getYFromIdx(int index) {
		// Inverse of getArrayIdx for the row: key 125 gives 5.
		return index % VERTICAL_TILE_AMOUNT;
	}

    // Place Tiles given mansion description
    private void FillTiles(MansionLayerEditingStruct mansionLayer)
    {
        // Redraws one layer from its working map and marks every cell each tile covers in
        // tileFill.
        Util.ReturnAllChildren(mansionLayer.container);
        foreach (KeyValuePair<int, int> savedTile in mansionLayer.currentTiles)
        {
            int tX = getXFromIdx(savedTile.Key);
            int tY = getYFromIdx(savedTile.Key);
            // A saved tile whose origin cell is already covered by an earlier tile in the
            // dictionary's enumeration is not drawn and does not claim cells.
            if (mansionLayer.tileFill[tX][tY] == EMPTY_TILE_KEY)
            {
                // The stored value must be a key in spriteDictionary; a missing key makes the
                // Dictionary indexer throw KeyNotFoundException.
                Sprite tSprite = mansionLayer.spriteDictionary[savedTile.Value].tileSprite;
                GameObject go = null;
                // Images with their own prefab use it; the rest share drawnSpritePrefab.
                if (mansionLayer.spriteDictionary[savedTile.Value].hasPrefab)
                {
                    go = IxnenexPoolManager.Create(mansionLayer.spriteDictionary[savedTile.Value].alternativePrefab, Vector3.zero, Quaternion.identity);
                }
                else
                {
                    go = IxnenexPoolManager.Create(drawnSpritePrefab, Vector3.zero, Quaternion.identity);
                }
                go.transform.localScale = Vector3.one;
                go.transform.SetParent(mansionLayer.container);
                SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                sr.sprite = tSprite;
                sr.sortingLayerName = "Buildings";
                sr.sortingOrder = mansionLayer.sortingOrder;
                sr.color = Color.white;
                // The sprite's pixel size centres it over its full footprint rather than only its
                // origin cell.
                go.transform.position = getTilePos(tX, tY, Mathf.RoundToInt(sr.sprite.rect.width), Mathf.RoundToInt(sr.sprite.rect.height));
                // Example: an 8×4 px sprite at (tX, tY) covers 4×2 cells, and all eight cells get
                // savedTile.Key. The footprint must fit inside the grid or the write indexes past
                // the array.
                int tileWidth = Mathf.RoundToInt(sr.sprite.rect.width / TILE_SIZE_PX);
                int tileHeight = Mathf.RoundToInt(sr.sprite.rect.height / TILE_SIZE_PX);
                for (int i = 0; i < tileWidth; i++)
                {
                    for (int j = 0; j < tileHeight; j++)
                    {
                        mansionLayer.tileFill[tX + i][tY + j] = savedTile.Key;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws the white grid border from four pooled one-unit pixel sprites, placed at edge
    /// midpoints and scaled to the edge lengths.
    /// </summary>
    private void FillStructureUI()
    {
        // Bottom border
        GameObject go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        // The bottom edge is centred at 6 + 16 * parts, halfway along its 32 * parts width.
        go.transform.localPosition = new Vector3(GetTileZeroX() + 16 * mansion.partsBought, GetTileZeroY());
        go.transform.localScale = new Vector3(MansionDisplay.PART_LENGTH_PX * mansion.partsBought, 1f);
        go.GetComponent<SpriteRenderer>().color = Color.white;
        go.GetComponent<SpriteRenderer>().sortingOrder = 0;

        // Top border
        go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        // The top edge is 80 units up, which is 40 rows of TILE_SIZE_PX.
        go.transform.localPosition = new Vector3(GetTileZeroX() + 16 * mansion.partsBought, GetTileZeroY() + 80f);
        go.transform.localScale = new Vector3(MansionDisplay.PART_LENGTH_PX * mansion.partsBought, 1f);
        go.GetComponent<SpriteRenderer>().color = Color.white;
        go.GetComponent<SpriteRenderer>().sortingOrder = 0;

        // Left border
        go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        // The left edge is centred 40 units up, half of the 80-unit grid height.
        go.transform.localPosition = new Vector3(GetTileZeroX(), GetTileZeroY() + 40f);
        go.transform.localScale = new Vector3(1f, 80f);
        go.GetComponent<SpriteRenderer>().color = Color.white;
        go.GetComponent<SpriteRenderer>().sortingOrder = 0;

        // Right border
        go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        // The right edge sits at the grid's full width of PART_LENGTH_PX per part.
        go.transform.localPosition = new Vector3(GetTileZeroX() + PART_LENGTH_PX * mansion.partsBought, GetTileZeroY() + 40f);
        go.transform.localScale = new Vector3(1f, 80f);
        go.GetComponent<SpriteRenderer>().color = Color.white;
        go.GetComponent<SpriteRenderer>().sortingOrder = 0;
        uiInitialized = true;
    }
    
    /// <summary>
    /// Returns the four red selection lines to the pool so that each redraw of the rectangle starts
    /// clean.
    /// </summary>
    private void ClearDeletionLines()
    {
        for (int i = 0; i < deleteTiles.Count; i++)
        {
            IxnenexPoolManager.Return(deleteTiles[i]);
        }
        deleteTiles.Clear();
    }
    /// <summary>
    /// The red selection lines currently shown, kept so that ClearDeletionLines can return exactly
    /// these.
    /// </summary>
    List<GameObject> deleteTiles = new List<GameObject>();
    // Called when we're tracing the area for deletion: prints the lines that we've drawn
    private void FillDeleteSelectorUI(int xFrom, int yFrom, int xTo, int yTo)
    {
        // Corners are ordered first so the widths computed below come out in the expected
        // direction.
        Util.SortTwo(ref xFrom, ref xTo);
        Util.SortTwo(ref yFrom, ref yTo);
        ClearDeletionLines();
        GameObject go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        // Both corners are the centres of single cells (2×2 px), so the outline runs from the
        // centre of the first cell to the centre of the last.
        Vector2 p1 = (Vector2)getTilePos(xFrom, yFrom, TILE_SIZE_PX, TILE_SIZE_PX);
        Vector2 p2 = (Vector2)getTilePos(xTo, yTo, TILE_SIZE_PX, TILE_SIZE_PX);
        // Example: columns 0 to 4 give px = 4 * 2 = 8 units between cell centres.
        float px = Mathf.Abs(p1.x - p2.x);
        float py = Mathf.Abs(p1.y - p2.y);

        // Top line
        go.transform.position = new Vector3(p1.x + px / 2, p1.y);
        go.transform.localScale = new Vector3(px, 1f);
        go.GetComponent<SpriteRenderer>().color = Color.red;
        go.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
        deleteTiles.Add(go);
        // Bottom line
        go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        go.transform.position = new Vector3(p1.x + px / 2, p2.y);
        go.transform.localScale = new Vector3(px, 1f);
        go.GetComponent<SpriteRenderer>().color = Color.red;
        go.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
        deleteTiles.Add(go);
        // Left line
        go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        go.transform.position = new Vector3(p1.x, p1.y + py / 2);
        go.transform.localScale = new Vector3(1f, py);
        go.GetComponent<SpriteRenderer>().color = Color.red;
        go.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
        deleteTiles.Add(go);
        // Right line
        go = IxnenexPoolManager.Create(pixelPrefab, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(emptyTileUIContainer.transform);
        go.transform.position = new Vector3(p2.x, p1.y + py / 2);
        go.transform.localScale = new Vector3(1f, py);
        go.GetComponent<SpriteRenderer>().color = Color.red;
        go.GetComponent<SpriteRenderer>().sortingOrder = DELETION_ORDER;
        deleteTiles.Add(go);
        uiInitialized = true;
    }

    public CURSOR_MODE getCurrentCursorMode()
    {
        return currentCursorMode;
    }

    // Convert a world x position to a tile column, aligned to the tile width
    private int getTileX(float x, int tileWidth)
    {
		// Converts a world x to a column and snaps it down to a multiple of the footprint width.
		// With x 13 units right of the edge and an 8 px sprite, the floor of 13/2 is 6, the
		// footprint is 4 cells, and 6 - 6 % 4 gives 4.
		int tX = Mathf.FloorToInt((x - topLeft.x)/TILE_SIZE_PX);
        // tileWidth must be at least TILE_SIZE_PX; otherwise the divisor is 0 and the modulo
        // throws DivideByZeroException.
        tX -= tX % (tileWidth / TILE_SIZE_PX);
		return tX;

    }

    private int getTileY(float y, int tileHeight)
    {
		// Same as getTileX, but rows are counted upward from the grid's bottom edge.
		int tY = Mathf.FloorToInt((y - (bottomRight.y))/TILE_SIZE_PX);
        tY -= tY % (tileHeight / TILE_SIZE_PX);
		return tY;
    }

    public Vector3 getTilePos(int tx, int ty, int tileWidth, int tileHeight)
    {
        // Centres a sprite of the given pixel size over cell (tx, ty). With integer division the
        // half-size drops .5, so tx=4, ty=3 and an 8×4 sprite give (topLeft.x + 12, bottomRight.y
        // + 8).
        return new Vector3(topLeft.x + tx * TILE_SIZE_PX + tileWidth / 2, bottomRight.y + ty * TILE_SIZE_PX + tileHeight / 2);
    }

    // Blot the mansion's tiles in to form a square: all tiles that will fit are coloured one colour, all that don't are coloured another.
    public bool PopulateSelectedTiles(int xFrom, int yFrom, int xTo, int yTo)
    {
        // Each call redraws the whole preview, so the previous preview sprites are returned first.
        CancelPendingSprites();
        int txFrom = xFrom;
        if (xFrom > xTo)
        {
            xFrom = xTo;
            xTo = txFrom;
        }
        int tyFrom = yFrom;
        if (yFrom > yTo)
        {
            yFrom = yTo;
            yTo = tyFrom;
        }

        // Tile sizes here are in cells: rect pixels / TILE_SIZE_PX.
        int tileWidth = Mathf.RoundToInt(spriteCursor.sprite.rect.width) / TILE_SIZE_PX;
        int tileHeight = Mathf.RoundToInt(spriteCursor.sprite.rect.height) / TILE_SIZE_PX;
        // Previews use the active layer's sort order, so they sit at the same depth as the tiles
        // they would become.
        int tilePlacementOrder = activeEditingLayer.sortingOrder;
        // The area rule is checked once for the whole rectangle, and the result tints every
        // preview alike.
        bool canPlace = canPlaceArea(xFrom, yFrom, xTo, yTo);
        // Steps by the footprint, so previews tile the rectangle: columns 0 to 5 with a 4-cell
        // sprite place origins at 0 and 4.
        for (int i = xFrom; i <= xTo; i += tileWidth)
        {
            for (int j = yFrom; j <= yTo; j += tileHeight)
            {
                // The per-tile rule decides whether a preview appears at a spot; the area rule
                // only chooses its colour.
                if (canPlaceTile(i, j, tileWidth, tileHeight, activeEditingLayer.tileFill))
                {
                    GameObject go = IxnenexPoolManager.Create(drawnSpritePrefab, Vector3.zero, Quaternion.identity);
                    go.transform.localScale = Vector3.one;
                    go.transform.SetParent(emptyTileUIContainer.transform);
                    SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                    sr.sprite = spriteCursor.sprite;
                    sr.sortingOrder = tilePlacementOrder;
                    if (canPlace)
                    {
                        sr.color = placementApprovedColor;
                    } else
                    {
                        sr.color = placementDeniedColor;
                    }
                    go.transform.position = getTilePos(i, j, Mathf.RoundToInt(sr.sprite.rect.width), Mathf.RoundToInt(sr.sprite.rect.height));
                    // Previews stay tracked until CancelPendingSprites returns them to the pool.
                    potentialSprites.Add(go);
                }
            }
        }
        // The caller tints the cursor from this area result.
        return canPlace;
    }

    // Put the deletion UI
    // Add a red tinted copy of each tile that will be removed
    public void MarkTilesForDeletion(int xFrom, int yFrom, int xTo, int yTo)
    {
        // Removal previews are rebuilt from scratch on every change of the rectangle.
        CancelPendingSprites();
        Util.SortTwo(ref xFrom, ref xTo);
        Util.SortTwo(ref yFrom, ref yTo);

        // The red outline is drawn before the tiles inside it are tinted.
        FillDeleteSelectorUI(xFrom, yFrom, xTo, yTo);
        int tilePlacementOrder = activeEditingLayer.sortingOrder;

        // Tile keys already shown, so a tile covering many selected cells gets only one red copy.
        List<int> traceables = new List<int>();
        for (int i = xFrom; i <= xTo; i++)
        {
            for (int j = yFrom; j <= yTo; j++)
            {
                // Any covered cell names the tile that owns it, even when the tile's origin lies
                // outside the rectangle.
                if (activeEditingLayer.tileFill[i][j] != EMPTY_TILE_KEY)
                {
                    if (!traceables.Contains(activeEditingLayer.tileFill[i][j]))
                    {
                        // The copy is drawn at the owning tile's origin, so the whole tile shows
                        // red, not just the selected cells.
                        int txIdx = getXFromIdx(activeEditingLayer.tileFill[i][j]);
                        int tyIdx = getYFromIdx(activeEditingLayer.tileFill[i][j]);
                        // Lookup chain: cell, then the owning tile key, then the image index in
                        // currentTiles, then the sprite.
                        Sprite tSprite = activeEditingLayer.spriteDictionary[(activeEditingLayer.currentTiles[activeEditingLayer.tileFill[i][j]])].tileSprite;
                        // This replaces the cursor sprite with each marked tile's sprite; the last
                        // one stays until HandleRemoveMode's idle branch restores deletionSprite.
                        spriteCursor.sprite = tSprite;
                        GameObject go = IxnenexPoolManager.Create(drawnSpritePrefab, Vector3.zero, Quaternion.identity);
                        go.transform.localScale = Vector3.one;
                        go.transform.SetParent(emptyTileUIContainer.transform);
                        SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
                        sr.sprite = spriteCursor.sprite;
                        sr.sortingOrder = tilePlacementOrder;
                        sr.color = new Color(0.8f, 0.1f, 0.1f, 0.5f);
                        go.transform.position = getTilePos(txIdx, tyIdx, Mathf.RoundToInt(sr.sprite.rect.width), Mathf.RoundToInt(sr.sprite.rect.height));
                        potentialSprites.Add(go);
                        traceables.Add(activeEditingLayer.tileFill[i][j]);
                    }
                }
            }
        }
    }

	// Is the position on the mansion
	public bool tileSelected(Vector2 mousePos)
    {
        // Inclusive bounds test; y grows upward, so topLeft.y is the upper limit and bottomRight.y
        // the lower.
        return mousePos.x >= topLeft.x && mousePos.y <= topLeft.y && mousePos.x <= bottomRight.x && mousePos.y >= bottomRight.y;
    }

    /// <summary>
    /// Moves the gamepad cursor one cell per push. Each axis has a 0.33 dead zone and its own
    /// repeat delay, and stays within the grid.
    /// </summary>
    private void HandleGamepadNavigation()
    {
        float vMovement = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
        float hMovement = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());

        // Unscaled time keeps cursor repeat steady whatever the game's time scale is.
        if (lastMoveDelayY > 0f)
        {
            lastMoveDelayY -= Time.unscaledDeltaTime;
        }
        if (lastMoveDelayX > 0f)
        {
            lastMoveDelayX -= Time.unscaledDeltaTime;
        }

        // A push beyond the dead zone moves at once if the countdown has run out, then waits
        // GAMEPAD_MOVE_DELAY before repeating.
        if (Mathf.Abs(vMovement) > 0.33f)
        {
            if (lastMoveDelayY <= 0f)
            {
                if (vMovement > 0f)
                {
                    if (yGamepad < VERTICAL_TILE_AMOUNT - 1)
                    {
                        yGamepad++;
                    }
                }
                else
                {
                    if (yGamepad > 0)
                    {
                        yGamepad--;
                    }
                }
                lastMoveDelayY = GAMEPAD_MOVE_DELAY;
            }
        }
        else
        {
            // Letting the stick go clears the countdown, so the next push moves immediately.
            lastMoveDelayY = 0f;
        }

        if (Mathf.Abs(hMovement) > 0.33f)
        {
            if (lastMoveDelayX <= 0f)
            {
                if (hMovement > 0f)
                {
                    // The horizontal limit follows the number of bought parts, at 16 cells per
                    // part.
                    if (xGamepad < GetWidthInTiles() - 1)
                    {
                        xGamepad++;
                    }
                }
                else
                {
                    if (xGamepad > 0)
                    {
                        xGamepad--;
                    }
                }
                lastMoveDelayX = GAMEPAD_MOVE_DELAY;
            }
        }
        else
        {
            lastMoveDelayX = 0f;
        }
    }
    // Process user input
    public void Update()
    {
        // Input is handled only between a Start call and GoBackToTileChoice or FinalizeDesign.
        if (designEnabled)
        {
            // The world-space pointer is computed even on gamepad, because tileSelected still
            // reads it.
            Vector2 mousePos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
            // The gamepad cursor is moved first, so this frame's mode handler sees the updated
            // cell.
            if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.GAMEPAD)
            {
                HandleGamepadNavigation();
            }
            switch (currentCursorMode)
            {
                case CURSOR_MODE.ADDITION:
                    HandleBuildMode(mousePos);
                    break;
                case CURSOR_MODE.REMOVAL:
                    HandleRemoveMode(mousePos);
                    break;
            }
            // Make sure that the cursor is always close to the mansion
            if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
            {
                // With a mouse, pointing into the left quarter or the right tenth of the screen
                // aims the camera at the cursor's x, keeping its y and z.
                if (inputHandler.controllers.Mouse.screenPosition.x < Screen.width / 4 ||
                    inputHandler.controllers.Mouse.screenPosition.x > (Screen.width * 9)/10f)
                {
                    targetPos = new Vector3(spriteCursor.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
                }
            }
            else
            {
                // On gamepad, the camera is re-aimed once the cursor is more than 125 units away
                // horizontally.
                if ( Mathf.Abs(spriteCursor.transform.position.x - Camera.main.transform.position.x) > ALLOWED_CURSOR_DIFFERENCE)
                {
                    targetPos = new Vector3(spriteCursor.transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z);
                }
            }
            // Targets within 5 units are ignored. A mouse pointer within 50 units of screen centre
            // cancels the slide by re-aiming the target at the camera itself.
            if (Vector2.Distance (targetPos, Camera.main.transform.position) > 5f) {
                // Slide the camera
                if (SingletonTemplate<ControllerEngine>.instance.activeControllerType[0] == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD &&
                    Mathf.Abs(Camera.main.ScreenToWorldPoint(Input.mousePosition).x - Camera.main.transform.position.x) < 50f)
                {
                    targetPos = Camera.main.transform.position;
                } else {
                    // Moves at 50 units per second times the player's scroll sensitivity, scaled
                    // by frame time.
                    Camera.main.transform.position = Vector3.MoveTowards (Camera.main.transform.position, targetPos, 50 * Profile.getInstance ().settings.islandScrollSensitivity * Time.deltaTime);
                }
            }
        }
    }

    // Called when the player is deleting the sprite: handle the input from the mouse or controller, calculate what should be removed
    public void HandleRemoveMode(Vector2 mousePos)
    {
        // Removal runs as idle (cursor follows the pointer), pressed (btnDown true, rectangle
        // marked) and released (the marked tiles are removed).
        ControllerEngine.CONTROL_TYPE cType = SingletonTemplate<ControllerEngine>.instance.activeControllerType[0];
        // A right click or cancel during a drag drops only the selection; the early return stops
        // the same cancel from also leaving to tile choice below.
        if (btnDown)
        {
            if (Input.GetMouseButtonDown(1) || inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
            {
                ClearDeletionLines();
                CancelPendingSprites();
                btnDown = false;
                return;
            }
        }
        // Cancel with no drag active returns to tile choice.
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            GoBackToTileChoice();
        }
        else
        {
            // On release after a press, the end cell is updated once more and then committed.
            if (Input.GetMouseButtonUp(0) || (inputHandler.GetButtonUp(PlayerInputAxes.GetConfirmButtonName(0))))
            {
                if (btnDown)
                {
                    // Starts from the gamepad cell and switches to the snapped pointer cell when a
                    // mouse points at the mansion.
                    int tX = xGamepad;
                    int tY = yGamepad;
                    if (cType == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
                    {
                        if (tileSelected(mousePos))
                        {
                            tX = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
                            tY = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));
                        }
                    }
                    // The rectangle is re-marked only if the end cell moved, so the previews about
                    // to fade match the final rectangle.
                    if (cType == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
                    {
                        if (tX != xCurrent || tY != yCurrent)
                        {
                            xCurrent = tX;
                            yCurrent = tY;
                            MarkTilesForDeletion(xStart, yStart, xCurrent, yCurrent);
                        }
                    }

                    // Commits the last recorded end cell even when the release happens off the
                    // mansion.
                    FinalizeDeletedSprites(xStart, yStart, xCurrent, yCurrent);
                    btnDown = false;
                    return;
                }

            }
            // Press and hold count only over the mansion or on gamepad; otherwise the cursor is
            // hidden.
            if (cType == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
            {
                // A press starts a one-cell rectangle at the pointer.
                if (Input.GetMouseButtonDown(0) || inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
                {
                    int tX = xGamepad;
                    int tY = yGamepad;

                    if (cType == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
                    {
                        tX = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
                        tY = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));
                    }

                    // Start and end are the same, so the first mark covers only the tile under the
                    // pointer.
                    xStart = tX;
                    yStart = tY;
                    xCurrent = xStart;
                    yCurrent = yStart;
                    btnDown = true;
					MarkTilesForDeletion(xStart, yStart, xCurrent, yCurrent);
                } 
                else if ((inputHandler.GetButton(PlayerInputAxes.GetConfirmButtonName(0)) || Input.GetMouseButton(0)) && btnDown)
                {
                    // While held, the rectangle's far corner follows the pointer or the gamepad
                    // cell.
                    int tX = xGamepad;
                    int tY = yGamepad;
                    if (cType == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
                    {
                        tX = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
                        tY = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));
                    }

                    // The marks are redrawn only when the end cell changes, not on every frame.
                    if (tX != xCurrent || tY != yCurrent)
                    {
                        // The cursor is placed using deletionSprite's size, whatever sprite it
                        // currently shows.
                        spriteCursor.transform.position = getTilePos(tX, tY, Mathf.RoundToInt(deletionSprite.rect.width), Mathf.RoundToInt(deletionSprite.rect.height));
                        xCurrent = tX;
                        yCurrent = tY;
                        MarkTilesForDeletion(xStart, yStart, xCurrent, yCurrent);
                    }
                } else
                {
                    // Idle: the deletion sprite is restored and follows the pointer or the gamepad
                    // cell.
                    spriteCursor.sprite = deletionSprite;
                    int tX = xGamepad;
                    int tY = yGamepad;
                    if (cType == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
                    {
                        tX = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
                        tY = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));
                    }
                    // Shown again here because the branch below hides it while the pointer is off
                    // the mansion.
                    spriteCursor.gameObject.SetActive(true);
                    spriteCursor.transform.position = getTilePos(tX, tY, Mathf.RoundToInt(deletionSprite.rect.width), Mathf.RoundToInt(deletionSprite.rect.height));
                }
            }
            else
            {
                // The pointer left the mansion with a mouse, so the cursor is hidden.
                spriteCursor.gameObject.SetActive(false);
            }
        }
    }

    // Called when the player is adding stuff to the mansion; handles input from the mouse, gamepad and the keyboard
    public void HandleBuildMode(Vector2 mousePos)
    {
        // Works out the cursor cell, tints the cursor by placement rules, then runs the same
        // press, hold, release and cancel cycle as removal, but with placement.
        int tX = xGamepad;
        int tY = yGamepad;
        ControllerEngine.CONTROL_TYPE cType = SingletonTemplate<ControllerEngine>.instance.activeControllerType[0];
        // Structure tiles snap to multiples of their footprint; other layers may start at any
        // cell.
        if (currentStage == MansionTileStruct.MansionLayer.STRUCTURE_BASICS)
        {
            if (cType == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
            {
                tX = getTileX(mousePos.x, Mathf.RoundToInt(spriteCursor.sprite.rect.width));
                tY = getTileY(mousePos.y, Mathf.RoundToInt(spriteCursor.sprite.rect.height));
            }
            else
            {
                // Gamepad snapping: xGamepad 7 with an 8 px sprite (4 cells) gives 7 - 3 = 4.
                tX -= tX % (Mathf.RoundToInt(spriteCursor.sprite.rect.width) / TILE_SIZE_PX);
                tY -= tY % (Mathf.RoundToInt(spriteCursor.sprite.rect.height) / TILE_SIZE_PX);
            }
        }
        else
        {
            if (cType == ControllerEngine.CONTROL_TYPE.MOUSE_AND_KEYBOARD)
            {
                // Passing TILE_SIZE_PX gives a step of one cell, so the column is not snapped.
                tX = getTileX(mousePos.x, TILE_SIZE_PX);
                tY = getTileY(mousePos.y, TILE_SIZE_PX);
            }
            else
            {
                tX = xGamepad;
                tY = yGamepad;
            }
        }
        // The cursor is shown and moved only over the mansion or on gamepad.
        if (cType == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
        {
            spriteCursor.gameObject.SetActive(true);
            spriteCursor.transform.position = getTilePos(tX, tY, Mathf.RoundToInt(spriteCursor.sprite.rect.width), Mathf.RoundToInt(spriteCursor.sprite.rect.height));
            // Check can the cursor be placed in the position
            if (!btnDown)
            {
                // Footprint in cells, from the cursor sprite's pixel size.
                int tileWidth = Mathf.RoundToInt(spriteCursor.sprite.rect.width) / TILE_SIZE_PX;
                int tileHeight = Mathf.RoundToInt(spriteCursor.sprite.rect.height) / TILE_SIZE_PX;

                // The cursor shows green only if the area rule and the layer's per-tile rule both
                // pass for this one footprint.
                if (
                    canPlaceArea(tX, tY, tX + tileWidth - 1, tY + tileHeight - 1) &&
                    canPlaceTile(tX, tY, tileWidth, tileHeight, activeEditingLayer.tileFill)
                    )
                {
                    spriteCursor.color = placementColor;
                } else
                {
                    spriteCursor.color = forbiddenPlacementColor;
                }
            }
        }
        // Abort during a drag clears the previews and returns early, so the same cancel does not
        // also leave the mode.
        if (btnDown)
        {
            if (Input.GetMouseButtonDown(1) || inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
            {
                CancelPendingSprites();
                btnDown = false;
                return;
            }
        }
        // Cancel with no drag active returns to tile choice.
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            GoBackToTileChoice();
        }
        else
        {
            // Release ends the drag and commits the rectangle.
            if (inputHandler.GetButtonUp(PlayerInputAxes.GetConfirmButtonName(0)) || Input.GetMouseButtonUp(0))
            {
                if (btnDown)
                {
                    // Only tileSelected is checked here, so on gamepad the end cell is the one
                    // last set while holding.
                    if (tileSelected(mousePos))
                    {
                        if (tX != xCurrent || tY != yCurrent)
                        {
                            xCurrent = tX;
                            yCurrent = tY;
                            PopulateSelectedTiles(xStart, yStart, xCurrent, yCurrent);
                        }
                    }

                    // Commits the rectangle; FinalizePendingSprites checks the rules again and
                    // always clears the previews.
                    FinalizePendingSprites(xStart, yStart, xCurrent, yCurrent);
                    btnDown = false;
                    return;
                }
            }
            // Press and hold count only over the mansion or on gamepad.
            if (cType == ControllerEngine.CONTROL_TYPE.GAMEPAD || tileSelected(mousePos))
            {
                if (Input.GetMouseButtonDown(0) || inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
                {
                    xStart = tX;
                    yStart = tY;
                    xCurrent = xStart;
                    yCurrent = yStart;
                    btnDown = true;
                    // The press previews a single footprint and tints the cursor by whether the
                    // area passes.
                    if (PopulateSelectedTiles(xStart, yStart, xCurrent, yCurrent))
                    {
                        spriteCursor.color = placementColor;
                    } else
                    {
                        spriteCursor.color = forbiddenPlacementColor;
                    }
                } else if (inputHandler.GetButton(PlayerInputAxes.GetConfirmButtonName(0)) || Input.GetMouseButton(0))
                {
                    // Hold without a prior press, such as a button held down into this mode, is
                    // ignored.
                    if (btnDown)
                    {
                        if (tX != xCurrent || tY != yCurrent)
                        {
                            xCurrent = tX;
                            yCurrent = tY;
                            if (PopulateSelectedTiles(xStart, yStart, xCurrent, yCurrent))
                            {
                                spriteCursor.color = placementColor;
                            } else
                            {
                                spriteCursor.color = forbiddenPlacementColor;
                            }
                        }
                    }
                }
            }
            else
            {
                // The pointer left the mansion with a mouse, so the cursor is hidden.
                spriteCursor.gameObject.SetActive(false);
            }
        }
    }

    // Called when it's required to know actual space for the mansion
    public float GetWidth()
    {
        // Reads the mansion from the session again instead of using the bound field.
        GameSession session = Profile.getInstance().activeSession;
        // The 28-unit lead plus one PART_LENGTH_PX per part, matching the offsets used in Refresh.
        return 28 + (session.currentMap.islands[session.islandId].tiles[0] as MansionTileStruct).partsBought * PART_LENGTH_PX;
    }

    // We listen to the Mansion 
    // Used when we're making updates from without the beneath the this layer -- for example, when we're updating the mansion because the team is being upgraded
    public void Receive(ObserverEngine.ObserverMessage message)
    {
        // Rebuilds every layer from its working map, so pending edits stay visible after an
        // outside update.
        Refresh(true);
    }
    // Fades in all sprites in the list. For more typical outside use, after editing, reveal all tiles that were replaced
    private IEnumerator FadeInNewTiles(List<GameObject> spriteList)
    {
        // Moves the given sprites into the active layer's container, then blends their colour to
        // white over half a second.
        List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        for (int i = 0; i < spriteList.Count; i++)
        {
            renderers.Add(spriteList[i].GetComponent<SpriteRenderer>());
            // Reparenting hands ownership to the layer, so the next FillTiles returns them to the
            // pool with the layer's other sprites.
            spriteList[i].transform.SetParent(activeEditingLayer.container);
        }
        float time = 0f;
        do
        {
            // Frame time, unlike the gamepad timers, so the fade follows the game's time scale.
            time += Time.deltaTime;
            for (int i = renderers.Count - 1; i >= 0; i--)
            {
                // The blend starts from the current colour with a growing factor, so it reaches
                // white when time hits 0.5.
                renderers[i].color = Color.Lerp(renderers[i].color, Color.white, time / 0.5f);
            }
            yield return null;
        } while (time < 0.5f);
        yield break;
    }
    // Sinks the object and makes it transparent: general use is to show the tiles that were deleted
    private IEnumerator FadeOutDeletedTiles(List<GameObject> spriteList)
    {
        // Collects the renderers before the first yield, so the caller may clear its list right
        // after starting this.
        List<SpriteRenderer> renderers = new List<SpriteRenderer>();
        for (int i = 0; i < spriteList.Count; i++)
        {
            renderers.Add(spriteList [i].GetComponent<SpriteRenderer> ());
            // Unparenting keeps container clears such as ReturnAllChildren from taking these
            // objects while they fade.
            spriteList[i].transform.SetParent(null);
        }
        float time = 0f;
        do {
            time += Time.deltaTime;
            for (int i = renderers.Count - 1; i >= 0; i--) {
                // Blends to transparent black over half a second.
                renderers [i].color = Color.Lerp (renderers [i].color, new Color (0, 0, 0, 0), time / 0.5f);
            }
            yield return null;
        } while (time < 0.5f);

        // The faded objects go back to the pool only after the fade ends.
        for (int i = 0; i < renderers.Count; i++)
        {
            IxnenexPoolManager.Return(renderers[i].gameObject);
        }
        yield break;
    }

    // increase the amount of specified element
    private void AddIncreaseKey(int key, Dictionary<int, int> dict)
    {
        // Counts occurrences of a key: placing three tiles with image 7 leaves dict[7] = 3.
        if (dict.ContainsKey(key))
        {
            dict[key]++;
        }
        else
        {
            dict[key] = 1;
        }
    }

    // Calculates how much should the user pay for altering the mansion
    public void CalculateCosts(int idx = -1)
    {
        // Counts, per layer, the image indices placed where the saved map had nothing or another
        // image. Each image's cost records are multiplied by that count and summed by resource id
        // across layers.
        Dictionary<int, int>[] alterations = new Dictionary<int, int>[editingLayers.Length];
        for (int k = 0; k < editingLayers.Length; k++)
        {
            alterations[k] = new Dictionary<int, int>();
            // Removed tiles are absent from the working map, so they add no cost.
            foreach (KeyValuePair<int, int> entry in editingLayers[k].currentTiles)
            {
                // A position kept with the same image costs nothing; a changed image is charged as
                // new.
                if (editingLayers[k].preEditTileCoordinates.ContainsKey(entry.Key)) {
                    if (editingLayers [k].preEditTileCoordinates [entry.Key] != entry.Value) {
                        AddIncreaseKey (entry.Value, alterations [k]);
                    }
                } else {
                    AddIncreaseKey (entry.Value, alterations [k]);
                }
            }
        }
        // Costs are rebuilt from scratch and cover every difference since the last ApplyChanges,
        // not just the latest stroke.
        mansionCosts.Clear();
        for (int k = 0; k < editingLayers.Length; k++)
        {
            // A change in tile count flags changes even when only removals happened and nothing is
            // owed.
            if (editingLayers[k].preEditTileCoordinates.Count != editingLayers[k].currentTiles.Count)
            {
                madeChanges = true;
            }
            foreach (KeyValuePair<int, int> entry in alterations[k])
            {
                madeChanges = true;
                // Example: three new tiles of an image costing 10 gold each add 30 to the gold
                // entry.
                ResourceCostHint.ResourceCostRecord[] costRecords = editingLayers[k].spriteDictionary[entry.Key].costs;
                for (int i = 0; i < costRecords.Length; i++)
                {
                    if (mansionCosts.ContainsKey(costRecords[i].id))
                    {
                        mansionCosts[costRecords[i].id].AddAmount(costRecords[i].amount * entry.Value);
                    }
                    else
                    {
                        mansionCosts.Add(costRecords[i].id, new ResourceCostHint.ResourceCostRecord(costRecords[i].amount * entry.Value, costRecords[i].rType, costRecords[i].id));
                    }
                }
            }
        }
        // The callback is told about price changes only when something differs.
        if (madeChanges && calculateCb != null)
        {
            calculateCb();
        }
    }

    // Can the player afford these bits
    public bool CanAfford(ResourceHolder resources, ResourceContainer shipStorage, ResourceContainer mansionStorage)
    {
        // Fails on the first resource that falls short; an empty cost map always succeeds.
        foreach (KeyValuePair<string, ResourceCostHint.ResourceCostRecord> costRecord in mansionCosts)
        {
            // Global costs whose id is "guild_ticket" check guild tickets; any other global id
            // checks gold.
            if (costRecord.Value.rType == ResourceCostHint.ResourceCostRecord.resType.global)
            {
                switch (costRecord.Value.id)
                {
                    case "guild_ticket":
                        if (resources.GetValue(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET) < costRecord.Value.amount)
                        {
                            return false;
                        }
                        break;
                    default:
                        if (resources.GetValue(ResourceHolder.RESOURCE_TYPE.GOLD) < costRecord.Value.amount)
                        {
                            return false;
                        }
                        break;
                }
            } 
            else if (costRecord.Value.rType == ResourceCostHint.ResourceCostRecord.resType.item)
            {
                // Item costs may be covered by ship and mansion storage together.
                int amount = shipStorage.CountAmount(costRecord.Value.id) + mansionStorage.CountAmount(costRecord.Value.id);
                if (amount < costRecord.Value.amount)
                {
                    return false;
                }
            }
        }
		return true;
    }

    // Charge the player for a purchase
    public void Purchase( ResourceHolder resources, ResourceContainer shipStorage, ResourceContainer mansionStorage)
    {
        // Uses the same routing as CanAfford and applies each cost record once.
        foreach (KeyValuePair<string, ResourceCostHint.ResourceCostRecord> costRecord in mansionCosts)
        {
            if (costRecord.Value.rType == ResourceCostHint.ResourceCostRecord.resType.global)
            {
                switch (costRecord.Value.id)
                {
                    case "guild_ticket":
                        resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GUILD_TICKET, costRecord.Value.amount);
                        break;
                    default:
                        resources.ChangeResourceBy(ResourceHolder.RESOURCE_TYPE.GOLD, costRecord.Value.amount);
                        break;
                }
            } 
            else if (costRecord.Value.rType == ResourceCostHint.ResourceCostRecord.resType.item)
            {
                // Items come from ship storage first; the return value is the amount it supplied.
                int amount = shipStorage.RemoveItem(costRecord.Key, costRecord.Value.amount, false);
                // Any shortfall is taken from mansion storage.
                if (amount < costRecord.Value.amount)
                {
                    mansionStorage.RemoveItem(costRecord.Key, costRecord.Value.amount - amount, false);
                }
            }
        }
    }

    /// <summary>
    /// Cursor tints, drawn at 0.75 alpha.
    /// </summary>
    Color placementColor = new Color(0.2f, 1f, 0.2f, 0.75f);
    Color forbiddenPlacementColor = new Color(1f, 0.2f, 0.2f, 0.75f);
    /// <summary>
    /// Dimmer, more transparent tints for rectangle previews.
    /// </summary>
    Color placementApprovedColor = new Color(0.1f, 0.7f, 0.1f, 0.5f);
    Color placementDeniedColor = new Color(0.7f, 0.1f, 0.1f, 0.5f);

    // After we're done, we finalize updates
    public void FinalizePendingSprites(int xFrom, int yFrom, int xTo, int yTo)
    {
        DOTween.Sequence();
        // Corners are ordered so the stepped loops below run forward.
        Util.SortTwo(ref xFrom, ref xTo);
        Util.SortTwo(ref yFrom, ref yTo);
        // Footprint in cells, from the cursor sprite, which StartDesign set to the chosen tile.
        int tileWidth = Mathf.RoundToInt(spriteCursor.sprite.rect.width) / TILE_SIZE_PX;
        int tileHeight = Mathf.RoundToInt(spriteCursor.sprite.rect.height) / TILE_SIZE_PX;
        // If the area rule fails nothing is placed, though the previews are still cleared below.
        if (canPlaceArea(xFrom, yFrom, xTo, yTo))
        {
            // Steps by the footprint so placed tiles tile the rectangle, as in the preview.
            for (int x = xFrom; x <= xTo; x += tileWidth)
            {
                for (int y = yFrom; y <= yTo; y += tileHeight)
                {
                    // Each origin is checked against the grid as updated by earlier placements in
                    // this same loop.
                    if (canPlaceTile(x, y, tileWidth, tileHeight, activeEditingLayer.tileFill))
                    {
                    // The tile is keyed by its origin cell.
                    int potIdx = getArrayIdx(x, y);
                        // An existing entry at this origin is overwritten with the new image.
                        if (activeEditingLayer.currentTiles.ContainsKey(potIdx))
                        {
                            activeEditingLayer.currentTiles[potIdx] = tileIndex;
                        } else
                        {
                            activeEditingLayer.currentTiles.Add(potIdx, tileIndex);
                        }
                        //Ensures we wont get 'holes' in the tiles when placed adjacent
                        for (int i = 0; i < tileWidth; i++)
                        {
                            for (int j = 0; j < tileHeight; j++)
                            {
                                activeEditingLayer.tileFill[x + i][y + j] = getArrayIdx(x, y);
                            }
                        }
                    }
                }
            }
            // Prices the edit against the saved map before the redraw.
            CalculateCosts();
            // Rebuilds the grid and sprites from the updated working map, replacing the marks just
            // written.
            Refresh(true);
        }
        // Clears the previews whether or not anything was placed.
        CancelPendingSprites();
    }
    /// <summary>
    /// Returns every preview sprite to the pool and empties the list.
    /// </summary>
    public void CancelPendingSprites()
    {
        for (int i = potentialSprites.Count - 1; i >= 0; i--)
        {
            IxnenexPoolManager.Return(potentialSprites[i]);
        }
        potentialSprites.Clear();
    }
    /// <summary>
    /// A rectangle has foundation if its lowest row is 0, or if any cell directly below that row,
    /// within the grid's width, is filled.
    /// </summary>
    private bool hasFoundation(int xFrom, int yFrom, int xTo, int yTo, int[][] area)
    {
        Util.SortTwo(ref xFrom, ref xTo);
        Util.SortTwo(ref yFrom, ref yTo);
        // Row 0 is ground level and always counts as supported.
        if (yFrom == 0) return true;
        // Example: yFrom 5 and columns 2 to 5 check row 4 at columns 2 to 5, capped at the last
        // column.
        for (int i = xFrom; i <= Mathf.Min(xTo, GetWidthInTiles() - 1); i++)
        {
            if (area[i][yFrom-1] != EMPTY_TILE_KEY) return true;
        }
        return false;
    }
    /// <summary>
    /// Grid width in cells: 16 per bought part.
    /// </summary>
    private int GetWidthInTiles()
    {
        return 16 * mansion.partsBought;
    }

    // Can we place the object in the specified position
    private bool canPlaceArea(int xFrom, int yFrom, int xTo, int yTo)
    {
        // Corners are ordered so the lowest row is checked for foundation.
        Util.SortTwo(ref xFrom, ref xTo);
        Util.SortTwo(ref yFrom, ref yTo);
        // Whole-area rule: only structure needs support under its bottom row; the other stages
        // always pass, and an unknown stage fails.
        switch (currentStage)
        {
            // Structure is checked against its own grid, so new structure rests on ground or
            // existing structure.
            case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
                return hasFoundation(xFrom, yFrom, xTo, yTo, editingLayers[(int)MansionTileStruct.MansionLayer.STRUCTURE_BASICS].tileFill);
            // Decorations, facades, columns and ground decor place no whole-area condition.
            case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
                return true;
            case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                return true;
            case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                return true;
            case MansionTileStruct.MansionLayer.GROUND_DECOR:
                return true;
            default:
                return false;
        }
    }

    // Can we place a tile in the specified position
    private bool canPlaceTile(int x, int y, int width, int height, int[][] space)
    {
        // Per-footprint rule chosen by the current stage.
        switch (currentStage)
        {
            // Structure may be placed over existing tiles; FinalizePendingSprites overwrites a
            // matching origin.
            case MansionTileStruct.MansionLayer.STRUCTURE_BASICS:
                return true;
            // Decorations and facades need empty cells in their own layer and structure under
            // every cell of the footprint.
            case MansionTileStruct.MansionLayer.STRUCTURE_DECORATIONS:
            case MansionTileStruct.MansionLayer.STRUCTURE_FACADE:
                return isSpaceEmpty(x, y, width, height, space) &&
                    isSpaceFull(x, y, width, height, editingLayers[(int)MansionTileStruct.MansionLayer.STRUCTURE_BASICS].tileFill);
            // Columns need empty cells and either full structure behind them, support in their own
            // layer one row down (or row 0), or a filled column-layer cell in row y between x-1
            // and x+width+2.
            case MansionTileStruct.MansionLayer.FACADE_COLUMNS:
                return isSpaceEmpty(x, y, width, height, space) &&
                    (isSpaceFull(x, y, width, height, editingLayers[(int)MansionTileStruct.MansionLayer.STRUCTURE_BASICS].tileFill) ||
                    hasFoundation(x, y, x + width, y + height, editingLayers[(int)currentStage].tileFill) ||
                    hasFoundation(Mathf.Max(0, x - 1), y + 1, x + width + TILE_SIZE_PX, y + height - 1, editingLayers[(int)currentStage].tileFill)
                    );
            // Ground decor needs empty cells and structure or ground below. It may not sit on
            // other ground decor unless it is on row 0, where hasFoundation is true and the y==0
            // clause lets it through.
            case MansionTileStruct.MansionLayer.GROUND_DECOR:
                return isSpaceEmpty(x, y, width, height, space) &&
                    hasFoundation(x, y, x + width, y + height, editingLayers[(int)MansionTileStruct.MansionLayer.STRUCTURE_BASICS].tileFill) &&
                    (!hasFoundation(x, y, x + width, y + height, editingLayers[(int)currentStage].tileFill) || y==0);
            default:
                return false;
        }
    }
    /// <summary>
    /// A footprint that reaches past the right or top edge is rejected before any cell is read.
    /// </summary>
    private bool isSpaceEmpty(int x, int y, int width, int height, int[][] space)
    {
        // space[0].Length is the row count, which is 40 for every column.
        if (x + width > space.Length || y + height > space[0].Length) return false;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                if (space[x + i][y + j] != EMPTY_TILE_KEY) return false;
            }
        }
        return true;
    }
    /// <summary>
    /// True only if every cell of the footprint is covered by some tile, whichever one it is.
    /// </summary>
    private bool isSpaceFull(int x, int y, int width, int height, int[][] space)
    {
        if (x + width > space.Length || y + height > space[0].Length) return false;
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                if (space[x + i][y + j] == EMPTY_TILE_KEY) return false;
            }
        }
        return true;
    }

    // Adjust the state of the thingy, fade out deleted sprites
    public void FinalizeDeletedSprites(int xFrom, int yFrom, int xTo, int yTo)
    {
        // Removes every tile that covers any cell of the rectangle, fades out the red previews and
        // then rebuilds.
        DOTween.Sequence();
        Util.SortTwo(ref xFrom, ref xTo);
        Util.SortTwo(ref yFrom, ref yTo);
        // Distinct owning tile keys, found with the same scan as MarkTilesForDeletion.
        List<int> traceables = new List<int>();
        for (int i = xFrom; i <= xTo; i++)
        {
            for (int j = yFrom; j <= yTo; j++)
            {
                if (activeEditingLayer.tileFill[i][j] != EMPTY_TILE_KEY)
                {
                    if (!traceables.Contains(activeEditingLayer.tileFill[i][j]))
                    {
                        traceables.Add(activeEditingLayer.tileFill[i][j]);
                    }
                }
            }
        }
        // START FADEOUT SEQUENCE FOR sprites
        StartCoroutine(FadeOutDeletedTiles(potentialSprites));
        // Keys in tileFill are the same keys FillTiles read from currentTiles, so each key removes
        // exactly one saved tile.
        for (int i = 0; i < traceables.Count; i++)
        {
            activeEditingLayer.currentTiles.Remove(traceables[i]);
        }
        // StartCoroutine runs FadeOutDeletedTiles up to its first yield at once, so it has already
        // copied the renderers. Clearing the list stops CancelPendingSprites from returning the
        // fading objects early.
        potentialSprites.Clear();
        // The rebuild and repricing happen only if a tile was removed.
        if (traceables.Count > 0)
        {
            Refresh(true);
            CalculateCosts();
        }
        // The red outline is removed in every case, including when nothing was selected.
        ClearDeletionLines();
    }
}
