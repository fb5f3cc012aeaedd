public static class StringUtils
{
    /// <summary>Seconds as "mm:ss", or "h:mm:ss" from an hour on.</summary>
    public static string parseTime(float seconds)
    {
        // Fractions are dropped: 65.9 gives "01:05", and 3725 gives "1:02:05".
        int total = (int)seconds;
        int hours = total / 3600;
        int minutes = total % 3600 / 60;
        int secs = total % 60;
        return hours > 0 ? hours + ":" + minutes.ToString("00") + ":" + secs.ToString("00") : minutes.ToString("00") + ":" + secs.ToString("00");
    }
}
