/*
 * Moves a marker image around a circle of radius 48, clockwise from the top as the week
 * progresses.
 */
using UnityEngine;

public class WeekClockIndicator : MonoBehaviour
{
    public UnityEngine.UI.Image weekClockImage;

    private void Start()
    {
    }

    private void Update()
    {
        // At 0 percent the marker sits at (0, 48), and at 25 percent the angle is 0 degrees, which
        // gives (48, 0).
        this.weekClockImage.rectTransform.anchoredPosition = (Vector2) new Vector3(Mathf.Round(48f * Mathf.Cos((90f - 360f * Profile.getInstance().activeSession.timer.WeekPercentageComplete()) * Mathf.Deg2Rad)), Mathf.Round(48f * Mathf.Sin((90f - 360f * Profile.getInstance().activeSession.timer.WeekPercentageComplete()) * Mathf.Deg2Rad)), 0.0f);
    }
}
