using System.Windows.Forms;

namespace Calculation.Controls
{
    /// <summary>
    /// Bit flags except All, which is zero and means every area.
    /// </summary>
    public enum DockAreas
    {
        /// <summary>
        /// Can dock anywhere
        /// </summary>
        All = 0,
        None = All,
        /// <summary>
        /// Cannot be docked--floating only
        /// </summary>
        Float = 0x1,
        /// <summary>
        /// Can be docked on the left/right side
        /// </summary>
        DockLeft = 0x2,
        /// <summary>
        /// Can be docked on the left/right side
        /// </summary>
        DockRight = 0x4,
        /// <summary>
        /// Can be docked at the top/bottom
        /// </summary>
        DockTop = 0x8,
        /// <summary>
        /// Can be docked at the top/bottom
        /// </summary>
        DockBottom = 0x10,
        /// <summary>
        /// Can be docked in the center
        /// </summary>
        Document = 0x20,
        AllExceptDocumented = Float | DockLeft | DockRight | DockTop | DockBottom
    }
}
