using System.IO;

/// <summary>
/// The session's clock. Sailing time (Advance) fills the current day; each new day sends
/// "IN_GAME_TIMER_NEW_DAY" on the "IN_GAME_DAY_TIMER" channel with data[0] = the weekday (0 starts
/// a week), and every WEEKS_IN_MONTH weeks "IN_GAME_TIMER_NEW_MONTH" with data[0] = the month.
/// </summary>
public class InGameTimer
{
    public const string CHANNEL = "IN_GAME_DAY_TIMER";
    public const string NEW_DAY_KEY = "IN_GAME_TIMER_NEW_DAY";
    public const string NEW_MONTH_KEY = "IN_GAME_TIMER_NEW_MONTH";

    /// <summary>
    /// Seconds of sailing that make one day.
    /// </summary>
    public const float DAY_LENGTH = 10f;
    public const int DAYS_IN_WEEK = 5;
    public const int WEEKS_IN_MONTH = 4;

    /// <summary>
    /// Day of the week, 0 to DAYS_IN_WEEK - 1.
    /// </summary>
    public int day;
    public int totalDays;
    public float dayTime;

    public InGameTimer()
    {
        day = 0;
        totalDays = 0;
        dayTime = 0;
    }

    public InGameTimer(BinaryReader reader, int loadedSaveVer)
    {
        totalDays = reader.ReadInt32();
        dayTime = reader.ReadSingle();
        day = totalDays % DAYS_IN_WEEK;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(totalDays);
        writer.Write(dayTime);
    }

    /// <summary>
    /// Adds t seconds; each full DAY_LENGTH passed starts a new day.
    /// </summary>
    public void Advance(float t)
    {
        dayTime += t;
        while (dayTime >= DAY_LENGTH)
        {
            dayTime -= DAY_LENGTH;
            NextDay();
        }
    }

    /// <summary>
    /// Skips the rest of the current day: the next day starts at once.
    /// </summary>
    public void AdvanceByDay()
    {
        dayTime = 0;
        NextDay();
    }

    /// <summary>
    /// 0 at the start of a week, nearly 1 at its end.
    /// </summary>
    public float WeekPercentageComplete()
    {
        return (day + dayTime / DAY_LENGTH) / DAYS_IN_WEEK;
    }

    /// <summary>
    /// Rich-text icon of a weekday, e.g. 2 gives the "day_2" sprite.
    /// </summary>
    public static string GetDayTextIcon(int day)
    {
        return "<sprite name=\"day_" + day + "\">";
    }

    private void NextDay()
    {
        totalDays++;
        day = totalDays % DAYS_IN_WEEK;

        ObserverEngine.ObserverMessage dayMsg = new ObserverEngine.ObserverMessage(NEW_DAY_KEY);
        dayMsg.data[0] = day;
        SingletonTemplate<ObserverEngine>.instance.SendGameMessage(CHANNEL, dayMsg);

        if (totalDays % (DAYS_IN_WEEK * WEEKS_IN_MONTH) == 0)
        {
            ObserverEngine.ObserverMessage monthMsg = new ObserverEngine.ObserverMessage(NEW_MONTH_KEY);
            monthMsg.data[0] = totalDays / (DAYS_IN_WEEK * WEEKS_IN_MONTH);
            SingletonTemplate<ObserverEngine>.instance.SendGameMessage(CHANNEL, monthMsg);
        }
    }
}
