/*
 * A game-mode setup screen. It pages through six win-condition templates with conditionIndex and,
 * for each one, through its conditionTypes list of length-to-value pairs with lengthIndex. Rows 0
 * to 2 of the gamepad menu change the mode, the length and the tutorial choice. Each change
 * redraws the mode name, description, length and tutorial texts. StartGame turns the choice into a
 * fresh win condition: the no-goal mode opens the sandbox menu with the chosen value as the map
 * size, and every other mode prepares a session, generates a square map, sets the tutorial step
 * and loads the map scene behind a fade. Moving to and from the sandbox and session-choice menus
 * uses MenuManager close and open slides from (0,-1500).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;
using UnityEngine.SceneManagement;
using System.Linq;

public class ModeSetupMenu : MonoBehaviour
{

	/// <summary>
	/// Index into possibleConditions; it wraps at both ends.
	/// </summary>
	public int conditionIndex = 0;
	/// <summary>
	/// Index into the chosen template's conditionTypes. It is not reset when the mode changes.
	/// </summary>
	public int lengthIndex = 0;

	public bool replayTutorial = false;
	public GamepadMultiRowMenu menu;
	/// <summary>
	/// Templates only; StartGame builds a new condition from the chosen one. For the last entry,
	/// the values are map sizes, so LONG gives a 12 by 12 sandbox map.
	/// </summary>
	private Wincondition[] possibleConditions = new Wincondition[]
		{
				new MultipleConditions(), // MultipleConditions
				new BuildLighthouseWincondition(), // BuildLighthouse
				new SupplyInnsCondition(), // SupplyInns
				new FeedTheMonsterCondition(), // FeedTheMonster
				new GatherGoldWincondition(), // GatherGold
				new Wincondition(Wincondition.ConditionType.NONE, new List<KeyValuePair<Wincondition.ConditionLength, int>>{
					new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.SHORT,6),
					new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.MEDIUM,8),
					new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.LONG,12),
					new KeyValuePair<Wincondition.ConditionLength, int>(Wincondition.ConditionLength.VERY_LONG,16)
					}) // No Penalty
		};

	public Canvas mainCanvas;
	public SandboxSetupMenu sandboxMenu;
	public SessionChoiceMenu sessionChoiceMenu;
	public TextMeshProUGUI modeDescription;

	public TextMeshProUGUI modeTypeText;
	public TextMeshProUGUI modeLengthText;
	public TextMeshProUGUI tutorialText;

	[HideInInspector]
	public int activeGameIndex;
    #region Sandbox

    public void CloseSandbox()
    {

		// Reverses OpenSandbox: the sandbox slides out, then this menu slides in. Its cursor stays
		// hidden until the slide finishes, then it is shown and placed.
		MenuManager.CloseWithOverlay(sandboxMenu.gameObject,sandboxMenu.transform.GetChild(0).gameObject,sandboxMenu.menu,new Vector2(0,-1500),()=>{
			MenuManager.OpenWithOverlay(this.gameObject,transform.GetChild(0).gameObject,menu,new Vector2(0,-1500),()=>
			{
				menu.selectionIndicator.gameObject.SetActive(true);
				menu.RefreshIndicator();
			});
			menu.selectionIndicator.gameObject.SetActive(false);
		},0.33f,true,true);

	}

    #endregion

    private void OnEnable()
    {
        // Brings all texts in line with the current indices whenever the screen is shown.
        RefreshLength();
    }
    /// <summary>
    /// Steps to the next template, wrapping past the last one to 0.
    /// </summary>
    public void SwapMode()
	{
		MusicHolder.instance.PlayButtonConfirm();
		conditionIndex++;
		if (conditionIndex >= possibleConditions.Length)
		{
			conditionIndex = 0;
		}
		RefreshLength();
	}

	/// <summary>
	/// Steps the length only when the template has a non-empty list; with four entries, index 3
	/// wraps to 0.
	/// </summary>
	public void SwapLength()
	{
		MusicHolder.instance.PlayButtonConfirm();
		if (possibleConditions[conditionIndex].conditionTypes != null)
		{
			if (possibleConditions[conditionIndex].conditionTypes.Count > 0)
			{
				lengthIndex++;
				if (lengthIndex >= possibleConditions[conditionIndex].conditionTypes.Count)
				{
					lengthIndex = 0;
				}
				RefreshLength();
			}
		}
	}
	public void SwapTutorial()
	{
		MusicHolder.instance.PlayButtonConfirm();
		replayTutorial = !replayTutorial;
		RefreshTutorial();
	}

	/// <summary>
	/// Steps the length down; index 0 wraps to Count - 1, so with four entries it becomes 3.
	/// </summary>
	public void ReduceLength()
	{
		MusicHolder.instance.PlayButtonConfirm();
		if (possibleConditions[conditionIndex].conditionTypes != null)
		{
			if (possibleConditions[conditionIndex].conditionTypes.Count > 0)
			{
				lengthIndex--;
				if (lengthIndex < 0)
				{
					lengthIndex = possibleConditions[conditionIndex].conditionTypes.Count - 1;
				}
				RefreshLength();
			}
		}
	}

	public void SwapModeBack()
	{
		MusicHolder.instance.PlayButtonConfirm();
		conditionIndex--;
		if (conditionIndex < 0)
		{
			conditionIndex = possibleConditions.Length - 1;
		}
		RefreshLength();
	}

	/// <summary>
	/// The lighthouse and campaign modes show "-" because their goal is fixed. The no-goal mode
	/// shows the value as a map size, and the others show the raw goal value. The description and
	/// tutorial texts are redrawn too.
	/// </summary>
	public void RefreshLength()
	{


		if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.BUILD_A_LIGHTHOUSE||
			possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
		{
			modeLengthText.text = "-";
		}
		else if (possibleConditions[conditionIndex].conditionType == Wincondition.ConditionType.NONE)
		{
			modeLengthText.text = string.Format(TranslationHandler.Translate("map_size_select"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
		}
		else
		{
			modeLengthText.text = (possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value).ToString();
		}
		RefreshMode();
		RefreshTutorial();
	}

	public void RefreshTutorial()
	{
		tutorialText.text = string.Format(TranslationHandler.Translate("game_replay_tutorial"),TranslationHandler.Translate(replayTutorial ? "yes" : "no"));
	}


	/// <summary>
	/// Row 0 changes the mode, row 1 the length and row 2 the tutorial choice. The tutorial row
	/// toggles on either side.
	/// </summary>
	public void OnLeft()
	{
		if (menu.GetYIndex() == 0)
		{
			SwapModeBack();
		}
		else if (menu.GetYIndex() == 1)
		{
			ReduceLength();
		}
		else if (menu.GetYIndex() == 2)
		{
			SwapTutorial();
		}
	}

	public void OnRight()
	{
		if (menu.GetYIndex() == 0)
		{
			SwapMode();
		}
		else if (menu.GetYIndex() == 1)
		{
			SwapLength();
		}
		else if (menu.GetYIndex() == 2)
		{
			SwapTutorial();
		}
	}

	public void RefreshMode()
	{
		// The gold, fish and inn descriptions insert the chosen goal value; a type not listed here
		// leaves the previous text.
		switch (possibleConditions[conditionIndex].conditionType)
		{
			case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_lighthouse"));
				break;

			case Wincondition.ConditionType.GET_RICH:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_gold"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
				break;

			case Wincondition.ConditionType.FEED_THE_MONSTER:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_fish"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
				break;

			case Wincondition.ConditionType.SUPPLY_INNS:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_inns"), possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value);
				break;

			case Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE:
				modeDescription.text = string.Format(TranslationHandler.Translate("objective_campaign"));
				break;
			case Wincondition.ConditionType.NONE:
				modeDescription.text = TranslationHandler.Translate("sandbox_mode_description");
				break;
		}
		modeTypeText.text = possibleConditions[conditionIndex].GetName();
	}

	/// <summary>
	/// The lighthouse and campaign conditions get fixed arguments (5 and 4), and the other modes
	/// take the chosen length's value.
	/// </summary>
	public void StartGame()
	{
		MusicHolder.instance.PlayButtonConfirm();
		GameMap.MapSettings mapSettings;

		mapSettings = new GameMap.MapSettings();
		int w = 0;
		int h = 0;
		switch (possibleConditions[conditionIndex].conditionType)
		{
			case Wincondition.ConditionType.BUILD_A_LIGHTHOUSE:
				mapSettings.wincondition = new BuildLighthouseWincondition(5, true);
				break;

			case Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE:
				mapSettings.wincondition = new MultipleConditions(4);
				break;

			case Wincondition.ConditionType.FEED_THE_MONSTER:
				mapSettings.wincondition = new FeedTheMonsterCondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, true);
				break;

			case Wincondition.ConditionType.GET_RICH:
				mapSettings.wincondition = new GatherGoldWincondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, true);
				break;

			case Wincondition.ConditionType.NONE:
				
				mapSettings.wincondition = new Wincondition(Wincondition.ConditionType.NONE,0,true);
				break;

			case Wincondition.ConditionType.SUPPLY_INNS:
				mapSettings.wincondition = new SupplyInnsCondition(possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value, true);
				break;
		}


		Debug.Log("Preparing new session with " + activeGameIndex);
		// In the no-goal mode, the chosen value becomes both sides of the sandbox map; for
		// example, 8 gives 8 by 8. No session is prepared here.
		if (mapSettings.wincondition.conditionType == Wincondition.ConditionType.NONE)
		{
			w = h = possibleConditions[conditionIndex].conditionTypes[lengthIndex].Value;
			OpenSandbox(w, h, mapSettings);
		}
        else
        {
			Profile.getInstance().PrepareNewSession(activeGameIndex, true, new GameSession.SessionSettings(ShipData.SHIP_TYPE.STARTER, 150, true));
			// The campaign map is 10 by 10, and every other mode gets 8 by 8.
			if (mapSettings.wincondition.conditionType == Wincondition.ConditionType.STORY_CAMPAIGN_MULTIPLE)
			{
				w = h = 10;
			}
			else
			{
				w = h = 8;
			}
			Profile.getInstance().activeSession.AssignMap(MapGenerator.Generate(w, h, mapSettings));
			Profile.getInstance().activeSession.gameStarted = true;

			// Replaying starts at the intro step; otherwise the session jumps to TASK_SELL_DONE
			// and the "SD" flag is added.
			if (replayTutorial)
			{
				Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.START_SHOW_INTRO);
			}
			else
			{
				Profile.getInstance().activeSession.SetStep(GameSession.TUTORIAL_STEP.TASK_SELL_DONE);
				Profile.getInstance().activeSession.flagList.Add("SD");
			}
			StartLoading();
		}

	}

    /// <summary>
    /// The scene load is started inside the fade's completion callback, so it begins only once the
    /// screen is covered.
    /// </summary>
    public void StartLoading()
    {
		LoadingIndicator.Show(TranslationHandler.Translate("loading"));
		Fader.instance.SetColor(Color.black);
		MusicHandler.currentHandler.FadeOutMusic(.5f); 
		Fader.instance.FadeNormalCallback(mainCanvas.transform as RectTransform, 0.0f, 1.0f, 1.0f, true, delegate () {
			SceneManager.LoadSceneAsync("MapScene");
		});
    }
	#region Sandbox
	/// <summary>
	/// Slides this menu out, then slides the sandbox menu in. The sandbox menu's size and settings
	/// are assigned inside the close callback, after its Refresh call.
	/// </summary>
	public void OpenSandbox(int w, int h, GameMap.MapSettings settings)
	{

		MenuManager.CloseWithOverlay(this.gameObject, transform.GetChild(0).gameObject, menu, new Vector2(0, -1500), () =>
		{
			MenuManager.OpenWithOverlay(sandboxMenu.gameObject, sandboxMenu.transform.GetChild(0).gameObject, sandboxMenu.menu, new Vector2(0, -1500), () =>
			{
				sandboxMenu.menu.selectionIndicator.gameObject.SetActive(true);
				sandboxMenu.menu.RefreshIndicator();

			});
			sandboxMenu.Refresh();
			sandboxMenu.w = w;
			sandboxMenu.h = h;
			sandboxMenu.mapSettings = settings;
			sandboxMenu.menu.selectionIndicator.gameObject.SetActive(false);
		},0.33f,true,true);
	}
	#endregion
	/// <summary>
	/// Returns to the session-choice screen, opening its parent object and moving focus to its
	/// profile selection menu.
	/// </summary>
	public void Back()
	{
		MusicHolder.instance.PlayButtonConfirm();

		MenuManager.CloseWithOverlay(this.gameObject,transform.GetChild(0).gameObject,menu,new Vector2(0,-1500),()=>{
			MenuManager.OpenWithOverlay(sessionChoiceMenu.transform.parent.gameObject,sessionChoiceMenu.transform.GetChild(0).gameObject,sessionChoiceMenu.profileSelectionMenu,new Vector2(0,-1500),()=>
			{
				sessionChoiceMenu.profileSelectionMenu.selectionIndicator.gameObject.SetActive(true);
				sessionChoiceMenu.profileSelectionMenu.RefreshIndicator();
			});
			sessionChoiceMenu.profileSelectionMenu.selectionIndicator.gameObject.SetActive(false);
		},0.33f,true,true);

	}
}
