/*
 * A yes/no dialog driven by both buttons and Rewired input. Show fills in the texts, stores the
 * two callbacks, hides the no button if asked, and registers with MenuManager. MenuEnable opens an
 * input gate after a short real-time delay. Update then polls player 0 for confirm or cancel.
 * Confirm and Cancel each close the gate, close the dialog through MenuManager, and only then run
 * their callback.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using DG.Tweening;
using Rewired.UI.ControlMapper;

public class ModalMenu : MonoBehaviour, MenuManager.Menu
{
	/// <summary>
	/// The last instance to wake with setAsCurrent set.
	/// </summary>
	public static ModalMenu currentMenu;
	public bool interactable = true;
	public bool setAsCurrent = true;
	private Player inputHandler;
	public Button yesButton;
	public Button noButton;

	public RectTransform dialogMenu;

	private OnButtonPress yesBtnPressed;
	private OnButtonPress noBtnPressed;

	public TextMeshProUGUI desc;

	public TextMeshProUGUI yesText;

	public TextMeshProUGUI noText;

	/// <summary>
	/// Input gate. It is opened by MenuEnable's timer and closed by Confirm or Cancel, so one
	/// answer is taken per opening.
	/// </summary>
	bool available;

	public void Show(string _text, string _yesBtnText, string _noBtnText, OnButtonPress yesBtn, OnButtonPress noBtn, bool showNoBtn = true)
	{
		gameObject.SetActive(true);
		MenuManager.AttemptOpen(this);
		if (desc != null)
		{
			desc.text = _text;
		}



		if (yesText != null)
		{
			yesText.text = _yesBtnText;
		}

		if(noText != null)
        {
			noText.text = _noBtnText;
		}

		yesBtnPressed = yesBtn;
		noBtnPressed = noBtn;

		if (showNoBtn)
		{
			noButton.gameObject.SetActive(true);
		}
		else
		{
			noButton.gameObject.SetActive(false);
		}


	}
	public string GetId()
	{
		return gameObject.name;
	}

	/// <summary>
	/// When minimizing, the dialog stays visible; otherwise it is hidden.
	/// </summary>
	public void MenuDisable(bool minimizing)
	{
		if (!(minimizing))
		{
			gameObject.SetActive(false);
		}
	}

	public void MenuEnable(bool reopening)
	{
		gameObject.SetActive(true);

		// Input is ignored for 0.4 seconds after enabling, so the press that opened the dialog
		// cannot answer it at once. The wait is in real time, so a paused game's dialog answers too.
		DOTween.Sequence().AppendInterval(0.4f).OnComplete(() =>
		{
			available = true;
		}).SetUpdate(true);
	}

	void Awake()
	{
		if (setAsCurrent)
		{
			currentMenu = this;
		}
		// Reads player 0's confirm and cancel buttons; the object starts hidden until Show.
		inputHandler = ReInput.players.GetPlayer(0);
		gameObject.SetActive(false);
	}

	void Start()
	{
	}

	private void Update()
	{

			if (available)
			{
				// Confirm is checked first, so if both buttons go down in the same frame, the
				// dialog confirms.
				if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
				{
					Confirm();
				}
				else if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
				{
					Cancel();
				}
			}
	}

	public void Confirm()
	{
		if (!available)
		{
			return;
		}
		// Cleared before the callback so that a further press, or a callback that reaches this
		// dialog again, cannot answer twice.
		available = false;
		MusicHolder.instance.PlayButtonConfirm();
		MenuManager.AttemptClose(this);
		gameObject.SetActive(false);
		if (yesBtnPressed != null)
		{
			yesBtnPressed();
		}
	}

	public void Cancel()
	{
		if (!available)
		{
			return;
		}
		available = false;
		MusicHolder.instance.PlayButtonCancel();
		MenuManager.AttemptClose(this);
		gameObject.SetActive(false);
		if (noBtnPressed != null)
		{
			noBtnPressed();
		}
	}
	public delegate void OnButtonPress();

	public void SetInteractable(bool isInteractable)
	{
		interactable = isInteractable;
	}


}
