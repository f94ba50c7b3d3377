/*
 * A wind event that fires once, the first time it is enabled. It adds 2.5 s of speed-boost time to
 * the map window, sets that window's bonus percentage to a random boost, and then reports itself
 * through the delete callback.
 */
using System;
using UnityEngine;

public class WindEvent : MapRandomEvent
{

    public float minBoost;
    public float maxBoost;

    private const float BOOST_TIME = 2.5f;

    private float boost;
    private bool boostApplied;

    public void OnEnable()
    {
        // The float Random.Range includes both ends, and the value is rerolled on every enable.
        boost = UnityEngine.Random.Range(minBoost, maxBoost);
        base.OnEnable();
    }

    // init
    public void Init(MapWindow _window, MapRandomEvent.EventInteraction _deleteRequest)
    {
        Init(_window, MapRandomEvent.RandomEventType.Wind, _deleteRequest);
    }

    public override string GetInteractionName()
    {
        return "event_wind";
    }

    public override void OnEventEnabled()
    {
        if (!finished)
        {
            {
                // Setting finished first makes the boost run once, even if the event is enabled
                // again.
                finished = true;
                if (!tip_shown)
                {
                    ToastPanel.activeToastPanel.Show(TranslationHandler.Translate("wind_speed_up"), true);
                    tip_shown = true;
                }

                if (Time.realtimeSinceStartup - lastWindSound > 10)
                {
                    lastWindSound = Time.realtimeSinceStartup;
                    MusicHandler.currentHandler.PlayRandomizedAudio(MusicHolder.instance.mapEventWind, 1.0f, 1.0f, 1.0f);
                }


                // Boost time stacks across wind events, while the percentage is replaced by this
                // event's value.
                window.shipIcreasePercentageTime += BOOST_TIME;
                window.bonusShipSpeedIncreasePercentage = boost;
                finished = true;
                removalRequest(this);
            }
        }
    }

    /// <summary>
    /// The flag is shared by all wind events, so the toast appears once per run.
    /// </summary>
    public static bool tip_shown = false;

    public static float lastWindSound = 0;

    public override void OnEventDisabled()
    {
    }
}
