/*
 * Lists one button per building on the current island and scrolls the camera to the chosen one.
 * Show rebuilds the list, each button calls GoTo with its building's x, and every way out ends in
 * Close, which re-shows the opening button.
 */
using DG.Tweening;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Quick navigation on the island: a button per building; choosing one scrolls the camera to it.
/// Closing brings back the button that opened the menu.
/// </summary>
public class NavigationMenu : MonoBehaviour
{
    public GamepadMultiRowMenu menu;
    public RectTransform optionHolder;
    public GameObject optionPrefab;

    private GameObject openButton;
    private Player inputHandler;

    void Awake()
    {
        inputHandler = ReInput.players.GetPlayer(0);
        gameObject.SetActive(false);
    }

    public void Show(IslandRenderer islandRenderer, GameObject _openButton)
    {
        openButton = _openButton;
        gameObject.SetActive(true);
        Util.ReturnAllChildren(optionHolder);
        menu.ClearButtons(true, true);

        GameSession session = Profile.getInstance().activeSession;
        for (int i = 0; i < islandRenderer.islandList.Count; i++)
        {
            // A local inside the loop, so each button's lambda keeps its own building's position.
            float x = islandRenderer.islandList[i].transform.position.x;
            GameObject line = IxnenexPoolManager.Create(optionPrefab, Vector3.zero, Quaternion.identity);
            line.transform.SetParent(optionHolder);
            line.GetComponentInChildren<TextMeshProUGUI>().text = BuildingProcessor.FormatTitle(session.currentMap.islands[session.islandId].tiles[i]);
            Button button = line.GetComponent<Button>();
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => GoTo(x));
            // Using the current row count as the row index gives each building a row of its own.
            menu.Add(button, menu.rows.Length);
        }
        MenuManager.AttemptOpen(menu);
        menu.RefreshIndicator();
    }

    void Update()
    {
        if (inputHandler.GetButtonDown(PlayerInputAxes.GetCancelButtonName()))
        {
            Close();
        }
    }

    private void GoTo(float x)
    {
        // Only the camera's x moves, over a quarter second, and Close runs without waiting for the
        // tween.
        Camera.main.transform.DOMoveX(x, 0.25f);
        Close();
    }

    public void Close()
    {
        MenuManager.AttemptClose(menu);
        gameObject.SetActive(false);
        openButton.SetActive(true);
    }
}
