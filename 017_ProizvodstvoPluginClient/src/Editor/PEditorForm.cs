using System;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Interfaces;
using Proizvodstvo.Plugin.Client;

namespace Proizvodstvo.Plugin.Editor
{
    /// <summary>
    /// The order editor ("Редактор заказа"): a dock window with the tree of the order's rows over their links
    /// (items, batches, operations); PEditor_Save writes the order unless saving is disabled.
    /// </summary>
    public class PEditorForm : IxsafenToolWindow
    {
        private readonly ObjectLinkTree tree;
        private readonly Row row;

        public PEditorForm(BaseForm form, Row row, DateTime creationTime, bool showLinks)
            : this(form, row, creationTime, showLinks, true)
        {
        }

        public PEditorForm(BaseForm form, Row row, DateTime creationTime, bool showLinks, bool showChildRows)
            : base(form)
        {
            this.row = row;
            CreationTime = creationTime;
            Text = "Редактор заказа: " + row;
            tree = new ObjectLinkTree();
            tree.Dock = DockStyle.Fill;
            tree.ShowLinks = showLinks;
            tree.ShowChildRows = showChildRows;
            tree.Object = row as ContentObjectRow;
            Controls.Add(tree);
            tree.Row = row;
            AddCommand1(PCommands.PEditor_Save, "Сохранить", (System.Drawing.Image)null, false, false, (DevExpress.XtraBars.BarItem)null, true, (DevExpress.XtraBars.BarItem)null, false, (DevExpress.XtraBars.Bar)null, this);
        }

        public ShedullerGraphicForm ShedullerGraphicForm { get; set; }

        public bool DisableSave { get; set; }

        public bool CachedMode { get; set; }

        public DateTime CreationTime { get; private set; }

        public Row Row
        {
            get { return row; }
        }

        public Row SelectedRow
        {
            get { return tree.SelectedRow; }
            set { tree.SelectedRow = value; }
        }

        public bool Save()
        {
            if (DisableSave) return false;
            return row.Save();
        }

        public override bool Execute(ICommand sender)
        {
            if (sender.CommandName == PCommands.PEditor_Save) return Save();
            return base.Execute(sender);
        }

        public override bool Status(ICommand sender)
        {
            if (sender.CommandName == PCommands.PEditor_Save)
            {
                sender.Enabled = !DisableSave;
                return true;
            }
            return base.Status(sender);
        }
    }
}
