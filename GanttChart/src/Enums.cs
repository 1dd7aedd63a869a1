/*
 * Declares the chart's enumerations and its item-changed delegate; TopElementStyle and
 * ElementStyle have explicit numeric values, while the others are numbered from zero in
 * declaration order.
 */
using System.Drawing.Drawing2D;

namespace GanttChart
{
    public enum TopElementStyle
    {
        None = 0,
        Normal = 4,
        TopSeries = 5,
        TopAll = 6,
        NextElement = 7,
        TopWidth3 = 8,
    }

    public delegate void ItemChangedEventHandler(object sender, ItemChangedEventArgs e);

    public enum HeaderStatus
    {
        None,
        Amber,
        Blue,
        Green,
        Red,
        Uv,
        White,
        Yellow
    }

    public enum ElementStyle
    {
        None = 0,
        DiagonalCross = 1,

    }

    /// <summary>
    /// Internal to the assembly, unlike the other enumerations here.
    /// </summary>
    enum ResizeMode
    {
        None,
        Left,
        Right
    }
}
