/*
 * Contract for a control that adds or creates rows in a chapter and returns the resulting links.
 * It deletes rows along with their links, reports which chapters allow each operation, and lists
 * its commands.
 */
using System.Collections.Generic;
using Calculation.BaseControls;
using Calculation.Database;
using Calculation.Database.Filters;
using System.Windows.Forms.Design;
using Calculation.Controls.DataGrid.Editor;

namespace Calculation.Controls.Interfaces
{
    public interface IAddRemoveControl
    {
        List<BaseLink> AddRow(BaseChapter ch);

        List<BaseLink> CreateRow(BaseChapter ch);

        void DeleteRows(ObjectBaseList rows, LinkList links);

        BaseChapterList CanCreateRow();

        BaseChapterList CanAddRow();

        BaseChapterList CanRemoveRow();

        ControlCommandList GetCommands();

    }
}
