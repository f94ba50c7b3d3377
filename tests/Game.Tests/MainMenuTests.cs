using UnityEngine;
using Xunit;

/// <summary>The main menu's screens, in their scene.</summary>
public class MainMenuTests
{
    [Fact]
    public void CreditsOpenScrollTheirTextAfterTheSlideInAndClose()
    {
        TestWorld.Fresh();
        Scenes.Load("MainMenuScene");
        CreditsMenu credits = GameObject.Find("CreditsMenu").GetComponent<CreditsMenu>();
        RectTransform text = credits.creditsText.rectTransform;
        text.sizeDelta = new Vector2(0, 600);

        MainMenuScene.instance.OpenCredits();
        Assert.True(MenuManager.currentManager.isOpen(credits.creditMenu));
        EngineLoop.Run(10);
        Assert.Equal(-100, text.anchoredPosition.y);
        EngineLoop.Run(30);
        Assert.InRange(text.anchoredPosition.y, -100 + 20, -100 + 30);

        credits.Close();
        EngineLoop.Run(15);
        Assert.Same(MainMenuScene.instance.menu, MenuManager.currentManager.getCurrentMenu());
        Assert.False(credits.gameObject.activeSelf);
    }
}
