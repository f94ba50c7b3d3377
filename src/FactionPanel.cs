using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a gain in standing for a while: the header, the level's name and description, the amount
/// gained and the progress bar filled to scoreAfter out of the level's required score.
/// </summary>
public class FactionPanel : MonoBehaviour
{
    public static FactionPanel activeFactionPanel;

    public TextMeshProUGUI headerText;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI descriptionText;
    public TextMeshProUGUI amountText;
    public Image progressFill;

    private float timeLeft;

    void Awake()
    {
        activeFactionPanel = this;
        gameObject.SetActive(false);
    }

    public void Show(string header, float duration, FactionRelationship.Faction.ReputationIncreaseResult result)
    {
        gameObject.SetActive(true);
        timeLeft = duration;
        headerText.text = header;
        nameText.text = TranslationHandler.Translate(result.repLevel.nameKey);
        descriptionText.text = TranslationHandler.Translate(result.repLevel.descriptionKey);
        amountText.text = "+" + result.amount;
        progressFill.fillAmount = result.repLevel.requiredScore > 0 ? Mathf.Clamp01((float)result.scoreAfter / result.repLevel.requiredScore) : 1f;
    }

    void Update()
    {
        timeLeft -= Time.unscaledDeltaTime;
        if (timeLeft <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
