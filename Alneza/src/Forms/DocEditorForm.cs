/*
 * Opens stored documents in external applications and saves the user's edits back on request. It
 * writes each document to a temporary file under the application's Temp folder, launches that file
 * through the shell and lists it in a virtual-mode grid. EditDocument records a DocInfo that pairs
 * the loaded document with its file, and CellValueNeeded reads rows from that list by index. A
 * row's save button reads the file back into a freshly loaded copy of the document and saves it.
 * The window closes whenever the active part changes, and Dispose detaches that handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

using Service;
using Interfaces;

using Calculation.Database;
using Calculation.Controls;
using Calculation.Dialogs;

namespace Calculation.Forms
{
    public class DocEditorForm : IxsafenToolWindow
    {
        private DataGridView Grid;
        private DataGridViewTextBoxColumn ColumnName;
        private DataGridViewButtonColumn ColumnAction;
        /// <summary>
        /// Grid row i shows docs[i]; Grid.RowCount is set from this list's count, so the two must
        /// stay in step.
        /// </summary>
        private List<DocInfo> docs = new List<DocInfo>();
        private DataTable dtTestData = new DataTable();
        private IContainer components = null;

        public DocEditorForm(BaseForm form)
            : base(form)
	    {
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            InitializeComponent();

            DockableAreas = DockAreas.Document;

            ColumnAction.UseColumnTextForButtonValue = true;
            ColumnAction.Text = "Сохранить";

            Grid.RowHeadersVisible = false;
            Grid.AllowUserToResizeRows = false;
            Grid.ReadOnly = true;
            Grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // In virtual mode the grid stores no values and asks Grid_CellValueNeeded for each
            // visible cell.
            Grid.VirtualMode = true;

            Bitmap img = ImageHelper.LoadImage(GetType(), "Calculation.Resources.Forms.documentForm.png");

            this.Image = img;

            // DataSchema.Instance outlives this window, so Dispose removes this subscription.
            DataSchema.Instance.ActivePartChanged += new EventHandler(Instance_ActivePartChanged);
        }

        private void Instance_ActivePartChanged(object sender, EventArgs e)
        {
            // Closing does not write temp files back, so edits not yet saved through the button
            // stay only on disk.
            Close();
        }

        public void EditDocument(Document doc)
        {
            // The chapter is copied onto the loaded object because SaveDoc later reloads using
            // info.Doc.Chapter.
            Document myDoc = (Document)DatabaseHelper.Connector.LoadObject(doc.Id, typeof(Document), true, doc.ObjectType, doc.Chapter);
            myDoc.Chapter = doc.Chapter;
            string dir = Application.StartupPath + "\\Temp\\";
            DirectoryInfo di = new DirectoryInfo(dir);

            if (!di.Exists)
                di.Create();

            // Document Id 42 named "report.docx" gives Temp\42_report.docx; the Id prefix
            // separates documents with equal names, and the kept extension lets the shell choose
            // the application.
            string filename = dir + myDoc.Id.ToString() + "_" + myDoc.DocName;

            FileInfo fi = new FileInfo(filename);

            DocInfo info = new DocInfo();
            info.Doc = myDoc;
            info.File = fi;

            // FileMode.Create truncates an existing file, so opening the same document again
            // overwrites its earlier temp copy.
            FileStream fs = fi.Open(FileMode.Create, FileAccess.Write);

            try
            {
                myDoc.CopyToStream(fs);
            }
            finally
            {
                fs.Close();
            }

            // Set after the stream is closed; this replaces all other attributes with Temporary.
            fi.Attributes = FileAttributes.Temporary;

            // Opening the same document twice adds a second row that points at the same file.
            docs.Add(info);

            EditDoc(info);

            // Raising RowCount after the list grows makes the grid request the new row's values.
            Grid.RowCount = docs.Count;
        }

        private void SaveDoc(DocInfo info)
        {
            // A fresh copy is loaded so the file content goes onto the current stored object; if
            // it no longer loads, nothing is saved.
            Document myDoc = (Document)DatabaseHelper.Connector.LoadObject(info.Doc.Id, typeof(Document), true, info.Doc.ObjectType, info.Doc.Chapter);
            if (myDoc != null)
            {
                FileStream fs = info.File.OpenRead();
                try
                {
                    myDoc.CopyFromStream(fs);
                }
                finally
                {
                    fs.Close();
                }
                DatabaseHelper.Connector.SaveRow(myDoc);
            }
        }

        private void EditDoc(DocInfo info)
        {
            ProcessStartInfo psi = new ProcessStartInfo();

            psi.UseShellExecute = true;
            psi.FileName = info.File.FullName;
            psi.Verb = "open";

            try
            {
                // With shell execution Start can return null, for example when an already running
                // application takes the file; the handle is released at once because the window
                // does not track the editor.
                Process process = Process.Start(psi);
                if (process != null)
                {
                    process.Dispose();
                }
            }
            catch (Exception)
            {
                // A failed launch is ignored, and the row is still added so the file can be saved
                // later.
                return;
            }
        }

        private void Grid_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.ColumnIndex == 0)
                e.Value = docs[e.RowIndex].Doc.DocName;
            if (e.ColumnIndex == 1)
            {
                e.Value = "Сохранить";
            }
        }

        private void Grid_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Row -1 is the header; only data cells of the button column are custom painted.
            if (e.ColumnIndex == ColumnAction.Index && e.RowIndex != -1)
            {
                using (StringFormat format = new StringFormat())
                using (SolidBrush brush = new SolidBrush(e.CellStyle.ForeColor))
                {
                    format.Alignment = StringAlignment.Center;
                    format.LineAlignment = StringAlignment.Center;
                    e.Graphics.DrawString(e.FormattedValue.ToString(), e.CellStyle.Font, brush, e.CellBounds, format);
                }
                // Handled suppresses default painting, so the cell shows only centered text
                // without button chrome.
                e.Handled = true;
            }
        }

        private void Grid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
        }

        private void Grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            // This event also fires for the name text in column 0, so only the button column
            // saves.
            if (e.RowIndex != -1 && e.ColumnIndex == ColumnAction.Index)
            {
                SaveDoc(docs[e.RowIndex]);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Runs whether or not disposing is true, so a finalizer-style call also detaches from
            // the singleton.
            DataSchema.Instance.ActivePartChanged -= new EventHandler(Instance_ActivePartChanged);

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			this.Grid = new System.Windows.Forms.DataGridView();
			this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.ColumnAction = new System.Windows.Forms.DataGridViewButtonColumn();
			((System.ComponentModel.ISupportInitialize)(this.Grid)).BeginInit();
			this.SuspendLayout();
			// 
			// Grid
			// 
			this.Grid.AllowUserToAddRows = false;
			this.Grid.AllowUserToDeleteRows = false;
			this.Grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.Grid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnAction});
			this.Grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Grid.Location = new System.Drawing.Point(0,0);
			this.Grid.Name = "Grid";
			this.Grid.ReadOnly = true;
			this.Grid.Size = new System.Drawing.Size(942,616);
			this.Grid.TabIndex = 0;
			this.Grid.CellValueNeeded += new System.Windows.Forms.DataGridViewCellValueEventHandler(this.Grid_CellValueNeeded);
			this.Grid.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.Grid_CellPainting);
			this.Grid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.Grid_CellClick);
            this.Grid.CellContentClick += new DataGridViewCellEventHandler(this.Grid_CellContentClick);
			// 
			// ColumnName
			// 
			this.ColumnName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnName.HeaderText = "Наименование документа";
			this.ColumnName.MinimumWidth = 40;
			this.ColumnName.Name = "ColumnName";
			this.ColumnName.ReadOnly = true;
			// 
			// ColumnAction
			// 
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
			this.ColumnAction.DefaultCellStyle = dataGridViewCellStyle3;
			this.ColumnAction.HeaderText = "Действие";
			this.ColumnAction.Name = "ColumnAction";
			this.ColumnAction.ReadOnly = true;
			this.ColumnAction.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			// 
			// DocEditorForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(942,616);
			this.Controls.Add(this.Grid);
			this.Name = "DocEditorForm";
			this.TabText = "Документы";
			this.Text = "Документы";
			((System.ComponentModel.ISupportInitialize)(this.Grid)).EndInit();
			this.ResumeLayout(false);

        }
    }

    /// <summary>
    /// Pairs a document with the temp file that holds its content while it is edited.
    /// </summary>
    public class DocInfo
    {
        private Document doc;
        private FileInfo fi;

        public Document Doc
        {
            get { return doc; }
            set { doc = value; }
        }

        public FileInfo File
        {
            get { return fi; }
            set { fi = value; }
        }
    }
}
