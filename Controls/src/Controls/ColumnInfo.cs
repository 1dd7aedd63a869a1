namespace Calculation.Controls
{
    /// <summary>
    /// A column added by the user code to a grid or tree: the column object and the position it
    /// is inserted at when the columns are rebuilt.
    /// </summary>
    public class ColumnInfo
    {
        public object Column;
        public int Index;
    }
}
