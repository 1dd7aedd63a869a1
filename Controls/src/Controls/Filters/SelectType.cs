namespace Controls.Filters
{
    /// <summary>
    /// Which properties a property selection offers: of objects, of links or both.
    /// </summary>
    public enum SelectType
    {
        All,
        Object,
        Link
    }
}
