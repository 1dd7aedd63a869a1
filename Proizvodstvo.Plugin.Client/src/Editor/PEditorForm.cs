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
    /// (items, batches, operations) beside the card of the row selected in it, as the row editor shows them; PEditor_Save
    /// and the main window's "Сохранить" write the order unless saving is disabled.
    /// </summary>
    public class PEditorForm : IxsafenToolWindow
    {
        private readonly ObjectLinkTree tree;
        private readonly Card card;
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
            Text = "Редактор заказа: " + row.Caption;
            tree = new ObjectLinkTree();
            tree.Dock = DockStyle.Left;
            tree.Width = 350;
            tree.ShowLinks = showLinks;
            tree.ShowChildRows = showChildRows;
            tree.Object = row as ContentObjectRow;
            card = new Card();
            card.Dock = DockStyle.Fill;
            card.UseCachedObject = true;
            tree.SelectedChanged += delegate { ShowCard(tree.SelectedRow); };
            Controls.Add(card);
            Controls.Add(tree);
            tree.Row = row;
            ShowCard(row);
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

        private void ShowCard(Row selected)
        {
            if (selected == null || selected == card.CurrentObj) return;
            card.ContentObjectRow = tree.Object;
            card.CurrentObj = selected;
        }

        public bool Save()
        {
            if (DisableSave) return false;
            // the value typed last in the card is posted before the order is written
            card.OnSave(null);
            row.SaveAll();
            return true;
        }

        public override bool Execute(ICommand sender)
        {
            if (sender.CommandName == PCommands.PEditor_Save || sender.CommandName == "Save") return Save();
            return base.Execute(sender);
        }

        public override bool Status(ICommand sender)
        {
            if (sender.CommandName == PCommands.PEditor_Save || sender.CommandName == "Save")
            {
                sender.Enabled = !DisableSave;
                return true;
            }
            return base.Status(sender);
        }
    }
}
