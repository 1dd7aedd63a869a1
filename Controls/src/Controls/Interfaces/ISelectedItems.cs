/*
 * Contract exposing the currently selected database objects as a list.
 */
using Calculation.Database;

namespace Calculation.Controls.Interfaces
{
    public interface ISelectedItems
    {
        DBObjectList SelectedItems { get; }
    }
}
