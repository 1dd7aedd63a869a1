using System.Windows.Forms;
using Calculation.Database;

namespace Calculation.Controls.Dialogs
{
    /// <summary>
    /// Selection of rows of a child chapter, which has no link tree of its own.
    /// </summary>
    public class SelectChildRowsDialog : SelectionDialog
    {
        public SelectChildRowsDialog(BaseChapter chapter)
            : base(chapter.GetRows())
        {
            ShowAll = true;
            Text = chapter.Caption;
        }

        /// <summary>
        /// Returns the selected rows, an empty list when the user cancels.
        /// </summary>
        public static ObjectBaseList Execute(BaseChapter chapter, bool multiselect)
        {
            using (SelectChildRowsDialog dlg = new SelectChildRowsDialog(chapter))
            {
                dlg.MultiSelect = multiselect;
                if (dlg.ShowDialog() == DialogResult.OK)
                    return new ObjectBaseList(dlg.SelectedRows);
            }
            return new ObjectBaseList();
        }
    }
}
