/*
 * Shows a list of query-log records in a read-only grid that docks only as a document tab. Fill
 * builds a ChapterElement in memory that declares six properties, makes one dynamic object per
 * QueryLogData row from it, and gives the list to the grid as its row source. Fill uses the grid,
 * which InitializeComponent creates in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Calculation.Controls;
using Calculation.Database;
using Calculation.Interfaces;

namespace Calculation.Forms
{
	public class QueryLogForm : IxsafenToolWindow
	{
		public static QueryLogForm Instance;
		private IxsafenDataGridView grid;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.MemoEdit ixsafenRichTextBox;

        public QueryLogForm(BaseForm form)
            : base(form)
        {
            // The titles set below must come after InitializeComponent, which sets TabText to
            // "Вывод"; assigning them here replaces that value.
            this.InitializeComponent();
            this.DockableAreas = DockAreas.Document;
            this.TabText = "Запросы";
            this.Text = "Запросы";
        }

        public void Fill(List<QueryLogData> data)
        {
            // Each call builds a fresh schema with a new ObjectId, so repeated Fill calls share no
            // element.
            var p = new ChapterElement();
            p.ViewIndex = 0;
            p.ObjectId = Guid.NewGuid();
            p.SetFlag(ObjectFlags.CanBeNull);
            p.ParentChapter = null;

            p.Part = null;
            // QueryText gets a far larger DigitsCount than the other string fields, which keep
            // their default.
            p.Properties.Add(new PropertyTemplate("QueryText", "Текст запроса") { Type = PropertyType.String, DigitsCount = 100000000 });
            p.Properties.Add(new PropertyTemplate("User", "Пользователь") { Type = PropertyType.String });
            p.Properties.Add(new PropertyTemplate("Start", "Начало") { Type = PropertyType.DateTime });
            p.Properties.Add(new PropertyTemplate("End", "Конец") { Type = PropertyType.DateTime });
            p.Properties.Add(new PropertyTemplate("Duration", "Длительность") { Type = PropertyType.String });
            p.Properties.Add(new PropertyTemplate("RowsCount", "Строк загружено") { Type = PropertyType.Decimal });

            p.SortName = "Start";
            // These names must match the property names declared above; the grid looks them up by
            // name.
            p.Filter.VisibleFields.Add(new Database.Filters.Prop("QueryText", false));
            p.Filter.VisibleFields.Add(new Database.Filters.Prop("User", false));
            p.Filter.VisibleFields.Add(new Database.Filters.Prop("Start", false));
            p.Filter.VisibleFields.Add(new Database.Filters.Prop("End", false));
            p.Filter.VisibleFields.Add(new Database.Filters.Prop("Duration", false));
            p.Filter.VisibleFields.Add(new Database.Filters.Prop("RowsCount", false));

            ObjectBaseList list = new ObjectBaseList();
            Type t = DBWrapperCreator.GetCodeType(p);
            foreach (var row in data)
            {
                dynamic logObj = p.CreateObject();
                string text = row.Query;
                // Cuts the select list so the text starts at "FROM". For "SELECT a, b FROM T" the
                // index of " FROM " is 11, and Substring(12) gives "FROM T". The match is
                // case-sensitive and uses the first occurrence; with no match the whole query is
                // kept. A null Query throws here.
                var q = row.Query.IndexOf(" FROM ");
                if (q != -1)
                    text = row.Query.Substring(q + 1);
                logObj.QueryText = text;
                // If FindById returns null, Convert.ToString gives an empty string instead of
                // throwing.
                logObj.User = Convert.ToString(DataSchema.Instance.AllUsers.FindById(row.UserId));
                logObj.Start = row.Start;
                logObj.End = row.End;
                logObj.Duration = row.Duration;
                logObj.RowsCount = row.RowsCount;
                list.Add(logObj);
            }
            // Cleared before RowSource is assigned, replacing the true set by the designer.
            grid.NeedCreateGridRowSource = false;
            grid.RowSource = list;
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ixsafenRichTextBox = new DevExpress.XtraEditors.MemoEdit();
            this.grid = new Calculation.Controls.IxsafenDataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenRichTextBox.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenRichTextBox
            // 
            this.ixsafenRichTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenRichTextBox.Location = new System.Drawing.Point(0, 0);
            this.ixsafenRichTextBox.Name = "ixsafenRichTextBox";
            this.ixsafenRichTextBox.Size = new System.Drawing.Size(807, 285);
            this.ixsafenRichTextBox.TabIndex = 12;
            // 
            // grid
            // 
            this.grid.AddMode = false;
            this.grid.CanFilterRows = true;
            this.grid.Chapter = null;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.EnableEditing = false;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MultiSelect = true;
            this.grid.Name = "grid";
            this.grid.NeedCreateGridRowSource = true;
            this.grid.OpenCardForAllSelected = false;
            this.grid.OpenCardModal = true;
            this.grid.PlainGrid = false;
            this.grid.ShowActualVersions = false;
            this.grid.ShowBaseVersions = false;
            this.grid.ShowCheckBoxes = false;
            this.grid.ShowCreateDialog = true;
            this.grid.ShowHaveParent = false;
            this.grid.ShowNonActualVersions = true;
            this.grid.ShowStatus = true;
            this.grid.ShowToolbar = true;
            this.grid.Size = new System.Drawing.Size(807, 285);
            this.grid.TabIndex = 13;
            this.grid.UseCachedObject = false;
            this.grid.UseCachedRows = true;
            this.grid.VisibleCommands = ((Calculation.Controls.VisibleDataControlCommandEnum)((((Calculation.Controls.VisibleDataControlCommandEnum.Edit | Calculation.Controls.VisibleDataControlCommandEnum.Delete) 
            | Calculation.Controls.VisibleDataControlCommandEnum.Filter) 
            | Calculation.Controls.VisibleDataControlCommandEnum.FilterByObject)));
            // 
            // QueryLogForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.grid);
            this.Controls.Add(this.ixsafenRichTextBox);
            this.Name = "QueryLogForm";
            this.Size = new System.Drawing.Size(807, 285);
            this.TabText = "Вывод";
            this.Controls.SetChildIndex(this.ixsafenRichTextBox, 0);
            this.Controls.SetChildIndex(this.grid, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenRichTextBox.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
            
        }
        #endregion

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
    }
}
