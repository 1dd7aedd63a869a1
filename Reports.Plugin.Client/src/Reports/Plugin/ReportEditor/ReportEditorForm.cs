/*
 * Edits one report template on two tabs: tab 0 is a script editor and tab 1 is a QuadeDor layout
 * designer. LoadQuadeDor fills the template's script (or a default one for a new report),
 * deserialises the stored layout into the designer, and then UpdateControls gives the code editor
 * the resolved assemblies and the script. Commands on the main form's shared menu and toolbar are
 * routed to Status and Execute. While the layout tab is active, the designer handles them first.
 * SaveReport writes the script and the serialised layout back into the template and saves the row;
 * Build saves and then compiles. The Changed flag follows the editor's modified state and adds a
 * "*" to the caption.
 */
namespace Reports.Plugin.ReportEditor
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Calculation.Controls;
	using Calculation.Database;
	using Service;
	using System.Xml;
	using Calculation.Interfaces;
	using Calculation.Editors;

	public class ReportEditorForm:IxsafenToolWindow
	{ 
		/// <summary>
		/// Null until LoadQuadeDor runs; SaveReport, the Build and References commands, caption
		/// updates and switching to the layout tab all dereference it, so the template must be
		/// loaded first.
		/// </summary>
		Reports.Plugin.Server.ReportTemplate reportTemplate;
        private Calculation.Controls.IxsafenNavigator ixsafenNavigator1;
        private Calculation.Controls.IxsafenTabPage pText;
        private Calculation.Controls.IxsafenTabPage pTemplate;
        private global::QuadeDor.DesignerForm designerForm;
        private Calculation.Controls.CodeEditor.CodeEditor codeEditor1;
        /// <summary>
        /// Handle returned by DocEditor.EditDoc; Guid.Empty means no document window was opened.
        /// Each EditDoc overwrites it, so OnClosed closes only the most recent one.
        /// </summary>
        private Guid editDocGuid = Guid.Empty;
        /// <summary>
        /// Gates the edit commands in Status and the check-out in LoadQuadeDor; it starts true and
        /// nothing in this class assigns it.
        /// </summary>
        private Boolean Edit = true; 
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Builds the controls only: no menu, toolbar or commands are registered, unlike the
        /// constructor taking a BaseForm.
        /// </summary>
        public ReportEditorForm()
        {
            InitializeComponent();
        }

		public ReportEditorForm(BaseForm form):
			base(form)
		{
			InitializeComponent();

            // Starts on the script tab, which IsText identifies as index 0.
            ixsafenNavigator1.SelectedIndex = 0;
 
            string resource = "Reports.Plugin.Resources.";

            // Parent menu command. Its menu button becomes the parent of every command added
            // below, and its Status case shows or hides the toolbar.
            Command otcsMenu = AddCommand("ReportEditor", "Редактор отчетов", (string)null, true, null, false, null, false, null, this);

            // Status finds this toolbar again by the name "ReportEditor", so the two names must
            // stay equal.
            DevExpress.XtraBars.Bar bar = form.AddToolStrip("ReportEditor", "ReportEditor", new System.Drawing.Point(0, 1));

            // Each command goes both under the parent menu and onto the bar, with this form as
            // target so that Status and Execute receive it.
            Command cmd = form.AddCommand("ReportEditor.Format", "Форматировать", ImageHelper.LoadImage(GetType(), resource + "Format.png"), true,
                otcsMenu.GetMenuButton(), true, null, true, bar, this);


            cmd = form.AddCommand("ReportEditor.Comment", "Коментировать", ImageHelper.LoadImage(GetType(), resource + "comment_add.png"), true,
                otcsMenu.GetMenuButton(), true, null, true, bar, this);

            
            cmd = form.AddCommand("ReportEditor.Uncomment", "Раскоментировать", ImageHelper.LoadImage(GetType(), resource + "comment_delete.png"), true,
                otcsMenu.GetMenuButton(), true, null, true, bar, this);

            cmd = form.AddCommand("ReportEditor.Build", "Построить", ImageHelper.LoadImage(GetType(), resource + "start.png"), true,
                otcsMenu.GetMenuButton(), true, null, true, bar, this);

            cmd = form.AddCommand("ReportEditor.References", "Подключаемые модули", ImageHelper.LoadImage(GetType(), resource + "References.png"), true,
                otcsMenu.GetMenuButton(), true, null, true, bar, this);            

            cmd = form.AddCommand("ReportEditor.EditDoc", "Редактировать документ", ImageHelper.LoadImage(GetType(), resource + "EditDoc.png"), true,
                otcsMenu.GetMenuButton(), true, null, true, bar, this);
		}

        /// <summary>
        /// On the layout tab the designer gets the first chance to handle a command; only unhandled
        /// ones fall through to the script-editor rules.
        /// </summary>
        public override bool Status(ICommand sender)
        {
            // Copied once so that every case below tests the same value.
            bool checkedIn = Edit;

            if (!IsText)
            {
                bool fhandled = designerForm.Status(sender);
                if (fhandled) return true;
            }

            switch (sender.CommandName)
            {
                case ("ReportEditor.References"):
                    {
                        sender.Enabled = checkedIn;
                        return true;
                    }
                case ("ReportEditor.Format"):
                    {
                        sender.Enabled = checkedIn;
                        return true;
                    }
                case ("ReportEditor.Comment"):
                    {
                        sender.Enabled = checkedIn;
                        return true;
                    }
                case ("ReportEditor.Uncomment"):
                    {
                        sender.Enabled = checkedIn;
                        return true;
                    }
               case ("ReportEditor.EditDoc"):
                    {
                        // Opening the document and building stay enabled whatever Edit holds.
                        sender.Enabled = true;
                        return true;
                    }
               case ("ReportEditor.Build"):
                    {
                        sender.Enabled = true;
                        return true;
                    }
                case ("ReportEditor"):
                    {
                        // The toolbar and menu are shared by the main form, so they are shown only
                        // while a report editor is the active document.
                        bool b = Calculation.Controls.ServiceManager.Instance.ActiveDocumentWindow is ReportEditorForm;
                        DevExpress.XtraBars.Bar bar = form.FindToolStrip("ReportEditor");
                        sender.Visible = b;
                        bar.Visible = b;
                        return true;
                    }
                // Save and Cut share one branch; Paste and Delete below follow the same rule.
                case ("Save"):
                case ("Cut"):
                    {
                        sender.Enabled = checkedIn;
                        sender.Visible = true;
                        return true;
                    }
                // Find works only on the code editor, so it is shown and enabled only on the
                // script tab.
                case ("Find"):
                    {
                        sender.Enabled = IsText;
                        sender.Visible = IsText;
                        return true;
                    }
                case ("Copy"):
                    {
                        sender.Enabled = true;
                        sender.Visible = true;
                        return true;
                    }
                case ("Paste"):
                case ("Delete"):
                    {
                        sender.Enabled = checkedIn;
                        sender.Visible = true;
                        return true;
                    }
            }
            // Any command not named above is left to the base tool window.
            return base.Status(sender);
        }

        /// <summary>
        /// The script is taken from the editor first so that the saved row always holds the current
        /// text; the layout is serialised only if a document exists.
        /// </summary>
        public void SaveReport()
        {
            // Filled only when a layout document exists.
            IxsafenStream stream = new IxsafenStream();
            reportTemplate.ReportOptions.Script = codeEditor1.GetTextFromEditor();

            // Without a document only the script is saved; the layout bytes already stored in the
            // template are left untouched.
            if (Document != null)
            {
                Document.Save(stream);
                reportTemplate.CopyFromStream(stream);
                // The stored file name is derived from the caption, e.g. DocCaption "Sales" gives
                // "Sales.drep".
                reportTemplate.DocName = reportTemplate.DocCaption + ".drep";
            }
            // Clearing Changed also resets the editor's modified flag, which raises
            // DocumentIsModifiedChanged; that handler copies the script again but does not set
            // Changed back, because IsModified is now false.
            Changed = false;
            DatabaseHelper.Connector.SaveRow(reportTemplate);
        }

        public override bool Execute(ICommand sender)
        {
            bool checkedIn = Edit; 
            if (!IsText)
            {
                bool fhandled = designerForm.Execute(sender);
                if (fhandled) return true;
            }
            switch (sender.CommandName)
            {
                case ("Find"):
                    {
                        // A new non-modal find window bound to the code editor is opened on each
                        // call.
                        IxsafenFindForm phFind = new IxsafenFindForm(codeEditor1);
                        phFind.Show();
                        return true;
                    }
                case("ReportEditor.References"):
                    {
                        // The dialog works on the current list, which is replaced only on OK. The
                        // code editor's assembly list is built in UpdateControls, which this
                        // branch does not call.
                        Calculation.Controls.CodeEditor.ReferencesEditor frm = new Calculation.Controls.CodeEditor.ReferencesEditor(reportTemplate.ReportOptions.References);
                        if (frm.ShowDialog() == DialogResult.OK)
                        {
                            reportTemplate.ReportOptions.References = frm.References;
                        }   
                        return true;
                    }
                // Saves before compiling so the build uses the current script. A non-empty message
                // means compile errors; on success the report manager's state is cleared.
                case ("ReportEditor.Build"):
                    {
                        SaveReport();

                        string message;
                        // The returned type is not used here; only the message decides the
                        // outcome.
                        Type rep = reportTemplate.CreateReportType(out message);
                        if(message != string.Empty)
                            IxsafenMessage.ShowInformation(message);
                        else
                        {
                            ReportManager rm = Calculation.Controls.ServiceManager.Instance.GetService(typeof(IReportManager)) as ReportManager;
                            rm.ClearAll();
                        }
                        return true;
                    }
                case ("ReportEditor.Format"):
                    {
                        codeEditor1.UpdateIdents();
                        return true;
                    }
                case ("ReportEditor.Comment"):
                    {
                        codeEditor1.ExecuteAppAction(Calculation.Controls.CodeEditor.CodeEditor.AppAction.EditCommentSelection);
                        return true;
                    }
                case ("ReportEditor.Uncomment"):
                    {
                        codeEditor1.ExecuteAppAction(Calculation.Controls.CodeEditor.CodeEditor.AppAction.EditUncommentSelection);
                        return true;
                    }
                // Returning true keeps Save from reaching the base window.
                case ("Save"):
                    {
                        SaveReport();
                        return true;
                    }
                case ("Cut"):
                    {
                        // On the layout tab the designer has already been offered this command, so
                        // only the script tab acts here.
                        if(IsText)
                        {
                            if(HaveSelection())
                                codeEditor1.ExecuteAppAction(Calculation.Controls.CodeEditor.CodeEditor.AppAction.EditCut);
                        }
                        // Returns false after acting, which lets the command fall on to other
                        // handlers.
                        return false;
                    }
                case ("Copy"):
                    {
                        if (IsText)
                        {
                            if (HaveSelection())
                                codeEditor1.ExecuteAppAction(Calculation.Controls.CodeEditor.CodeEditor.AppAction.EditCopy);
                        }
                        return false;
                    }
                case ("Paste"):
                    {
                        if (IsText)
                        {
                            codeEditor1.ExecuteAppAction(Calculation.Controls.CodeEditor.CodeEditor.AppAction.EditPaste);
                        }
                        return false;
                    }
                case ("Delete"):
                    {
                        if (IsText)
                        {
                            codeEditor1.ExecuteAppAction(Calculation.Controls.CodeEditor.CodeEditor.AppAction.EditDelete);
                        }
                        return false;
                    }
                case ("ReportEditor.EditDoc"):
                    {
                        // Passes the checked-in flag to DocEditor and keeps the returned handle so
                        // that OnClosed can close this window.
                        editDocGuid = DocEditor.Instance.EditDoc(reportTemplate, false, checkedIn);
                        return true;
                    }
            }
            return base.Execute(sender);
        }

        /// <summary>
        /// Pass-through to the designer's document. It stays null until a stored layout is loaded
        /// or the layout tab creates an empty one.
        /// </summary>
        global::QuadeDor.Items.DocumentItem Document
        {
            get { return designerForm.Document; }
            set { designerForm.Document = value; }
        }

        /// <summary>
        /// Always reports a selection, so the Cut and Copy checks in Execute never block the
        /// action.
        /// </summary>
        bool HaveSelection()
        {
            return true;
        }
		private void ixsafenNavigator1_Selecting(object sender, DevExpress.XtraTab.TabPageCancelEventArgs e)
		{
            // Switching to the layout tab with no document asks first; answering No keeps the
            // script tab open.
            if (e.PageIndex == 1 && Document == null)
			{
                // Answering Yes lets the switch go ahead, and SelectedPageChanged then creates the
                // empty document.
                if (IxsafenMessageOld.ShowQuestion("Документ не существует, создать новый?") == DialogResult.No)
				{
					e.Cancel = true;
				}
			}
		}

        protected override void OnClosed(EventArgs e)
        {
            // Closes the document window opened through EditDoc before the base window cleans up.
            if (editDocGuid != Guid.Empty) DocEditor.Instance.CloseDoc(editDocGuid);
            base.OnClosed(e);
        }
		
		/// <summary>
		/// The setter only stores the template; the caption and the editor are refreshed by
		/// LoadQuadeDor, not here.
		/// </summary>
		public Reports.Plugin.Server.ReportTemplate ReportTemplate 
		{
			get{ return reportTemplate; }
			set{ reportTemplate = value; }
		}

		/// <summary>
		/// The template is checked out before loading only when editing is allowed and it can be
		/// checked out. An empty script means a new report, which gets the default template and
		/// references.
		/// </summary>
		public void LoadQuadeDor(Reports.Plugin.Server.ReportTemplate template)
		{
			// Otherwise the template is loaded without being checked out.
			if (Edit && template.CanCheckOut())
			{ template.CheckOut();}
			
			ReportTemplate = template;
            // Changed is still false here, so the first caption has no "*".
            UpdateCaption();

			// Only an exact empty string counts as new; a null script is not equal to string.Empty
			// and takes the load branch.
			if(reportTemplate.ReportOptions.Script == string.Empty)
				CreateNewReport();
			else
			{
				try
				{
                    System.IO.Stream stream = new IxsafenStream();
					reportTemplate.CopyToStream(stream);
					// An empty stream leaves Document as it was, which is null on a fresh form.
					if (stream.Length > 0)
					{
                        global::QuadeDor.Items.DocumentItem document = global::QuadeDor.Items.DocumentItem.Load(stream);
                        if (document != null)
                        {
                            Document = document;                            
                        }
					}

				}
				catch (Exception ex)
				{
					// Any load error is only shown as a message, and loading goes on to
					// UpdateControls with no layout document.
					IxsafenMessage.ShowInformation(ex.Message);
				}
			}
			// Runs on both branches, so the code editor always gets the references and the script.
			UpdateControls();
		}

		private void CreateNewReport()
		{
            // The default script is read from ReportTemplate.txt in the plugins folder; a missing
            // file throws here.
            String templ;
            // The path is joined by plain concatenation, so PluginsPath must end with a directory
            // separator.
            using (System.IO.StreamReader file = System.IO.File.OpenText(ApplicationOptions.PluginsPath + "ReportTemplate.txt"))
            {
                templ = file.ReadToEnd();
            }
            ReportTemplate.ReportOptions.Script = templ;
            // These are appended to whatever list the template already holds; the list is not
            // cleared first.
            ReportTemplate.ReportOptions.References.Add("System.dll");
            ReportTemplate.ReportOptions.References.Add("System.Windows.Forms.dll");
            ReportTemplate.ReportOptions.References.Add("System.Drawing.dll");
            ReportTemplate.ReportOptions.References.Add("System.Xml.dll");
            // The %ProgramPath% and %PluginsPath% prefixes are stored as they are and only passed
            // through ApplicationOptions.EncodePath in UpdateControls.
            ReportTemplate.ReportOptions.References.Add("%ProgramPath%Controls.dll");
            ReportTemplate.ReportOptions.References.Add("%ProgramPath%Database.dll");
            ReportTemplate.ReportOptions.References.Add("%ProgramPath%Service.dll");
            ReportTemplate.ReportOptions.References.Add("%ProgramPath%Interfaces.dll");
            ReportTemplate.ReportOptions.References.Add("%PluginsPath%Reports.Plugin.Client.dll");

            ReportTemplate.ReportOptions.References.Add("%ProgramPath%BaseControls.dll");
        }

        /// <summary>
        /// Turns each reference into an assembly path for the code editor: bare file names are
        /// looked up in the framework folder, and any path that does not exist falls back to the
        /// same file name in the data folder.
        /// </summary>
        private void UpdateControls()
        {
            List<String> cores = new List<string>();
            List<String> codes = new List<string>();
            
            foreach (String s in reportTemplate.ReportOptions.References)
            {                
                // Every reference is passed through EncodePath before its path is resolved.
                string code = ApplicationOptions.EncodePath(s);
                codes.Add(code);
            }
            string frameworkPath = ApplicationOptions.GetFrameworkDirectory();
            foreach (String s in codes)
            {
                string path = System.IO.Path.GetDirectoryName(s);
                string asm = s;
                // An empty directory part means a bare file name, e.g. "System.dll" becomes
                // frameworkPath + "System.dll"; joining by concatenation needs a trailing
                // separator on frameworkPath.
                if (path == string.Empty)
                {
                    asm = frameworkPath + asm;
                }

                // Fallback: a missing file is looked up by name alone in DataPath. If it is not
                // there either, the unresolved path is still passed on.
                if (!System.IO.File.Exists(asm))
                {
                    String check = System.IO.Path.GetFileName(asm);
                    if(System.IO.File.Exists(ApplicationOptions.DataPath + check))
                    {
                        asm = ApplicationOptions.DataPath + check;
                    }
                }
                cores.Add(asm);
            }

            // The assembly list and the base type are set before the script text is loaded into
            // the editor.
            codeEditor1.SetDocument(cores.ToArray());
            codeEditor1.OverrideType = typeof(BaseReport);
            codeEditor1.SetTextToEditor(reportTemplate.ReportOptions.Script);
            codeEditor1.UpdateIdents();
            // Runs each time a report is loaded, so loading again on the same form subscribes the
            // handler a second time.
            codeEditor1.Editor.DocumentIsModifiedChanged += new System.Windows.RoutedEventHandler(Editor_DocumentIsModifiedChanged);
        }

        /// <summary>
        /// Runs whenever the modified flag changes, in both directions. The template therefore
        /// holds the editor text even before a save, while Changed is only ever set to true here.
        /// </summary>
        void Editor_DocumentIsModifiedChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            reportTemplate.ReportOptions.Script = codeEditor1.GetTextFromEditor();  
            if (codeEditor1.Editor.Document.IsModified)
                Changed = true;
        }

        private bool changed = false;
        /// <summary>
        /// Clearing Changed also resets the editor's modified flag; both ways the caption is
        /// refreshed, with a trailing "*" while there are unsaved changes.
        /// </summary>
        public bool Changed
        {
            get { return changed; }
            set
            {
                changed = value;
                // Only clearing is pushed to the editor; setting true leaves the editor's flag as
                // it is.
                if (!value)
                    codeEditor1.Editor.Document.IsModified = value;                
                UpdateCaption();
            }
        }

        private void UpdateCaption()
        {
            string caption = ReportTemplate.Caption;
            // E.g. caption "Sales" with unsaved changes is shown as "Sales*".
            if (Changed)
                caption = caption + "*";
            Text = caption;
            ToolTipText = caption;
            TabText = null;
        }

        private void codeEditor1_ActiveTextAreaControlChanged(object sender, EventArgs e)
        {

        }

        private Boolean IsText
        {
            // Index 0 is pText (script) and 1 is pTemplate (layout), following the order of
            // Pages.AddRange.
            get { return ixsafenNavigator1.SelectedIndex == 0; }
        }

        /// <summary>
        /// Opening the layout tab creates an empty document if needed, then compiles the script and
        /// gives the designer the meta tables of a fresh report instance. If compiling fails, the
        /// previous meta tables stay in place.
        /// </summary>
        private void ixsafenNavigator1_SelectedPageChanged(object sender, DevExpress.XtraTab.TabPageChangedEventArgs e)
        {
            // Re-queries the command states, since Status depends on which tab is active.
            form.UpdateStatus();
            if (!IsText)
            {
                if (Document == null)
                {
                    global::QuadeDor.Items.DocumentItem d = new global::QuadeDor.Items.DocumentItem();
                    // Created before compiling so that MetaTables below has a document to go into.
                    d.InitNew(false);
                    designerForm.Document = d;
                }

                string message;
                // The script is recompiled every time the layout tab is opened; the message is
                // ignored here, and the step below is skipped when no type comes back.
                Type rep = reportTemplate.CreateReportType(out message);
                if (rep != null)
                {
                    // Activator.CreateInstance needs a public parameterless constructor on the
                    // compiled type.
                    BaseReport br = Activator.CreateInstance(rep) as BaseReport;
                    // The instance gets the shared connector before its meta tables are read.
                    br.Connector = DatabaseHelper.Connector;
                    designerForm.Document.MetaTables = br.GetMetaTables();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // The code editor and the designer are disposed whether disposing is true or false.
            codeEditor1.Dispose();
            if (designerForm != null)
            {
                designerForm.Dispose();
                // The document is detached only after the designer has been disposed.
                designerForm.Document = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the two tab pages, with the code editor on pText and the designer on pTemplate,
        /// and wires both tab events; the page order fixes what IsText tests.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportEditorForm));
            this.ixsafenNavigator1 = new Calculation.Controls.IxsafenNavigator();
            this.pText = new Calculation.Controls.IxsafenTabPage();
            this.pTemplate = new Calculation.Controls.IxsafenTabPage();
            this.designerForm = new global::QuadeDor.DesignerForm();
            this.codeEditor1 = new Calculation.Controls.CodeEditor.CodeEditor();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
            this.ixsafenNavigator1.SuspendLayout();
            this.pText.SuspendLayout();
            this.pTemplate.SuspendLayout();
            this.SuspendLayout();
            // 
            // ixsafenNavigator1
            // 
            this.ixsafenNavigator1.HeaderOrientation = DevExpress.XtraTab.TabOrientation.Horizontal;
            this.ixsafenNavigator1.HeaderLocation = DevExpress.XtraTab.TabHeaderLocation.Top;
            this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenNavigator1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenNavigator1.Name = "ixsafenNavigator1";
            this.ixsafenNavigator1.Pages.AddRange(new DevExpress.XtraTab.XtraTabPage[] { this.pText, this.pTemplate });
            this.ixsafenNavigator1.SelectedIndex = 0;
            this.ixsafenNavigator1.Size = new System.Drawing.Size(1332, 582);
            this.ixsafenNavigator1.TabIndex = 6;
            this.ixsafenNavigator1.Text = "ixsafenNavigator1";
            this.ixsafenNavigator1.SelectedPageChanged += new DevExpress.XtraTab.TabPageChangedEventHandler(this.ixsafenNavigator1_SelectedPageChanged);
            this.ixsafenNavigator1.Selecting += new DevExpress.XtraTab.TabPageCancelEventHandler(this.ixsafenNavigator1_Selecting);
            // 
            // pText
            // 
            this.pText.Controls.Add(this.codeEditor1);
            this.pText.Image = ((System.Drawing.Image)(resources.GetObject("pText.ImageSmall")));
            this.pText.MinimumSize = new System.Drawing.Size(50, 50);
            this.pText.Name = "pText";
            this.pText.Size = new System.Drawing.Size(1298, 580);
            this.pText.Text = "";
            this.pText.ToolTipTitle = "Page ToolTip";
            this.pText.UniqueName = "2D0015197FFF40CD2D0015197FFF40CD";
            // 
            // pTemplate
            // 
            this.pTemplate.Controls.Add(this.designerForm);
            this.pTemplate.Image = ((System.Drawing.Image)(resources.GetObject("pTemplate.ImageSmall")));
            this.pTemplate.MinimumSize = new System.Drawing.Size(50, 50);
            this.pTemplate.Name = "pTemplate";
            this.pTemplate.Size = new System.Drawing.Size(1298, 580);
            this.pTemplate.Text = "";
            this.pTemplate.ToolTipTitle = "Page ToolTip";
            this.pTemplate.UniqueName = "FECEE771E43D46A0FECEE771E43D46A0";
            // 
            // designerForm
            // 
            this.designerForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.designerForm.Location = new System.Drawing.Point(0, 0);
            this.designerForm.Name = "designerForm";
            this.designerForm.Size = new System.Drawing.Size(1298, 580);
            this.designerForm.TabIndex = 0;
            // 
            // codeEditor1
            // 
            this.codeEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.codeEditor1.Location = new System.Drawing.Point(0, 0);
            this.codeEditor1.Name = "te";
            this.codeEditor1.Size = new System.Drawing.Size(1298, 580);
            this.codeEditor1.TabIndex = 4;
            // 
            // ReportEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1332, 582);
            this.Controls.Add(this.ixsafenNavigator1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.Name = "ReportEditorForm";
            this.TabText = "ReportEditorForm";
            this.Text = "ReportEditorForm";
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
            this.ixsafenNavigator1.ResumeLayout(false);
            this.pText.ResumeLayout(false);
            this.pTemplate.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
