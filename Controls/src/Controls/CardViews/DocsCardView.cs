using System;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Editors;

namespace Calculation.Controls.CardViews
{
    /// <summary>
    /// Documents linked to the object; a double click opens the document in its editor.
    /// </summary>
    public class DocsCardView : BaseCardView
    {
        private ListBox lbDocs;

        public DocsCardView(Card card, ObjectBaseList obj, bool init) : base(card, obj, init)
        {
            if (init)
            {
                lbDocs = new ListBox();
                lbDocs.Dock = DockStyle.Fill;
                lbDocs.IntegralHeight = false;
                lbDocs.Format += (sender, e) => e.Value = (e.ListItem as DBObject).Caption;
                lbDocs.DoubleClick += new EventHandler(lbDocs_DoubleClick);
                Controls.Add(lbDocs);
            }
            Order = 35;
        }

        private LinkList GetDocumentLinks()
        {
            LinkList list = new LinkList();
            Row row = Object as Row;
            if (row == null) return list;
            foreach (BaseLink link in row.Links)
            {
                if (link.ChildRow is Document) list.Add(link);
            }
            return list;
        }

        protected override bool CanShowView()
        {
            return base.CanShowView() && GetDocumentLinks().Count > 0;
        }

        public override void ShowView()
        {
            base.ShowView();
            lbDocs.BeginUpdate();
            lbDocs.Items.Clear();
            foreach (BaseLink link in GetDocumentLinks())
                lbDocs.Items.Add(link.ChildRow);
            lbDocs.EndUpdate();
        }

        private void lbDocs_DoubleClick(object sender, EventArgs e)
        {
            Document doc = lbDocs.SelectedItem as Document;
            if (doc != null) DocEditor.Instance.View(doc);
        }

        public override string ToString()
        {
            return "Документы";
        }
    }
}
