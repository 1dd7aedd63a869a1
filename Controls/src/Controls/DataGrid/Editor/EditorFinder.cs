/*
 * Walks a control tree depth-first, in each Controls collection's order, and collects every
 * BaseEdit it finds. Once a BaseEdit is found, its own children are not searched.
 */
using System.Collections.Generic;

using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace Calculation.Controls.DataGrid.Editor
{
    public static class EditorFinder
    {
       
        /// <summary>
        /// Recursion covers nested panels or containers of any depth. A control with no children
        /// adds nothing, and an empty tree returns an empty list.
        /// </summary>
        public static List<BaseEdit> FindEditors(Control drawControl)
        {
            List<BaseEdit> editors = new List<BaseEdit>();
            foreach (Control td in drawControl.Controls)
            {
                BaseEdit editor = td as BaseEdit;
                if (editor != null)
                    editors.Add(editor);
                else
                    editors.AddRange(FindEditors(td));
            }
            return editors;
        }
    }
}
