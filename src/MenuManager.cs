using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Implement this for your menu
    /// </summary>
    public interface Menu {
        /// <summary>
        /// Get the menu's id
        /// </summary>
        /// <returns>the menu id</returns>
        string GetId();

        /// <summary>
        /// Called when a menu has been activated
        /// </summary>
        /// <param name="reopening">If the menu was already present in the stack</param>
        void MenuEnable(bool reopening);

        /// <summary>
        /// Called when a menu gets deactivated
        /// </summary>
        /// <param name="minimizing">If the menu is put in the menu stack, or if it has been completely removed</param>
        void MenuDisable(bool minimizing);

        void SetInteractable(bool isInteractable);
    }

    // Current menu manager
    public static MenuManager currentManager = null;
    // object can be destroyed?
    public bool destroyDuplicates = false;

    /// <summary>
    /// A stack of menus. The last entry is the visible one, and the ones below it are minimized.
    /// </summary>
    private List<Menu> activeMenus = new List<Menu>();
    public List<OnActionCallback> scheduledActions = new List<OnActionCallback>();

    /// <summary>
    /// A delegate for actions on menu open or close
    /// </summary>
    public delegate void OnActionCallback();

    /// <summary>
    /// With destroyDuplicates set, the first manager persists across scenes and later ones destroy
    /// themselves. Without it, later managers stay but do not replace currentManager.
    /// </summary>
    void Awake()
    {
        // if current manager is none, set current and dont destroy 
        if (currentManager == null)
        {
            currentManager = this;
            if (destroyDuplicates)
            {
                DontDestroyOnLoad(gameObject);
            }
        }
        else
        {
            if (destroyDuplicates && currentManager != this)
            {
                Destroy(gameObject);
                return;
            }
        }
    }

    /// <summary>
    /// Switches to a new menu from the current active one
    /// </summary>
    /// <param name="newActiveMenu">The new menu to be displayed</param>
    public static void AttemptOpen(Menu newActiveMenu, bool unique = false)
    {
        // if our manager exists
        if (currentManager != null)
        {
            currentManager.Push(newActiveMenu, unique);
        }
    }

    /// <summary>
    /// Closes active menu and returns to any previous one
    /// </summary>
    /// <param name="activeMenu">The currently active menu</param>
    public static void AttemptClose(Menu activeMenu)
    {
        if (currentManager != null)
        {
            currentManager.Pop(activeMenu);
        }
    }

    /// <summary>
    /// Call MenuEnable/MenuDisable whenever a menu is removed / added.
    /// Keep a list of them and add/remove as necessary.
    /// </summary>
    private void Push(Menu newActiveMenu, bool unique = false)
    {
        Menu currentActiveMenu = null;
        bool alreadyOpen = false;

        // if we have previous item and its the same as one we want to add..
        if (activeMenus.Count > 0)
        {
            currentActiveMenu = activeMenus[activeMenus.Count - 1];
            // -> return
            if (currentActiveMenu == newActiveMenu)
            {
                // Pushing the menu that is already on top does nothing, and no callbacks fire.
                return;
            }
        }

        // A unique menu that is already lower in the stack is moved to the top instead of being
        // added twice. It then gets reopening=true.
        if (unique)
        {
            // if menu is already open
            if (activeMenus.Contains(newActiveMenu))
            {
                // remove it
                int index = activeMenus.IndexOf(newActiveMenu);
                alreadyOpen = true;
                activeMenus.RemoveAt(index);
            }
        }

        activeMenus.Add(newActiveMenu);

        // The previous top is minimized after the list changes, and before the new menu is
        // enabled.
        if (currentActiveMenu != null)
        {
            currentActiveMenu.MenuDisable(true);
        }

        newActiveMenu.MenuEnable(alreadyOpen);
    }

    private void Pop(Menu activeMenu)
    {
        if (activeMenus.Count > 0)
        {
            // Only the top menu can be closed. Closing any other menu is silently ignored.
            if (activeMenus[activeMenus.Count - 1] == activeMenu)
            {
                activeMenu.MenuDisable(false);
                activeMenus.RemoveAt(activeMenus.Count - 1);

                if (activeMenus.Count > 0)
                {
                    // show previous (pop)
                    activeMenus[activeMenus.Count - 1].MenuEnable(true);
                }
            }
        }
    }

    void Update()
    {
        // Scheduled actions run in order, at most one per frame, and only when no menu is open.
        if (!hasMenuOpen() && scheduledActions.Count > 0)
        {
            scheduledActions[0]();
            scheduledActions.RemoveAt(0);
        }
    }

    public static void ScheduleOpen(OnActionCallback openAction)
    {
        if (currentManager != null)
        {
            currentManager.scheduledActions.Add(openAction);
        }
    }


    /// <summary>
    /// Do we currently have a menu open?
    /// </summary>
    /// <returns>True if we have at least one menu active</returns>
    public bool hasMenuOpen()
    {
        return activeMenus.Count > 0;
    }

    public int CountOpen()
    {
        return activeMenus.Count;
    }

    public static void OpenWithOverlay(GameObject menuOverlay, GameObject menuContainer, Menu activeMenu, Vector2 startPos, OnActionCallback openCallback)
    {
        OpenWithOverlay(menuOverlay, menuContainer, activeMenu, startPos, openCallback, Vector2.zero);
    } 
    
    public static void OpenWithOverlay(GameObject menuOverlay, GameObject menuContainer, Menu activeMenu, Vector2 startPos, OnActionCallback openCallback, Vector2 finalPos, bool fadeBg = true, bool enableSound = true, bool unique = false)
    {
        menuOverlay.gameObject.SetActive(true);
        if (fadeBg)
        {
            FadeUtil.FadeOutBg(menuOverlay, 0.25f, 0.50f, 0, null);
        }
        // This always opens as unique, whatever the unique parameter says.
        MenuManager.AttemptOpen(activeMenu, true);
        (menuContainer.transform as RectTransform).anchoredPosition = startPos;
        if (enableSound) MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);
        if (menuOverlay.GetComponent<MenuMouseCloser>() != null) menuOverlay.GetComponent<MenuMouseCloser>().enabled = false;

        // SetUpdate(true) makes the slide ignore timeScale, so menus still animate while the game
        // is paused.
        DOTweenModuleUI.DOAnchorPos(menuContainer.transform as RectTransform, finalPos, 0.33f, false).SetEase(Ease.OutSine).OnComplete(
() =>
{
    activeMenu.SetInteractable(true);
    if (openCallback != null)
    {
        openCallback();
    }
    if (menuOverlay.GetComponent<MenuMouseCloser>() != null) menuOverlay.GetComponent<MenuMouseCloser>().enabled = true;
}
).SetUpdate(true);

        // The menu stays non-interactive until the slide-in finishes.
        activeMenu.SetInteractable(false);
    }

    public static void CloseWithOverlay(GameObject menuOverlay, GameObject menuContainer, Menu activeMenu, Vector2 finalPos, OnActionCallback closeCallback = null, float closeTime = 0.33f, bool fadeBg = true, bool enableSound = true)
    {
        if (fadeBg)
        {
            FadeUtil.FadeOutBg(menuOverlay, closeTime * 0.75f, 0.00f, 0.50f, null);
        }
        if (menuOverlay.GetComponent<MenuMouseCloser>() != null) menuOverlay.GetComponent<MenuMouseCloser>().enabled = false;
        activeMenu.SetInteractable(false);
        if (enableSound) MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.menuSlides, 0.95f, 1.05f, 0.5f);
        DOTweenModuleUI.DOAnchorPos(menuContainer.transform as RectTransform, finalPos, closeTime, false).SetEase(Ease.InSine).OnComplete(
() =>
{
    // Removal from the stack waits until the slide-out ends, so hasMenuOpen stays true during the
    // animation.
    MenuManager.AttemptClose(activeMenu);
    menuOverlay.gameObject.SetActive(false);
    if (closeCallback != null)
    {
        closeCallback();
    }
}
).SetUpdate(true);
    }

    /// <summary>
    /// Gets the active menu currently
    /// </summary>
    /// <returns>Currently active menu</returns>
    public Menu getCurrentMenu()
    {
        if (activeMenus.Count > 0)
        {
            return activeMenus[activeMenus.Count - 1];
        } else
        {
            return null;
        }
    }

    public void DebugListMenus ()
    {
        for (int i = 0; i < activeMenus.Count; i ++)
        {
            Debug.Log("Open Menu:" + activeMenus[i].GetId());
        }
    }

    public bool isOpen(Menu menu)
    {
        return this.activeMenus.Contains(menu);
    }
}
