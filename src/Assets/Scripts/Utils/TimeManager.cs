using System;

public static class TimeManager
{
    /// <summary>Seconds from checkPoint until now.</summary>
    public static float calcDifferenceToCurrentTime(DateTime checkPoint)
    {
        // Uses local time, so checkPoint must be local too; a future checkPoint gives a negative
        // value.
        return (float)(DateTime.Now - checkPoint).TotalSeconds;
    }
}
