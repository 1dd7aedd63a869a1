/*
 * Shows one ObjectBase row in a modal dialog with three tab pages (a custom form, a property grid
 * and a row editor), and OnLoad removes the two pages it does not use. The constructor hooks the
 * row's ShowProperty event, restores the stored window state and assigns CurrentRow, which fills
 * the header and the grid. OnLoad chooses the page: the editor in EditorMode, otherwise a form
 * control if one is found, otherwise the property grid. It then sizes and centres the window
 * around the form. Save and OnClosing route through the editor when one was built, and through the
 * form control otherwise. OnClosed stores the window state, unhooks the event and can dispose the
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls.CardViews;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls.RowEditor;
using Calculation.Database;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using Service;


namespace Calculation.Controls.Dialogs
{
    /// <summary>
    /// A plain holder that pairs a name, an image and caption text with two flags.
    /// </summary>
    class CardObjectTag
    {
        string name;
        string text;
        Image image;
        bool setted = false;
        bool changeable = false;
        public CardObjectTag(string name, Image im, string text, bool setted = false, bool changeable = false)
        {
            Name = name;
            Image = im;
            Text = text;
            Setted = setted;
            Changeable = changeable;
        }

        public string Name { get => name; set => name = value; }
        public string Text { get => text; set => text = value; }
        public Image Image { get => image; set => image = value; }
        public bool Setted { get => setted; set => setted = value; }
        public bool Changeable { get => changeable; set => changeable = value; }
    }

    public class RowDialog : OKCancelDialog
    {
        ObjectBase currentRow;
        /// <summary>
        /// Created only in EditorMode. When it is not null, Save and OnClosing take the editor path
        /// instead of the form-control path.
        /// </summary>
        RowEditorControl rf = null;
        FormUserControl control = null;
        bool editorMode = false;
        bool disposeOnClose = false;
        private System.ComponentModel.IContainer components = null;
        private GroupControl alnezaHeader;
        private IxsafenNavigator ixsafenNavigator1;
        private IxsafenTabPage pForm;
        private IxsafenTabPage pProps;
        private IxsafenPropertyGrid pgProps;
        private IxsafenTabPage pEditor;

        /// <summary>
        /// With a non-null row, the header shows the chapter's image (null if that is not an Image)
        /// and its caption. The grid always receives the value, so assigning null clears it.
        /// </summary>
        public ObjectBase CurrentRow
        {
            get
            {
                return currentRow;
            }
            set
            {
                currentRow = value;
                if (currentRow != null)
                {
                    alnezaHeader.CaptionImage = currentRow.Chapter.Image as Image;
                    alnezaHeader.Text = currentRow.Chapter.Caption;
                }

                pgProps.SelectedObject = value;
            }
        }

        [Browsable(false)]
        public bool ShowAdd
        {
            get
            {
                return okCancelBar.ShowAdd;
            }
            set
            {
                okCancelBar.ShowAdd = value;
            }
        }


        public bool DisposeOnClose { get => disposeOnClose; set => disposeOnClose = value; }
        public FormUserControl FormControl { get => control; set => control = value; }
        public bool EditorMode { get => editorMode; set => editorMode = value; }

        /// <summary>
        /// The row is handed to the editor only when the editor page still belongs to a tab control
        /// and has a child. A row that is not a Row gives null.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (pEditor.TabControl!=null)
                if (pEditor.Controls.Count > 0)
                {
                    RowEditorControl re = pEditor.Controls[0] as RowEditorControl;
                    re.Selected = currentRow as Row;
                }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }


        /// <summary>
        /// CurrentRow must be set before loading, because the first lookup reads
        /// currentRow.Chapter.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // A form name comes only from a Chapter's element. When GetFormNames returns several
            // names the first is used, and when it returns none the element's name stays.
            string formname = "";
            if (currentRow.Chapter is Chapter)
                formname = (currentRow.Chapter as Chapter).ChapterElement.FormName;

            string[] names = FormCardView.GetFormNames(formname);
            if (names.Length > 0) formname = names[0];

            // A system control type for the row takes precedence over the named form. It is built
            // with its parameterless constructor, and a type that is not a FormUserControl yields
            // null and leads to the property-grid page.
            Type t = FormCardView.GetSystemControl(currentRow);
            if (t != null)
            {
                FormControl = Activator.CreateInstance(t) as FormUserControl;
            }
            else
                FormControl = FormManager.Instance.GetFormByName(formname);

            // This is the window chrome around the form page, taken before any page is removed.
            // For example, a 564x561 window around a 538x423 page gives a delta of 26x138, which
            // later turns a wanted page size into a window size.
            Size formSizeDelta = new Size(Size.Width - pForm.Size.Width, Size.Height - pForm.Size.Height);
            bool fullsize = false;
            // Index 2 is selected before the other two pages are removed, so the editor page stays
            // the selected one. The editor loads the row before it is added to the page.
            if (EditorMode) 
            {
                fullsize = true;
                ixsafenNavigator1.SelectedIndex = 2;
                ixsafenNavigator1.Pages.Remove(pProps);
                ixsafenNavigator1.Pages.Remove(pForm);
                rf = new RowEditorControl();
                rf.ActualTime = IxsafenDateTime.CurrentTime;
                rf.Edit = true;
                // The child rows mode is taken only from a Chapter's element; for any other kind
                // of chapter the editor's default is kept.
                if (CurrentRow.Chapter is Chapter)
                    rf.ChildRowsMode = (CurrentRow.Chapter as Chapter).ChapterElement.Options.ChildRowsMode;
                rf.CachedMode = true;
                rf.LoadObject(currentRow);                
                pEditor.Controls.Add(rf);
                rf.Dock = DockStyle.Fill;
                rf.Selected = currentRow as Row;
            }
            else
            {
                // The form page is selected and the other two pages are removed.
                if (FormControl != null)
                {
                    PerformLayout();
                    pForm.Controls.Add(FormControl);
                    FormControl.ViewType = ViewType.RowDialog;
                    FormControl.Dock = DockStyle.Fill;
                    FormControl.SetObjects(currentRow);
                    ixsafenNavigator1.SelectedIndex = 0;
                    ixsafenNavigator1.Pages.Remove(pProps);
                    ixsafenNavigator1.Pages.Remove(pEditor);
                }
                else
                {
                    // With no form control, only the property grid page is left and it gets the
                    // focus.
                    ixsafenNavigator1.SelectedIndex = 1;
                    ixsafenNavigator1.Pages.Remove(pForm);
                    ixsafenNavigator1.Pages.Remove(pEditor);
                    pgProps.Focus();
                }
            }

            // Sizing happens only when a form control exists, including in EditorMode. The
            // property-grid path keeps the stored or designer size.
            if (FormControl != null)
            {
                PerformLayout();

                // The size is raised to at least 500x300, then widened by 400 in EditorMode, then
                // given the chrome and 40 pixels of margin. For example, a 300x200 minimum becomes
                // 500x300, and with a 26x138 delta the result is 566x478. This value becomes the
                // maximum size before the height is clamped.
                Size s = FormControl.MinimumDialogSize;
                if (s.Width < 500) s.Width = 500;
                if (s.Height < 300) s.Height = 300;
                if(fullsize) s.Width += 400;
                Size finalsize = new Size(s.Width + formSizeDelta.Width + 40, s.Height + formSizeDelta.Height + 40);
                base.SetMaxSize(finalsize);

                Rectangle r = Screen.FromControl(this).WorkingArea;
                
                // The height is capped at the working area minus 20. In EditorMode the size is
                // then replaced outright by the main form's size.
                if (finalsize.Height > r.Height - 20) finalsize.Height = r.Height - 20;
                if (fullsize)
                {
                    finalsize = ServiceManager.Instance.MainForm.Size;
                }

                Size = finalsize;
                // The window is centred within the working area, including its offset.
                Location = new Point(r.X + (r.Width - finalsize.Width) / 2, r.Y + (r.Height - finalsize.Height) / 2);
            }

        }

        /// <summary>
        /// Editor mode saves the row object itself with a false argument. Otherwise the form
        /// control saves, and when neither exists nothing is saved.
        /// </summary>
        public void Save()
        {
            if (rf != null && rf.Object != null)
            {
                rf.Object.Save(false);
            }
            else
            {
                if (FormControl != null) FormControl.Save();
            }
        }

        /// <summary>
        /// In form mode, and unless the dialog was cancelled, the form control receives the
        /// CancelEventArgs before the base handlers run, so it can set Cancel and keep the dialog
        /// open.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (rf == null)
            {  
                if (FormControl != null && DialogResult != DialogResult.Cancel) FormControl.OnBeforeSave(e);
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Leaves CurrentRow null, so the caller must assign it before the dialog is shown.
        /// </summary>
        public RowDialog()
        {
            InitializeComponent();
        }

        public RowDialog(ObjectBase Row)
        {
            InitializeComponent();

            IVisualProperties prop = Row as IVisualProperties;
            // The handler is removed again in OnClosed.
            if (prop!=null) 
            { 
                prop.ShowProperty += new ShowProperty_EventHandler(prop_ShowProperty);
            }            

            string sourceCardDirectory = "Calculation.Controls.Resources.";
            Bitmap saveObject = ImageHelper.LoadImage(this.GetType(), sourceCardDirectory + "savecard.png");
            Bitmap applyObject = ImageHelper.LoadImage(this.GetType(), sourceCardDirectory + "savecard1.png");
            Bitmap cancelObject = ImageHelper.LoadImage(this.GetType(), sourceCardDirectory + "cancelcard.png");
            Bitmap applyInObject = ImageHelper.LoadImage(this.GetType(), sourceCardDirectory + "applycard.png");

            okCancelBar.Cancel.Image = cancelObject;
            okCancelBar.OK.Image = applyObject;

            // Stored window state is restored before the row is assigned.
            FormStorage.Load(this);
            CurrentRow = Row;

        }


        /// <summary>
        /// The designer turns the Add button on, so it is hidden unless showAdd is true. The dialog
        /// is disposed once ShowDialog returns.
        /// </summary>
        public static DialogResult Execute(ObjectBase row, bool showAdd = false)
        {
            using (RowDialog dlg = new RowDialog(row))
            {
                if (!showAdd)
                {
                    dlg.okCancelBar.ShowAdd = false;   
                }
                return dlg.ShowDialog();
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Calculated properties whose template does not auto-calculate are hidden. Properties that
        /// have no template, or that are not a Property, stay visible.
        /// </summary>
        private void prop_ShowProperty(object sender, ShowProperty_EventArgs e)
        {
            Property prop = e.Property as Property;
            if (prop != null)
                if (prop.IsCalculated() && prop.PropertyTemplate != null && !prop.PropertyTemplate.AutoCalculate) e.Show = false;
        }

        protected override void OnClosed(EventArgs e)
        {
            okCancelBar.Focus();

            // The window state is saved so that FormStorage.Load in the constructor can restore it
            // next time.
            FormStorage.Save(this);

            if (CurrentRow is IVisualProperties)
            {
                IVisualProperties prop = CurrentRow as IVisualProperties;
                // Removing a new delegate instance works because delegates compare equal by target
                // and method.
                prop.ShowProperty -= new ShowProperty_EventHandler(prop_ShowProperty);
            }

            base.OnClosed(e);
            // Dispose comes after base.OnClosed, so closing handlers still see a live dialog.
            if (DisposeOnClose) Dispose();
        }

        private void pgProps_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            pgProps.Refresh();
        }

        /// <summary>
        /// Clearing CurrentRow also detaches the row from the grid. This happens before
        /// base.Dispose, while pgProps still exists, and runs whether or not disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            CurrentRow = null;
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.ToolStripSystemRenderer toolStripSystemRenderer1 = new System.Windows.Forms.ToolStripSystemRenderer();
            this.alnezaHeader = new DevExpress.XtraEditors.GroupControl();
            this.ixsafenNavigator1 = new IxsafenNavigator();
            this.pForm = new IxsafenTabPage();
            this.pProps = new IxsafenTabPage();
            this.pgProps = new IxsafenPropertyGrid();
            this.pEditor = new IxsafenTabPage();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.alnezaHeader)).BeginInit();
            this.alnezaHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
            this.ixsafenNavigator1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.alnezaHeader);
            this.panel1.Size = new System.Drawing.Size(548, 473);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 473);
            this.okCancelBar.ShowAdd = true;
            this.okCancelBar.Size = new System.Drawing.Size(548, 49);
            // 
            // alnezaHeader
            // 
            this.alnezaHeader.Controls.Add(this.ixsafenNavigator1);
            this.alnezaHeader.Dock = System.Windows.Forms.DockStyle.Fill;
            this.alnezaHeader.Location = new System.Drawing.Point(0, 0);
            this.alnezaHeader.Name = "alnezaHeader";
            this.alnezaHeader.Size = new System.Drawing.Size(548, 473);
            this.alnezaHeader.TabIndex = 0;
            this.alnezaHeader.Text = "groupControl1";
            // 
            // ixsafenNavigator1
            // 
            this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenNavigator1.Location = new System.Drawing.Point(2, 22);
            this.ixsafenNavigator1.Name = "ixsafenNavigator1";
            this.ixsafenNavigator1.SelectedIndex = 2;
            this.ixsafenNavigator1.SelectedPage = this.pEditor;
            ((DevExpress.XtraTab.XtraTabControl)this.ixsafenNavigator1).SelectedTabPage = this.pForm;
            this.ixsafenNavigator1.Size = new System.Drawing.Size(544, 449);
            this.ixsafenNavigator1.TabIndex = 4;
            this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.pForm,
            this.pProps,
            this.pEditor});
            // 
            // pForm
            // 
            this.pForm.MinimumSize = new System.Drawing.Size(50, 50);
            this.pForm.Name = "pForm";
            this.pForm.Size = new System.Drawing.Size(538, 423);
            this.pForm.Text = "Форма";
            this.pForm.ToolTipTitle = "";
            this.pForm.UniqueName = "EC52253AACFA4F3EEC52253AACFA4F3E";
            // 
            // pProps
            // 
            this.pProps.Controls.Add(this.pgProps);
            this.pProps.MinimumSize = new System.Drawing.Size(50, 50);
            this.pProps.Name = "pProps";
            this.pProps.Size = new System.Drawing.Size(538, 423);
            this.pProps.Text = "Свойства";
            this.pProps.ToolTipTitle = "";
            this.pProps.UniqueName = "887C208CF9454B87887C208CF9454B87";
            // 
            // pgProps
            // 
            this.pgProps.BackColor = System.Drawing.SystemColors.Control;
            this.pgProps.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pgProps.Location = new System.Drawing.Point(0, 0);
            this.pgProps.Margin = new System.Windows.Forms.Padding(0);
            this.pgProps.Name = "pgProps";
            this.pgProps.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.pgProps.Renderer = toolStripSystemRenderer1;
            this.pgProps.Size = new System.Drawing.Size(538, 423);
            this.pgProps.SpliterSet = true;
            this.pgProps.TabIndex = 3;
            // 
            // pEditor
            // 
            this.pEditor.Appearance.PageClient.BackColor = System.Drawing.Color.Turquoise;
            this.pEditor.Appearance.PageClient.Options.UseBackColor = true;
            this.pEditor.Name = "pEditor";
            this.pEditor.Size = new System.Drawing.Size(538, 423);
            this.pEditor.Text = "Редактор";
            this.pEditor.ToolTipTitle = "";
            this.pEditor.UniqueName = null;
            // 
            // RowDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.ClientSize = new System.Drawing.Size(548, 522);
            this.MinimumSize = new System.Drawing.Size(480, 200);
            this.Name = "RowDialog";
            this.ShowInTaskbar = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Добавить элемент";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.alnezaHeader)).EndInit();
            this.alnezaHeader.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
            this.ixsafenNavigator1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

    }
}
