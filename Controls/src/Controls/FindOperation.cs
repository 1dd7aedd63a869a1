/*
 * Find, replace or replace-all choice taken by the Find methods of IFind and IFindInReport.
 */
namespace Calculation.Controls
{
    public enum FindOperation
    {
        Find,
        Replace,
        ReplaceAll
    }
}
