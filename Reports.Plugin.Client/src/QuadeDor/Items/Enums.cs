using System;

namespace QuadeDor.Items
{
    /// <summary>
    /// Where an item is painted: on paper, in the viewer, in the designer, or while its text is edited.
    /// </summary>
    public enum PaintMode { Print, View, Design, Edit }

    /// <summary>
    /// Which layer of an item is painted in one pass.
    /// </summary>
    public enum LayoutType { Content, Borders, Printing, InvisibleLines }

    /// <summary>
    /// The handles of a selected rectangle.
    /// </summary>
    public enum GrabPoints { LeftTop, TopMiddle, RightTop, RightMiddle, RightBottom, BottomMiddle, LeftBottom, LeftMiddle, Center, Move }

    public enum HorzAlign { Left, Center, Right, Justify }

    public enum VertAlign { Top, Center, Bottom }

    /// <summary>
    /// Direction of a text: normal, turned to read from top down, or from bottom up.
    /// </summary>
    public enum Orientation { Normal, TopDown, DownTop }

    public enum ImageFitType { NoFit, FitToSize, FitToSizeIfLarger, FitWidth, FitWidthIfLarger }

    public enum LineStyle { Solid, Dash, Dot, DashDot, DashDotDot, Double }

    [Flags]
    public enum BorderLines { None = 0, Left = 1, Top = 2, Right = 4, Bottom = 8, All = 15 }

    /// <summary>
    /// Flags a table row carries while the generator distributes rows over pages.
    /// </summary>
    [Flags]
    public enum DistributeFlags { Normal = 0, HasChildRows = 1 }

    /// <summary>
    /// Kind of items a selection holds, for the property pages of the designer.
    /// </summary>
    public enum ItemType { Common, Page, Table, TableRows, Text, Texts }
}
