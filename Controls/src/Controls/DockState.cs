using System.Windows.Forms;

namespace Calculation.Controls
{
    /// <summary>
    /// Sequential values, not flags; one state at a time. Auto-hide states precede the matching
    /// docked states, and Hidden is last.
    /// </summary>
    public enum DockState
    {
        /// <summary>
        /// The object is unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The object is docked as a floating object
        /// </summary>
        Float = 1,
        /// <summary>
        /// The object is docked to the top and is autohidden
        /// </summary>
        DockTopAutoHide = 2,
        /// <summary>
        /// The object is docked to the left and is autohidden
        /// </summary>
        DockLeftAutoHide = 3,
        /// <summary>
        /// The object is docked to the bottom and is autohidden
        /// </summary>
        DockBottomAutoHide = 4,
        /// <summary>
        /// The object is docked to the right and is autohidden
        /// </summary>
        DockRightAutoHide = 5,
        /// <summary>
        /// The object is docked to the center
        /// </summary>
        Document = 6,
        /// <summary>
        /// The object is docked to the top
        /// </summary>
        DockTop = 7,
        /// <summary>
        /// The object is docked to the left
        /// </summary>
        DockLeft = 8,
        /// <summary>
        /// The object is docked to the bottom
        /// </summary>
        DockBottom = 9,
        /// <summary>
        /// The object is docked to the right
        /// </summary>
        DockRight = 10,
        /// <summary>
        /// The object is hidden
        /// </summary>
        Hidden = 11,
        Floating = Float,
        Top = DockTop,
    }
}
