/*
 * Water gauge for the player's ship, with the stored amount shown as text. A fill rect moves from
 * y -72 when empty to y 0 when full. OnEnable snaps the gauge to the current level, and
 * water_added messages update the text and tween the fill over 0.25 seconds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class WaterDisplayUI : MonoBehaviour, ObserverEngine.ObserverListener
{
    public RectTransform fill;
    public TextMeshProUGUI waterStorageText;
    private bool connected;

    public void OnEnable()
    {
        if (!this.connected)
            SingletonTemplate<ObserverEngine>.instance.AddListener("fuel", this);
        this.waterStorageText.gameObject.SetActive(true);
        this.waterStorageText.text = Profile.getInstance().activeSession.getPlayerShip().waterStored.ToString();
        this.fill.anchoredPosition = new Vector2(this.fill.anchoredPosition.x, this.getYRatio());
    }

    private void OnDisable()
    {
        this.waterStorageText.gameObject.SetActive(false);
    }

    private float getYRatio()
    {
        ShipData playerShip = Profile.getInstance().activeSession.getPlayerShip();
        // Half full gives -72 + 36 = -36; storage over capacity is clamped to 0.
        return -72f + 72f * Mathf.Min(1f, (float) playerShip.waterStored / playerShip.getMaxWaterStored());
    }

    public void Receive(ObserverEngine.ObserverMessage message)
    {
        if (!(message.key == "water_added"))
            return;
        this.waterStorageText.text = Profile.getInstance().activeSession.getPlayerShip().waterStored.ToString();
        // Finishing any running tween first stops tweens from stacking.
        this.fill.DOComplete();
        this.fill.DOAnchorPosY(this.getYRatio(), 0.25f);
    }
}
