/*
 * Formats a duration given in seconds as "d h m s" text, either with every non-zero unit or
 * trimmed to two units.
 */
using System;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class Utility
{
    public static string GetFullTimeSting(float seconds)
    { 
        string text = string.Empty;
        // DateTime(0) is day 1 of the first month, so Day - 1 is the number of whole days.
        // Negative seconds make AddSeconds throw ArgumentOutOfRangeException.
        DateTime time = new DateTime(0).AddSeconds(seconds);
        if (time.Day > 1)
        {
            text += (time.Day - 1) + "d ";
        }
        if (time.Hour > 0)
        {
            text += time.Hour + "h ";
        }
        if (time.Minute > 0)
        {
            text += time.Minute + "m ";
        }
        // Seconds are always appended, even when zero. For example, 90061 s gives "1d 1h 1m 1s "
        // and 3600 s gives "1h 0s ".
        if (time.Second >= 0)
        {
            text += time.Second + "s ";
        }
        return text;
    }


    /// <summary>
    /// Shows at most two units unless showSeconds forces seconds. For example, 3725 s gives
    /// "1h 2m ", or "1h 2m 5s " when showSeconds is true.
    /// </summary>
    public static string GetTimeSting(float seconds, bool showSeconds = false)
    {
        string text = string.Empty;
        // Counts the units written so far; hours and minutes are added only while fewer than two
        // are shown.
        int show = 0;
        DateTime time = new DateTime(0).AddSeconds(seconds);
        if (time.Day > 1)
        {
            text += (time.Day - 1) + "d ";
            show++;
        }
        if (time.Hour > 0 && show < 2)
        {
            text += time.Hour + "h ";
            show++;
        }
        if (time.Minute > 0 && show < 2)
        {
            text += time.Minute + "m ";
            show++;
        }
        if (time.Second >= 0)
        {
            // With two units already shown, seconds appear only if showSeconds is set. For
            // example, 90061 s gives "1d 1h ".
            if (show < 2 || showSeconds)
            {
                text += time.Second + "s ";
                show++;
            }
        }
        return text;
    }
}
