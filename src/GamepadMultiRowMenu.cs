using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A menu of buttons in rows, walked with the movement axes and pressed with confirm. The
/// selection indicator sits on the selected button; moving past an edge fires that border's event.
/// </summary>
public class GamepadMultiRowMenu : MonoBehaviour, MenuManager.Menu
{
    public RectTransform selectionIndicator;
    public bool interactable = true;
    public List<Button>[] rows = new List<Button>[0];
    public UnityEvent onLeftBorderReached;
    public UnityEvent onRightBorderReached;
    public UnityEvent onTopBorderReached;
    public UnityEvent onBottomBorderReached;
    public Player inputHandler;

    private int x;
    private int y;
    private bool focused;
    private bool axisHeld;

    void Awake()
    {
        inputHandler = ReInput.players.GetPlayer(0);
    }

    public string GetId()
    {
        return gameObject.name;
    }

    public void MenuEnable(bool reopening)
    {
        gameObject.SetActive(true);
        focused = true;
        RefreshIndicator();
    }

    /// <summary>
    /// A minimized menu stays on screen without input; a closed one is hidden.
    /// </summary>
    public void MenuDisable(bool minimizing)
    {
        focused = false;
        if (!minimizing)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetInteractable(bool isInteractable)
    {
        interactable = isInteractable;
    }

    public void TurnOn(bool on)
    {
        focused = on;
        RefreshIndicator();
    }

    public void Add(Button button, int row = 0)
    {
        if (row >= rows.Length)
        {
            int old = rows.Length;
            Array.Resize(ref rows, row + 1);
            for (int i = old; i < rows.Length; i++)
            {
                rows[i] = new List<Button>();
            }
        }
        rows[row].Add(button);
    }

    /// <summary>
    /// Drops every button; the selection goes back to the first column and row unless told to keep it.
    /// </summary>
    public void ClearButtons(bool resetX = true, bool resetY = true)
    {
        rows = new List<Button>[0];
        if (resetX) x = 0;
        if (resetY) y = 0;
    }

    public void ClearBorderCallbacks()
    {
        onLeftBorderReached = null;
        onRightBorderReached = null;
        onTopBorderReached = null;
        onBottomBorderReached = null;
    }

    public int GetYIndex()
    {
        return y;
    }

    public void SetX(int _x)
    {
        x = _x;
        RefreshIndicator();
    }

    public void SetY(int _y)
    {
        y = _y;
        RefreshIndicator();
    }

    /// <summary>
    /// The pointer chose a button of the first row.
    /// </summary>
    public void SelectedByMouse(int _x)
    {
        y = 0;
        x = _x;
        RefreshIndicator();
    }

    public void RefreshIndicator()
    {
        Button selected = GetSelected();
        if (selectionIndicator != null && selected != null)
        {
            selectionIndicator.position = selected.transform.position;
        }
    }

    /// <summary>
    /// Scrolls the list so the selected button stays in view: its place in the content's height
    /// becomes the scroll position.
    /// </summary>
    public void ScrollwithButtonPress(ScrollRect rect, RectTransform content)
    {
        Button selected = GetSelected();
        if (selected == null || content.sizeDelta.y <= 0)
        {
            return;
        }
        float depth = -(selected.transform as RectTransform).anchoredPosition.y / content.sizeDelta.y;
        rect.normalizedPosition = new Vector2(rect.normalizedPosition.x, Mathf.Clamp01(1f - depth));
    }

    private Button GetSelected()
    {
        if (y < 0 || y >= rows.Length || rows[y].Count == 0)
        {
            return null;
        }
        return rows[y][Mathf.Clamp(x, 0, rows[y].Count - 1)];
    }

    void Update()
    {
        if (!focused || !interactable || inputHandler == null)
        {
            return;
        }
        float h = inputHandler.GetAxis(PlayerInputAxes.GetHMovementAxis());
        float v = inputHandler.GetAxis(PlayerInputAxes.GetVMovementAxis());
        // One step per push: the axis has to come back to rest before the next move.
        if (Mathf.Abs(h) < 0.5f && Mathf.Abs(v) < 0.5f)
        {
            axisHeld = false;
        }
        else if (!axisHeld)
        {
            axisHeld = true;
            if (Mathf.Abs(h) >= 0.5f) MoveX(h > 0 ? 1 : -1);
            else MoveY(v > 0 ? -1 : 1);
        }
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetConfirmButtonName(0)))
        {
            Button selected = GetSelected();
            if (selected != null && selected.interactable)
            {
                selected.onClick.Invoke();
            }
        }
    }

    private void MoveX(int step)
    {
        int count = y < rows.Length ? rows[y].Count : 0;
        if (x + step < 0) onLeftBorderReached?.Invoke();
        else if (x + step >= count) onRightBorderReached?.Invoke();
        else SetX(x + step);
    }

    private void MoveY(int step)
    {
        if (y + step < 0) onTopBorderReached?.Invoke();
        else if (y + step >= rows.Length) onBottomBorderReached?.Invoke();
        else SetY(y + step);
    }
}
