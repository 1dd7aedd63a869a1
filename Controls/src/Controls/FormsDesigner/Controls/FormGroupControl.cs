/*
 * A DevExpress GroupControl subclass with no added members, which gives the forms designer a group
 * box type of its own.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Calculation.Controls.Interfaces;
using DevExpress.XtraLayout;
using DevExpress.Utils;
using Calculation.Database;
using Calculation.Database.Filters;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace Calculation.Controls.FormsDesigner.Controls
{
    public class FormGroupControl : GroupControl
    {
        public FormGroupControl()
        {            
        }
    }
}
