/*
 * Internal choice of find, replace or replace-all within the data grid namespace.
 */
namespace Calculation.Controls.DataGrid
{
    enum FindOperation
    {
        Find,
        Replace,
        ReplaceAll
    }
}
