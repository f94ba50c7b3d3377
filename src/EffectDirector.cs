using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene's UI effects: hover hints, coins flying between the gold panel and a building, and
/// rising texts. Each effect is a pooled object from its prefab, placed under a holder and given
/// back to the pool when done.
/// </summary>
public class EffectDirector : MonoBehaviour
{
    public static EffectDirector activeDirector;

    public GameObject uiEffectHolder;
    public GameObject uiGoldPanel;
    public GameObject priceHintPrefab;
    public GameObject priceHintPrefabWithAverageCosts;
    public GameObject priceHintPrefabWithDemand;
    public GameObject resourceCostHintPrefab;
    public GameObject errorHintPrefab;
    public GameObject coinPrefab;
    public GameObject flyingTextPrefab;
    public GameObject gainedResourcePrefab;
    public GameObject yesEffectPrefab;
    public GameObject noEffectPrefab;
    public GameObject thinkingPrefab;
    public GameObject flyingIconPrefab;
    public Sprite coinResourceIcon;

    private GameObject activeHint;

    void Awake()
    {
        activeDirector = this;
    }

    /// <summary>
    /// Hides the hint shown before and shows a pooled one from the prefab under holder, its first
    /// child saying header and its second text. With a button given, the hint sits at hintPos
    /// measured in the button's rect (0.5, -2.5: centred, two and a half button heights below its
    /// bottom edge), else at position; pivot, when given, becomes the hint's pivot. The two flags only
    /// tune the look, and nothing is drawn here.
    /// </summary>
    public GameObject ShowHint(GameObject hintPrefab, RectTransform holder, Vector3 position, string header, string text,
        bool fadeIn, Vector2 pivot = default, RectTransform buttonPos = null, Vector2 hintPos = default, bool keepOnTop = false)
    {
        HideHint();
        activeHint = IxnenexPoolManager.Create(hintPrefab, position, Quaternion.identity);
        var rect = activeHint.transform as RectTransform;
        rect.SetParent(holder);
        if (pivot.x != 0 || pivot.y != 0)
        {
            rect.pivot = pivot;
        }
        if (buttonPos != null)
        {
            Rect area = buttonPos.rect;
            position = buttonPos.position + new Vector3(area.x + hintPos.x * area.width, area.y + hintPos.y * area.height);
        }
        rect.position = position;
        rect.GetChild(0).GetComponent<TextMeshProUGUI>().text = header;
        rect.GetChild(1).GetComponent<TextMeshProUGUI>().text = text;
        return activeHint;
    }

    public void HideHint()
    {
        if (activeHint != null)
        {
            IxnenexPoolManager.Return(activeHint);
            activeHint = null;
        }
    }

    /// <summary>
    /// count coins fly from one object to the other, each arriving a little later than the one before.
    /// </summary>
    public void FlyUpCoins(GameObject from, GameObject to, int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject coin = IxnenexPoolManager.Create(coinPrefab, from.transform.position, Quaternion.identity);
            coin.transform.SetParent(uiEffectHolder.transform);
            coin.transform.DOMove(to.transform.position, 0.5f + 0.05f * i).OnComplete(() => IxnenexPoolManager.Return(coin));
        }
    }

    /// <summary>
    /// A text with an icon (none when null) rises 50 units from position over duration seconds
    /// under holder (else the effect holder), then goes and calls back; unscaled keeps it moving
    /// while the game is paused.
    /// </summary>
    public void CreateFlyingText(string text, Sprite icon, Vector3 position, bool unscaled, float duration,
        Util.VoidCallback callback = null, RectTransform holder = null)
    {
        GameObject flyingText = IxnenexPoolManager.Create(flyingTextPrefab, position, Quaternion.identity);
        flyingText.transform.SetParent(holder != null ? holder : uiEffectHolder.transform);
        flyingText.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = text;
        Transform iconObject = flyingText.transform.GetChild(1);
        iconObject.gameObject.SetActive(icon != null);
        iconObject.GetComponent<Image>().sprite = icon;
        flyingText.transform.DOMove(position + new Vector3(0, 50), duration).SetUpdate(unscaled).OnComplete(() =>
        {
            IxnenexPoolManager.Return(flyingText);
            callback?.Invoke();
        });
    }

    /// <summary>
    /// A gained item's icon flies from the screen point to the other, shrinking from the given scale.
    /// </summary>
    public void ItemGainedEffect(Vector3 from, Vector3 to, Sprite icon, Vector3 scale)
    {
        Fly(flyingIconPrefab, uiEffectHolder.transform, from, to, icon, scale);
    }

    /// <summary>
    /// A taken quest flies from the quest giver to the journal button.
    /// </summary>
    public void TakeQuestEffect(Vector3 from, Vector3 to)
    {
        Fly(flyingIconPrefab, uiEffectHolder.transform, from, to, null, Vector3.one);
    }

    /// <summary>
    /// count items fly from one object to the ship, under the canvas.
    /// </summary>
    public void LoadToShip(GameObject prefab, RectTransform canvas, GameObject from, GameObject ship, Sprite icon, int count)
    {
        for (int i = 0; i < count; i++)
        {
            Fly(prefab, canvas, from.transform.position, ship.transform.position, icon, Vector3.one);
        }
    }

    /// <summary>
    /// Moves amount water into the ship (out of it when negative) and shows it flying between the two points.
    /// </summary>
    public void TakeWater(int amount, Vector3 from, Vector3 to, ShipData ship)
    {
        ship.waterStored += amount;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage("fuel", new ObserverEngine.ObserverMessage("water_added"));
        Fly(flyingIconPrefab, uiEffectHolder.transform, from, to, null, Vector3.one);
    }

    private void Fly(GameObject prefab, Transform holder, Vector3 from, Vector3 to, Sprite icon, Vector3 scale)
    {
        GameObject flying = IxnenexPoolManager.Create(prefab, from, Quaternion.identity);
        flying.transform.SetParent(holder);
        flying.transform.localScale = scale;
        if (icon != null)
        {
            flying.GetComponent<Image>().sprite = icon;
        }
        flying.transform.DOScale(Vector3.one, 0.5f).SetUpdate(true);
        flying.transform.DOMove(to, 0.5f).SetUpdate(true).OnComplete(() => IxnenexPoolManager.Return(flying));
    }
}
