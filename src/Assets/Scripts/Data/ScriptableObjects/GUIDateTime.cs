/*
 * Copies a DateTime's calendar and clock parts into public int fields that Unity can serialize;
 * the Kind and anything finer than a millisecond are dropped.
 */
using System;

[Serializable]
public class GUIDateTime
{
    public int year;
    public int month;
    public int day;
    public int hours;
    public int minutes;
    public int seconds;
    public int miliseconds;

    public GUIDateTime(DateTime dateTime)
    {
        year = dateTime.Year;
        month = dateTime.Month;
        day = dateTime.Day;
        hours = dateTime.Hour;
        minutes = dateTime.Minute;
        seconds = dateTime.Second;
        miliseconds = dateTime.Millisecond;
    }
}
