/*
 * Edits one link template in a WinForms control with three tabs: general settings, forms and event
 * scripts, and properties. Setting LinkTemplate stores the template and calls UpdateControls.
 * UpdateControls passes the template, or its OptimizationOptions, to each bound editor's SetObject
 * and hands the Permissions collection to the list control. It then fills tab three through the
 * same page-changing handler the navigator raises, and finally calls SetForms for the script
 * editors. The tab-three editor is created on first use and reused afterwards.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Controls.Converters;

namespace Calculation.Configurator.Controls
{
	public class LinkTemplateControl : UserControl
	{
		/// <summary>
		/// Holds the three tab pages. Its SelectedPageChanging event, wired in InitializeComponent,
		/// runs the handler that fills tab three.
		/// </summary>
		private Calculation.Controls.IxsafenNavigator ixsafenNavigator1;
		private Calculation.Controls.IxsafenTabPage ixsafenTabPage1;
		private Calculation.Controls.IxsafenTabPage ixsafenTabPage2;
		private Calculation.Controls.IxsafenPanel ixsafenPanel1;
		private IxsafenPanel ixsafenPanel2;
        private IxsafenGroupControl ixsafenGroupControl1;
        private PropertyCheckBox propertyCheckBoxInherit;
        private PropertyTextBox propertyTextBoxLinkTemplateType;
        private IxsafenGroupControl ixsafenGroupControl2;
        private PropertyTextBox propertyTextBoxDirection;
        private PropertyTextBox propertyTextBoxSortName;
        private IxsafenGroupControl ixsafenGroupControl4;
        private LinkPermissionsListControl linkPermissionsListControl1;
        private IxsafenGroupControl ixsafenGroupControl3;
        private PropertyCheckBox propertyCheckBoxCustomTable;
        private PropertyCheckBox propertyCheckBoxCheckExistance;
        private PropertyCheckBox propertyCheckBoxSaveFlags;
        private PropertyCheckBox propertyCheckBoxCreateByDocuments;
        private PropertyCheckBox propertyCheckBoxCanReplace;
        private PropertyCheckBox propertyCheckBoxCanSubstitute;
        private FormulaControlScript formulaControlFormName;
        private FormulaControlScript formulaControlScriptScriptName;
        private FormulaControl formulaControlAfterDelete;
        private FormulaControl formulaControlBeforeDelete;
        private FormulaControl formulaControlAfterSave;
        private FormulaControl formulaControlBeforeSave;
        /// <summary>
        /// Tab three has no controls when constructed; ixsafenNavigator1_SelectedPageChanging adds
        /// its single editor the first time that page is targeted.
        /// </summary>
        private IxsafenTabPage ixsafenTabPage3;
        /// <summary>
        /// Backing field for LinkTemplate. It stays null until the property is set, and the handler
        /// reads it directly rather than through the property.
        /// </summary>
        private LinkTemplate linkTemplate = null;
        private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Only builds the layout; no editor gets an object through SetObject until LinkTemplate is
		/// assigned.
		/// </summary>
		public LinkTemplateControl()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Setting this refreshes all tabs immediately. Assign it after the control is constructed
		/// so the editors exist.
		/// </summary>
		public LinkTemplate LinkTemplate
		{
			set
			{
				// Stored before UpdateControls runs, because UpdateControls, SetForms and the page
				// handler all read the new value back.
				this.linkTemplate = value;
				UpdateControls();
			}
			get
			{
				return linkTemplate;
			}
		}
		
		/// <summary>
		/// Rebinds every editor to the current template. It runs on each assignment of
		/// LinkTemplate.
		/// </summary>
		public void UpdateControls()
		{
			// Each editor is handed the whole template. The property it shows is chosen by its
			// PropName from InitializeComponent, for example LinkTemplateType, Inherit, SortName
			// or Direction.
			propertyTextBoxLinkTemplateType.SetObject(LinkTemplate);
            propertyCheckBoxInherit.SetObject(LinkTemplate);
            propertyTextBoxSortName.SetObject(LinkTemplate);
            propertyTextBoxDirection.SetObject(LinkTemplate);
            // The list control receives the template's own Permissions collection, so edits there
            // act on that collection. With no template it gets null.
            linkPermissionsListControl1.List = this.LinkTemplate != null ? this.LinkTemplate.Permissions : null;
			// The six optimisation check boxes bind to the template's OptimizationOptions object,
			// not to the template itself. On null they are cleared, like the fields above.
			if (this.LinkTemplate != null)
			{
				propertyCheckBoxCheckExistance.SetObject(LinkTemplate.OptimizationOptions);
				propertyCheckBoxCustomTable.SetObject(LinkTemplate.OptimizationOptions);
				propertyCheckBoxSaveFlags.SetObject(LinkTemplate.OptimizationOptions);
				propertyCheckBoxCreateByDocuments.SetObject(LinkTemplate.OptimizationOptions);
				propertyCheckBoxCanReplace.SetObject(LinkTemplate.OptimizationOptions);
				propertyCheckBoxCanSubstitute.SetObject(LinkTemplate.OptimizationOptions);
			}
			else
			{
				propertyCheckBoxCheckExistance.SetObject(null);
				propertyCheckBoxCustomTable.SetObject(null);
				propertyCheckBoxSaveFlags.SetObject(null);
				propertyCheckBoxCreateByDocuments.SetObject(null);
				propertyCheckBoxCanReplace.SetObject(null);
				propertyCheckBoxCanSubstitute.SetObject(null);
			}
			
			// Calls the tab-changing handler directly with tab three as the target, so the
			// properties tab is filled now and not only when the user opens it. Passing null as
			// sender is fine because the handler reads only e.Page.
			ixsafenNavigator1_SelectedPageChanging(null, new DevExpress.XtraTab.TabPageChangingEventArgs(null,this.ixsafenTabPage3));
						// The forms-and-events tab is bound last, from the same template that was
						// just stored.
						SetForms();
		}
        /// <summary>
        /// Binds the form/link name pickers and the four before/after save and delete editors to
        /// the current template, which may be null.
        /// </summary>
        private void SetForms()
        {
            // The two name pickers are bound straight away, because they have no script name or
            // event type to set first.
            formulaControlScriptScriptName.SetObject(LinkTemplate);
            formulaControlFormName.SetObject(LinkTemplate);

            // Each event editor needs its ScriptName and EventType set before SetObject binds the
            // template. All four use the same script name from ScriptManager and differ only in
            // event type.
            formulaControlBeforeDelete.ScriptName = ScriptManager.Instance.GetScriptName(LinkTemplate);
            formulaControlBeforeDelete.EventType = EventType.BeforeDelete;
            formulaControlBeforeDelete.SetObject(LinkTemplate);

            formulaControlAfterDelete.ScriptName = ScriptManager.Instance.GetScriptName(LinkTemplate);
            formulaControlAfterDelete.EventType = EventType.AfterDelete;
            formulaControlAfterDelete.SetObject(LinkTemplate);

            formulaControlBeforeSave.ScriptName = ScriptManager.Instance.GetScriptName(LinkTemplate);
            formulaControlBeforeSave.EventType = EventType.BeforeSave;
            formulaControlBeforeSave.SetObject(LinkTemplate);

            formulaControlAfterSave.ScriptName = ScriptManager.Instance.GetScriptName(LinkTemplate);
            formulaControlAfterSave.EventType = EventType.AfterSave;
            formulaControlAfterSave.SetObject(LinkTemplate);

        }
        /// <summary>
        /// Runs before the navigator switches pages, so tab three is filled before it appears. Each
        /// time tab three is targeted, the editor is bound again to the current template's
        /// Properties.
        /// </summary>
        private void ixsafenNavigator1_SelectedPageChanging(object sender, DevExpress.XtraTab.TabPageChangingEventArgs e)
        {
            // Changing to any other tab does nothing here. Those tabs are bound once in
            // UpdateControls.
            if (e.Page == ixsafenTabPage3)
            {
                PropTemplatesControl propertyConverter = null;
                // The properties editor is created on first use and then reused. After that it is
                // always the only control on tab three, so Controls[0] finds it.
                if (ixsafenTabPage3.Controls.Count == 0)
                {
                    propertyConverter = new PropTemplatesControl();
                    // Fill docking makes the editor cover the whole tab page.
                    propertyConverter.Dock = DockStyle.Fill;
                    ixsafenTabPage3.Controls.Add(propertyConverter);
                }
                else
                {
                    propertyConverter = ixsafenTabPage3.Controls[0] as PropTemplatesControl;
                }
                // With no template, an editor created earlier keeps the last object it was given.
                // When it is given one, the template must reach a config through
                // ParentChapter.Part.
                if (linkTemplate != null)
                    propertyConverter.SetObject(linkTemplate.Properties, typeof(PropertyTemplate), linkTemplate.ParentChapter.Part.Config);
            }

        }
        #region Component Designer generated code
        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Container components are released only on an explicit Dispose call, where disposing
			// is true, and not from a finaliser.
			if (disposing)
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			// Runs in both cases; the base Control implementation also disposes child controls
			// such as the navigator and its pages.
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.ixsafenNavigator1 = new Calculation.Controls.IxsafenNavigator();
            this.ixsafenTabPage1 = new Calculation.Controls.IxsafenTabPage();
            this.ixsafenPanel1 = new Calculation.Controls.IxsafenPanel();
            this.ixsafenGroupControl4 = new Calculation.BaseControls.IxsafenGroupControl();
            this.linkPermissionsListControl1 = new Calculation.Configurator.Controls.LinkPermissionsListControl();
            this.ixsafenGroupControl3 = new Calculation.BaseControls.IxsafenGroupControl();
            this.propertyCheckBoxCustomTable = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBoxSaveFlags = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBoxCheckExistance = new Calculation.BaseControls.PropertyCheckBox();
            this.ixsafenGroupControl2 = new Calculation.BaseControls.IxsafenGroupControl();
            this.propertyTextBoxSortName = new Calculation.BaseControls.PropertyTextBox();
            this.propertyTextBoxDirection = new Calculation.BaseControls.PropertyTextBox();
            this.ixsafenGroupControl1 = new Calculation.BaseControls.IxsafenGroupControl();
            this.propertyTextBoxLinkTemplateType = new Calculation.BaseControls.PropertyTextBox();
            this.propertyCheckBoxInherit = new Calculation.BaseControls.PropertyCheckBox();
            this.ixsafenTabPage2 = new Calculation.Controls.IxsafenTabPage();
            this.ixsafenPanel2 = new Calculation.Controls.IxsafenPanel();
            this.formulaControlAfterDelete = new Calculation.Controls.FormulaControl();
            this.formulaControlBeforeDelete = new Calculation.Controls.FormulaControl();
            this.formulaControlAfterSave = new Calculation.Controls.FormulaControl();
            this.formulaControlBeforeSave = new Calculation.Controls.FormulaControl();
            this.formulaControlFormName = new Calculation.Configurator.Controls.FormulaControlScript();
            this.formulaControlScriptScriptName = new Calculation.Configurator.Controls.FormulaControlScript();
            this.ixsafenTabPage3 = new Calculation.Controls.IxsafenTabPage();
            this.propertyCheckBoxCreateByDocuments = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBoxCanReplace = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBoxCanSubstitute = new Calculation.BaseControls.PropertyCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).BeginInit();
            this.ixsafenNavigator1.SuspendLayout();
            this.ixsafenTabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).BeginInit();
            this.ixsafenPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl4)).BeginInit();
            this.ixsafenGroupControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl3)).BeginInit();
            this.ixsafenGroupControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCustomTable.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxSaveFlags.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckExistance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl2)).BeginInit();
            this.ixsafenGroupControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).BeginInit();
            this.ixsafenGroupControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxInherit.Properties)).BeginInit();
            this.ixsafenTabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).BeginInit();
            this.ixsafenPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCreateByDocuments.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanReplace.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanSubstitute.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenNavigator1
            // 
            this.ixsafenNavigator1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenNavigator1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenNavigator1.Name = "ixsafenNavigator1";
            this.ixsafenNavigator1.SelectedIndex = 0;
            this.ixsafenNavigator1.SelectedPage = this.ixsafenTabPage1;
            this.ixsafenNavigator1.SelectedTabPage = this.ixsafenTabPage1;
            this.ixsafenNavigator1.Size = new System.Drawing.Size(819, 610);
            this.ixsafenNavigator1.TabIndex = 0;
            this.ixsafenNavigator1.TabPages.AddRange(new DevExpress.XtraTab.XtraTabPage[] {
            this.ixsafenTabPage1,
            this.ixsafenTabPage2,
            this.ixsafenTabPage3});
            this.ixsafenNavigator1.SelectedPageChanging += new DevExpress.XtraTab.TabPageChangingEventHandler(this.ixsafenNavigator1_SelectedPageChanging);
            // 
            // ixsafenTabPage1
            // 
            this.ixsafenTabPage1.Controls.Add(this.ixsafenPanel1);
            this.ixsafenTabPage1.Name = "ixsafenTabPage1";
            this.ixsafenTabPage1.Size = new System.Drawing.Size(813, 582);
            this.ixsafenTabPage1.Text = "Общие настройки";
            this.ixsafenTabPage1.ToolTipTitle = "";
            this.ixsafenTabPage1.UniqueName = null;
            // 
            // ixsafenPanel1
            // 
            this.ixsafenPanel1.Controls.Add(this.ixsafenGroupControl4);
            this.ixsafenPanel1.Controls.Add(this.ixsafenGroupControl3);
            this.ixsafenPanel1.Controls.Add(this.ixsafenGroupControl2);
            this.ixsafenPanel1.Controls.Add(this.ixsafenGroupControl1);
            this.ixsafenPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel1.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel1.Name = "ixsafenPanel1";
            this.ixsafenPanel1.Size = new System.Drawing.Size(813, 582);
            this.ixsafenPanel1.TabIndex = 0;
            // 
            // ixsafenGroupControl4
            // 
            this.ixsafenGroupControl4.Controls.Add(this.linkPermissionsListControl1);
            this.ixsafenGroupControl4.Location = new System.Drawing.Point(3, 365);
            this.ixsafenGroupControl4.Name = "ixsafenGroupControl4";
            this.ixsafenGroupControl4.Size = new System.Drawing.Size(663, 154);
            this.ixsafenGroupControl4.TabIndex = 11;
            this.ixsafenGroupControl4.Text = "Разрешения";
            // 
            // linkPermissionsListControl1
            // 
            this.linkPermissionsListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.linkPermissionsListControl1.List = null;
            this.linkPermissionsListControl1.Location = new System.Drawing.Point(2, 20);
            this.linkPermissionsListControl1.Name = "linkPermissionsListControl1";
            this.linkPermissionsListControl1.Size = new System.Drawing.Size(659, 132);
            this.linkPermissionsListControl1.TabIndex = 0;
            // 
            // ixsafenGroupControl3
            // 
            this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxCanSubstitute);
            this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxCanReplace);
            this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxCreateByDocuments);
            this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxCustomTable);
            this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxSaveFlags);
            this.ixsafenGroupControl3.Controls.Add(this.propertyCheckBoxCheckExistance);
            this.ixsafenGroupControl3.Location = new System.Drawing.Point(3, 198);
            this.ixsafenGroupControl3.Name = "ixsafenGroupControl3";
            this.ixsafenGroupControl3.Size = new System.Drawing.Size(663, 161);
            this.ixsafenGroupControl3.TabIndex = 10;
            this.ixsafenGroupControl3.Text = "Оптимизация";
            // 
            // propertyCheckBoxCustomTable
            // 
            this.propertyCheckBoxCustomTable.Location = new System.Drawing.Point(5, 58);
            this.propertyCheckBoxCustomTable.Name = "propertyCheckBoxCustomTable";
            this.propertyCheckBoxCustomTable.PropCaption = null;
            this.propertyCheckBoxCustomTable.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBoxCustomTable.PropName = "CustomTable";
            this.propertyCheckBoxCustomTable.Size = new System.Drawing.Size(246, 19);
            this.propertyCheckBoxCustomTable.TabIndex = 9;
            // 
            // propertyCheckBoxSaveFlags
            // 
            this.propertyCheckBoxSaveFlags.Location = new System.Drawing.Point(294, 33);
            this.propertyCheckBoxSaveFlags.Name = "propertyCheckBoxSaveFlags";
            this.propertyCheckBoxSaveFlags.PropCaption = null;
            this.propertyCheckBoxSaveFlags.Properties.Caption = "propertyCheckBoxSaveFlags";
            this.propertyCheckBoxSaveFlags.PropName = "SaveFlags";
            this.propertyCheckBoxSaveFlags.Size = new System.Drawing.Size(238, 19);
            this.propertyCheckBoxSaveFlags.TabIndex = 8;
            // 
            // propertyCheckBoxCheckExistance
            // 
            this.propertyCheckBoxCheckExistance.Location = new System.Drawing.Point(5, 33);
            this.propertyCheckBoxCheckExistance.Name = "propertyCheckBoxCheckExistance";
            this.propertyCheckBoxCheckExistance.PropCaption = null;
            this.propertyCheckBoxCheckExistance.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBoxCheckExistance.PropName = "CheckExistance";
            this.propertyCheckBoxCheckExistance.Size = new System.Drawing.Size(205, 19);
            this.propertyCheckBoxCheckExistance.TabIndex = 7;
            // 
            // ixsafenGroupControl2
            // 
            this.ixsafenGroupControl2.Controls.Add(this.propertyTextBoxSortName);
            this.ixsafenGroupControl2.Controls.Add(this.propertyTextBoxDirection);
            this.ixsafenGroupControl2.Location = new System.Drawing.Point(3, 107);
            this.ixsafenGroupControl2.Name = "ixsafenGroupControl2";
            this.ixsafenGroupControl2.Size = new System.Drawing.Size(663, 85);
            this.ixsafenGroupControl2.TabIndex = 10;
            this.ixsafenGroupControl2.Text = "Сортировка";
            // 
            // propertyTextBoxSortName
            // 
            this.propertyTextBoxSortName.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.ABOVE;
            this.propertyTextBoxSortName.Location = new System.Drawing.Point(5, 24);
            this.propertyTextBoxSortName.Name = "propertyTextBoxSortName";
            this.propertyTextBoxSortName.PropName = "SortName";
            this.propertyTextBoxSortName.Size = new System.Drawing.Size(479, 20);
            this.propertyTextBoxSortName.TabIndex = 8;
            // 
            // propertyTextBoxDirection
            // 
            this.propertyTextBoxDirection.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.ABOVE;
            this.propertyTextBoxDirection.Location = new System.Drawing.Point(5, 60);
            this.propertyTextBoxDirection.Name = "propertyTextBoxDirection";
            this.propertyTextBoxDirection.PropName = "Direction";
            this.propertyTextBoxDirection.Size = new System.Drawing.Size(479, 20);
            this.propertyTextBoxDirection.TabIndex = 9;
            // 
            // ixsafenGroupControl1
            // 
            this.ixsafenGroupControl1.Controls.Add(this.propertyTextBoxLinkTemplateType);
            this.ixsafenGroupControl1.Controls.Add(this.propertyCheckBoxInherit);
            this.ixsafenGroupControl1.Location = new System.Drawing.Point(3, 12);
            this.ixsafenGroupControl1.Name = "ixsafenGroupControl1";
            this.ixsafenGroupControl1.Size = new System.Drawing.Size(666, 89);
            this.ixsafenGroupControl1.TabIndex = 3;
            this.ixsafenGroupControl1.Text = "Общие";
            // 
            // propertyTextBoxLinkTemplateType
            // 
            this.propertyTextBoxLinkTemplateType.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.ABOVE;
            this.propertyTextBoxLinkTemplateType.Location = new System.Drawing.Point(5, 24);
            this.propertyTextBoxLinkTemplateType.Name = "propertyTextBoxLinkTemplateType";
            this.propertyTextBoxLinkTemplateType.PropName = "LinkTemplateType";
            this.propertyTextBoxLinkTemplateType.Size = new System.Drawing.Size(479, 20);
            this.propertyTextBoxLinkTemplateType.TabIndex = 2;
            // 
            // propertyCheckBoxInherit
            // 
            this.propertyCheckBoxInherit.Location = new System.Drawing.Point(5, 50);
            this.propertyCheckBoxInherit.Name = "propertyCheckBoxInherit";
            this.propertyCheckBoxInherit.PropCaption = null;
            this.propertyCheckBoxInherit.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBoxInherit.PropName = "Inherit";
            this.propertyCheckBoxInherit.Size = new System.Drawing.Size(203, 19);
            this.propertyCheckBoxInherit.TabIndex = 2;
            // 
            // ixsafenTabPage2
            // 
            this.ixsafenTabPage2.Controls.Add(this.ixsafenPanel2);
            this.ixsafenTabPage2.Name = "ixsafenTabPage2";
            this.ixsafenTabPage2.Size = new System.Drawing.Size(813, 582);
            this.ixsafenTabPage2.Text = "Формы\\События";
            this.ixsafenTabPage2.ToolTipTitle = "";
            this.ixsafenTabPage2.UniqueName = null;
            // 
            // ixsafenPanel2
            // 
            this.ixsafenPanel2.Controls.Add(this.formulaControlAfterDelete);
            this.ixsafenPanel2.Controls.Add(this.formulaControlBeforeDelete);
            this.ixsafenPanel2.Controls.Add(this.formulaControlAfterSave);
            this.ixsafenPanel2.Controls.Add(this.formulaControlBeforeSave);
            this.ixsafenPanel2.Controls.Add(this.formulaControlFormName);
            this.ixsafenPanel2.Controls.Add(this.formulaControlScriptScriptName);
            this.ixsafenPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenPanel2.Location = new System.Drawing.Point(0, 0);
            this.ixsafenPanel2.Name = "ixsafenPanel2";
            this.ixsafenPanel2.Size = new System.Drawing.Size(813, 582);
            this.ixsafenPanel2.TabIndex = 0;
            // 
            // formulaControlAfterDelete
            // 
            this.formulaControlAfterDelete.Hidded = false;
            this.formulaControlAfterDelete.Location = new System.Drawing.Point(13, 153);
            this.formulaControlAfterDelete.Name = "formulaControlAfterDelete";
            this.formulaControlAfterDelete.PropName = "AfterDelete";
            this.formulaControlAfterDelete.Size = new System.Drawing.Size(491, 22);
            this.formulaControlAfterDelete.TabIndex = 9;
            // 
            // formulaControlBeforeDelete
            // 
            this.formulaControlBeforeDelete.Hidded = false;
            this.formulaControlBeforeDelete.Location = new System.Drawing.Point(13, 125);
            this.formulaControlBeforeDelete.Name = "formulaControlBeforeDelete";
            this.formulaControlBeforeDelete.PropName = "BeforeDelete";
            this.formulaControlBeforeDelete.Size = new System.Drawing.Size(491, 22);
            this.formulaControlBeforeDelete.TabIndex = 8;
            // 
            // formulaControlAfterSave
            // 
            this.formulaControlAfterSave.Hidded = false;
            this.formulaControlAfterSave.Location = new System.Drawing.Point(13, 100);
            this.formulaControlAfterSave.Name = "formulaControlAfterSave";
            this.formulaControlAfterSave.PropName = "AfterSave";
            this.formulaControlAfterSave.Size = new System.Drawing.Size(491, 22);
            this.formulaControlAfterSave.TabIndex = 7;
            // 
            // formulaControlBeforeSave
            // 
            this.formulaControlBeforeSave.Hidded = false;
            this.formulaControlBeforeSave.Location = new System.Drawing.Point(13, 72);
            this.formulaControlBeforeSave.Name = "formulaControlBeforeSave";
            this.formulaControlBeforeSave.PropName = "BeforeSave";
            this.formulaControlBeforeSave.Size = new System.Drawing.Size(491, 22);
            this.formulaControlBeforeSave.TabIndex = 6;
            // 
            // formulaControlFormName
            // 
            this.formulaControlFormName.Hidded = false;
            this.formulaControlFormName.Location = new System.Drawing.Point(13, 44);
            this.formulaControlFormName.MultiName = false;
            this.formulaControlFormName.Name = "formulaControlFormName";
            this.formulaControlFormName.PropName = "FormName";
            this.formulaControlFormName.Size = new System.Drawing.Size(491, 22);
            this.formulaControlFormName.TabIndex = 3;
            // 
            // formulaControlScriptScriptName
            // 
            this.formulaControlScriptScriptName.Hidded = false;
            this.formulaControlScriptScriptName.Location = new System.Drawing.Point(13, 16);
            this.formulaControlScriptScriptName.MultiName = false;
            this.formulaControlScriptScriptName.Name = "formulaControlScriptScriptName";
            this.formulaControlScriptScriptName.PropName = "FormLinkName";
            this.formulaControlScriptScriptName.Size = new System.Drawing.Size(491, 22);
            this.formulaControlScriptScriptName.TabIndex = 2;
            // 
            // ixsafenTabPage3
            // 
            this.ixsafenTabPage3.Name = "ixsafenTabPage3";
            this.ixsafenTabPage3.Size = new System.Drawing.Size(813, 582);
            this.ixsafenTabPage3.Text = "Свойства";
            this.ixsafenTabPage3.ToolTipTitle = "";
            this.ixsafenTabPage3.UniqueName = null;
            // 
            // propertyCheckBoxCreateByDocuments
            // 
            this.propertyCheckBoxCreateByDocuments.Location = new System.Drawing.Point(5, 83);
            this.propertyCheckBoxCreateByDocuments.Name = "propertyCheckBoxCreateByDocuments";
            this.propertyCheckBoxCreateByDocuments.PropCaption = null;
            this.propertyCheckBoxCreateByDocuments.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBoxCreateByDocuments.PropName = "CreateByDocuments";
            this.propertyCheckBoxCreateByDocuments.Size = new System.Drawing.Size(246, 19);
            this.propertyCheckBoxCreateByDocuments.TabIndex = 10;
            // 
            // propertyCheckBoxCanReplace
            // 
            this.propertyCheckBoxCanReplace.Location = new System.Drawing.Point(5, 108);
            this.propertyCheckBoxCanReplace.Name = "propertyCheckBoxCanReplace";
            this.propertyCheckBoxCanReplace.PropCaption = null;
            this.propertyCheckBoxCanReplace.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBoxCanReplace.PropName = "CanReplace";
            this.propertyCheckBoxCanReplace.Size = new System.Drawing.Size(246, 19);
            this.propertyCheckBoxCanReplace.TabIndex = 11;
            // 
            // propertyCheckBoxCanSubstitute
            // 
            this.propertyCheckBoxCanSubstitute.Location = new System.Drawing.Point(294, 58);
            this.propertyCheckBoxCanSubstitute.Name = "propertyCheckBoxCanSubstitute";
            this.propertyCheckBoxCanSubstitute.PropCaption = null;
            this.propertyCheckBoxCanSubstitute.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBoxCanSubstitute.PropName = "CanSubstitute";
            this.propertyCheckBoxCanSubstitute.Size = new System.Drawing.Size(246, 19);
            this.propertyCheckBoxCanSubstitute.TabIndex = 12;
            // 
            // LinkTemplateControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ixsafenNavigator1);
            this.Name = "LinkTemplateControl";
            this.Size = new System.Drawing.Size(819, 610);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenNavigator1)).EndInit();
            this.ixsafenNavigator1.ResumeLayout(false);
            this.ixsafenTabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel1)).EndInit();
            this.ixsafenPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl4)).EndInit();
            this.ixsafenGroupControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl3)).EndInit();
            this.ixsafenGroupControl3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCustomTable.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxSaveFlags.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCheckExistance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl2)).EndInit();
            this.ixsafenGroupControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenGroupControl1)).EndInit();
            this.ixsafenGroupControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxInherit.Properties)).EndInit();
            this.ixsafenTabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenPanel2)).EndInit();
            this.ixsafenPanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCreateByDocuments.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanReplace.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBoxCanSubstitute.Properties)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
