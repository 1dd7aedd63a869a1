using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Controls.Dialogs
{
    /// <summary>
    /// Lets the user pick rows of a chapter, or of one of several chapters, as they stood at the
    /// given time. With ShowAdd the dialog offers "Добавить", which closes it with Retry so the
    /// caller can create a new object and ask again.
    /// </summary>
    public class LinkDialog : OKCancelDialog
    {
        private ComboBox cbChapter;
        private ListBox listBox;
        private Button bAdd;
        private BaseChapterList chapters;
        private DateTime time;
        private List<DBObject> selectionOrder = new List<DBObject>();
        private bool selectionInOrder = false;

        public LinkDialog(BaseChapter chapter, DateTime time)
            : this(new BaseChapterList(new BaseChapter[] { chapter }), time)
        {
        }

        public LinkDialog(BaseChapterList chapters, DateTime time)
        {
            this.chapters = chapters;
            this.time = time;

            listBox = new ListBox();
            listBox.Dock = DockStyle.Fill;
            listBox.IntegralHeight = false;
            listBox.FormattingEnabled = true;
            listBox.Format += (sender, e) => e.Value = (e.ListItem as DBObject).Caption;
            listBox.SelectedIndexChanged += new EventHandler(listBox_SelectedIndexChanged);
            listBox.DoubleClick += (sender, e) => { if (listBox.SelectedItem != null) DialogResult = DialogResult.OK; };

            cbChapter = new ComboBox();
            cbChapter.Dock = DockStyle.Top;
            cbChapter.DropDownStyle = ComboBoxStyle.DropDownList;
            cbChapter.Format += (sender, e) => e.Value = (e.ListItem as BaseChapter).Caption;
            foreach (BaseChapter ch in chapters)
                cbChapter.Items.Add(ch);
            cbChapter.Visible = chapters.Count > 1;
            cbChapter.SelectedIndexChanged += (sender, e) => FillList();

            bAdd = new Button();
            bAdd.Text = "Добавить";
            bAdd.Dock = DockStyle.Bottom;
            bAdd.Visible = false;
            bAdd.Click += (sender, e) => DialogResult = DialogResult.Retry;

            panel1.Controls.Add(listBox);
            panel1.Controls.Add(cbChapter);
            panel1.Controls.Add(bAdd);
            ClientSize = new System.Drawing.Size(450, 400);
            Text = "Выбор объекта";
            MultiSelect = true;
            if (cbChapter.Items.Count > 0) cbChapter.SelectedIndex = 0;
        }

        public bool MultiSelect
        {
            get { return listBox.SelectionMode == SelectionMode.MultiExtended; }
            set { listBox.SelectionMode = value ? SelectionMode.MultiExtended : SelectionMode.One; }
        }

        public bool ShowAdd
        {
            get { return bAdd.Visible; }
            set { bAdd.Visible = value; }
        }

        /// <summary>
        /// With true SelectedRows come in the order the user picked them, else in list order.
        /// </summary>
        public bool SelectionInOrder
        {
            get { return selectionInOrder; }
            set { selectionInOrder = value; }
        }

        /// <summary>
        /// The chapter whose rows are listed.
        /// </summary>
        public BaseChapter Chapter
        {
            get { return cbChapter.SelectedItem as BaseChapter; }
        }

        public DBObjectList SelectedRows
        {
            get
            {
                DBObjectList list = new DBObjectList();
                if (selectionInOrder)
                {
                    foreach (DBObject obj in selectionOrder)
                        if (listBox.SelectedItems.Contains(obj)) list.Add(obj);
                }
                else
                {
                    foreach (object item in listBox.SelectedItems)
                        list.Add(item as DBObject);
                }
                return list;
            }
        }

        void listBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectionOrder.RemoveAll(o => !listBox.SelectedItems.Contains(o));
            foreach (object item in listBox.SelectedItems)
                if (!selectionOrder.Contains(item as DBObject)) selectionOrder.Add(item as DBObject);
        }

        private void FillList()
        {
            listBox.BeginUpdate();
            listBox.Items.Clear();
            selectionOrder.Clear();
            BaseChapter chapter = Chapter;
            if (chapter != null)
            {
                ObjectBaseList rows = chapter.GetRows(false, true, false, time, null);
                if (rows != null)
                    foreach (ObjectBase row in rows)
                        listBox.Items.Add(row);
            }
            listBox.EndUpdate();
        }

        /// <summary>
        /// Shows the dialog over the chapter; the rows picked, or an empty list on cancel.
        /// </summary>
        public static DBObjectList Execute(BaseChapter chapter, bool multiSelect)
        {
            using (LinkDialog dlg = new LinkDialog(chapter, Calculation.Service.Options.Instance.ViewOptions.CurrentTime))
            {
                dlg.MultiSelect = multiSelect;
                if (dlg.ShowDialog() == DialogResult.OK)
                    return dlg.SelectedRows;
            }
            return new DBObjectList();
        }
    }
}
