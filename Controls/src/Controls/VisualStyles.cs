/*
 * Drawing style choices; Default is an alias sharing Mozilla's value, zero.
 */
namespace Calculation.Controls
{
    public enum VisualStyles
    {
        Mozilla,
        XP,
        Win9x,
        DoubleDots,
        Lines,
        Windows2000,
        Default = Mozilla
    }
}
