namespace AlnezaMonthWorkCalendar
{
    /// <summary>
    /// How the background of a day is filled.
    /// </summary>
    public enum EStyle
    {
        esColor
    }
}
