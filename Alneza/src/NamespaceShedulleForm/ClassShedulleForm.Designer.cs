using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Forms;
using Calculation;

namespace NamespaceShedulleForm
{
	public partial class ClassShedulleForm : Calculation.Controls.FormsDesigner.Controls.FormUserControl
	{
		/// <summary>
		/// Both grids share one pair of add/create handlers, and the composition grid has no saved
		/// column layout, unlike the full-list grid.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager c = new System.ComponentModel.ComponentResourceManager(typeof(ClassShedulleForm));
			formLayoutControl1 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControl();
			formChildObjectsGrid2 = new Calculation.Controls.FormsDesigner.Controls.FormChildObjectsGrid();
			formObjectControl3 = new Calculation.Controls.FormsDesigner.Controls.FormObjectControl();
			formObjectControl2 = new Calculation.Controls.FormsDesigner.Controls.FormObjectControl();
			formDate2 = new Calculation.Controls.FormsDesigner.Controls.FormDate();
			formDate1 = new Calculation.Controls.FormsDesigner.Controls.FormDate();
			formObjectControl1 = new Calculation.Controls.FormsDesigner.Controls.FormObjectControl();
			formChildObjectsGrid1 = new Calculation.Controls.FormsDesigner.Controls.FormChildObjectsGrid();
			formTextBox1 = new Calculation.Controls.FormsDesigner.Controls.FormTextBox();
			layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
			tabbedControlGroup1 = new DevExpress.XtraLayout.TabbedControlGroup();
			formLayoutGroup1 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutGroup();
			formLayoutControlItem1 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			formLayoutControlItem3 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			formLayoutControlItem4 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			formLayoutControlItem5 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			formLayoutControlItem6 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			formLayoutControlItem7 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			formLayoutControlItem8 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			formLayoutGroup2 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutGroup();
			formLayoutControlItem10 = new Calculation.Controls.FormsDesigner.Controls.FormLayoutControlItem();
			((System.ComponentModel.ISupportInitialize)(formLayoutControl1)).BeginInit();
			formLayoutControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(tabbedControlGroup1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutGroup1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem4)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem5)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem6)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem7)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem8)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutGroup2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem10)).BeginInit();
			SuspendLayout();
			// 
			// formLayoutControl1
			// 
			formLayoutControl1.BackColor = System.Drawing.Color.Transparent;
			formLayoutControl1.Controls.Add(formChildObjectsGrid2);
			formLayoutControl1.Controls.Add(formObjectControl3);
			formLayoutControl1.Controls.Add(formObjectControl2);
			formLayoutControl1.Controls.Add(formDate2);
			formLayoutControl1.Controls.Add(formDate1);
			formLayoutControl1.Controls.Add(formObjectControl1);
			formLayoutControl1.Controls.Add(formChildObjectsGrid1);
			formLayoutControl1.Controls.Add(formTextBox1);
			formLayoutControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			formLayoutControl1.Location = new System.Drawing.Point(0, 0);
			formLayoutControl1.Margin = new System.Windows.Forms.Padding(0);
			formLayoutControl1.Name = "formLayoutControl1";
			formLayoutControl1.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(731, 274, 574, 460);
			formLayoutControl1.Root = layoutControlGroup1;
			formLayoutControl1.Size = new System.Drawing.Size(839, 666);
			formLayoutControl1.TabIndex = 0;
			formLayoutControl1.Text = "formLayoutControl1";
			// 
			// formChildObjectsGrid2
			// 
			formChildObjectsGrid2.AlwaysEdit = true;
            formChildObjectsGrid2.AutoCreate = false;
			formChildObjectsGrid2.AutoFilter = false;
			formChildObjectsGrid2.BackColor = System.Drawing.Color.Transparent;
			formChildObjectsGrid2.Direction = System.ComponentModel.ListSortDirection.Ascending;
			formChildObjectsGrid2.EnableEditing = true;
			formChildObjectsGrid2.EnableGroup = true;
			formChildObjectsGrid2.EnableMultiEdit = false;
			formChildObjectsGrid2.FilterBody = null;
			formChildObjectsGrid2.FilterName = "d5cda8aa-128f-4afa-88f7-9dab6096d8ba";
			formChildObjectsGrid2.Hidded = false;
			formChildObjectsGrid2.Index = 0;
			formChildObjectsGrid2.Location = new System.Drawing.Point(10, 32);
			formChildObjectsGrid2.MultiSelect = true;
			formChildObjectsGrid2.Name = "formChildObjectsGrid2";
			formChildObjectsGrid2.NeedApply = false;
			formChildObjectsGrid2.SetNewAsChild = true;
			formChildObjectsGrid2.ShowCheckBoxes = false;
			formChildObjectsGrid2.ShowCreateDialog = false;
			formChildObjectsGrid2.ShowStatus = true;
			formChildObjectsGrid2.ShowToolbar = true;
			formChildObjectsGrid2.Size = new System.Drawing.Size(819, 624);
			formChildObjectsGrid2.SortName = "";
			formChildObjectsGrid2.TabIndex = 5;
			formChildObjectsGrid2.UseCachedObject = true;
			formChildObjectsGrid2.VisibleChapters = "ShedullerIzdeliaRow";
			formChildObjectsGrid2.VisibleCommands = ((Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum)(((Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum.Edit | Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum.Delete) | Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum.ChangeChild)));
			formChildObjectsGrid2.BeforeObjectSelectedForAdd += new Calculation.Controls.ObjectEventHandler(handler_formChildObjectsGrid1_BeforeObjectSelectedForAdd);
			formChildObjectsGrid2.BeforeObjectCreated += new Calculation.Controls.ObjectEventHandler(handler_formChildObjectsGrid1_BeforeObjectCreated);
			// 
			// formObjectControl3
			// 
			formObjectControl3.AutoCreate = true;
			formObjectControl3.BackColor = System.Drawing.Color.Transparent;
			formObjectControl3.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
			formObjectControl3.ControlText = "Zakaz";
			formObjectControl3.Hidded = false;
			formObjectControl3.Index = 0;
			formObjectControl3.Location = new System.Drawing.Point(501, 56);
			formObjectControl3.Name = "formObjectControl3";
			formObjectControl3.PropName = "Zakaz";
			formObjectControl3.SetNewAsChild = false;
			formObjectControl3.ShowCreateDialog = true;
			formObjectControl3.Size = new System.Drawing.Size(328, 20);
			formObjectControl3.TabIndex = 12;
			formObjectControl3.VisibleCommands = Calculation.Controls.FormsDesigner.Controls.FormObjectControl.VisibleCommandEnum.CommandSelect;
			// 
			// formObjectControl2
			// 
			formObjectControl2.AutoCreate = true;
			formObjectControl2.BackColor = System.Drawing.Color.Transparent;
			formObjectControl2.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
			formObjectControl2.ControlText = "PodrazdPlane";
			formObjectControl2.Hidded = false;
			formObjectControl2.Index = 0;
			formObjectControl2.Location = new System.Drawing.Point(90, 32);
			formObjectControl2.Name = "formObjectControl2";
			formObjectControl2.PropName = "PodrazdPlane";
			formObjectControl2.SetNewAsChild = false;
			formObjectControl2.ShowCreateDialog = true;
			formObjectControl2.Size = new System.Drawing.Size(327, 20);
			formObjectControl2.TabIndex = 11;
			formObjectControl2.VisibleCommands = Calculation.Controls.FormsDesigner.Controls.FormObjectControl.VisibleCommandEnum.CommandSelect;
			// 
			// formDate2
			// 
			formDate2.BackColor = System.Drawing.Color.Transparent;
			formDate2.Hidded = false;
			formDate2.Index = 0;
			formDate2.Location = new System.Drawing.Point(479, 80);
			formDate2.Name = "formDate2";
			formDate2.PropName = "CreationDateTo";
			formDate2.Size = new System.Drawing.Size(350, 20);
			formDate2.TabIndex = 10;
			// 
			// formDate1
			// 
			formDate1.BackColor = System.Drawing.Color.Transparent;
			formDate1.Hidded = false;
			formDate1.Index = 0;
			formDate1.Location = new System.Drawing.Point(90, 80);
			formDate1.Name = "formDate1";
			formDate1.PropName = "CreationDate";
			formDate1.Size = new System.Drawing.Size(305, 20);
			formDate1.TabIndex = 9;
			// 
			// formObjectControl1
			// 
			formObjectControl1.AutoCreate = true;
			formObjectControl1.BackColor = System.Drawing.Color.Transparent;
			formObjectControl1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
			formObjectControl1.ControlText = "Podrazd";
			formObjectControl1.Hidded = false;
			formObjectControl1.Index = 0;
			formObjectControl1.Location = new System.Drawing.Point(501, 32);
			formObjectControl1.Name = "formObjectControl1";
			formObjectControl1.PropName = "Podrazd";
			formObjectControl1.SetNewAsChild = false;
			formObjectControl1.ShowCreateDialog = true;
			formObjectControl1.Size = new System.Drawing.Size(328, 20);
			formObjectControl1.TabIndex = 8;
			formObjectControl1.VisibleCommands = ((Calculation.Controls.FormsDesigner.Controls.FormObjectControl.VisibleCommandEnum)(((Calculation.Controls.FormsDesigner.Controls.FormObjectControl.VisibleCommandEnum.CommandClear | Calculation.Controls.FormsDesigner.Controls.FormObjectControl.VisibleCommandEnum.CommandOpen) | Calculation.Controls.FormsDesigner.Controls.FormObjectControl.VisibleCommandEnum.CommandSelect)));
			// 
			// formChildObjectsGrid1
			// 
			formChildObjectsGrid1.AlwaysEdit = true;
            formChildObjectsGrid1.AutoCreate = false;
			formChildObjectsGrid1.AutoFilter = false;
			formChildObjectsGrid1.BackColor = System.Drawing.Color.Transparent;
			formChildObjectsGrid1.Direction = System.ComponentModel.ListSortDirection.Ascending;
			formChildObjectsGrid1.EnableEditing = true;
			formChildObjectsGrid1.EnableGroup = true;
			formChildObjectsGrid1.EnableMultiEdit = false;
			formChildObjectsGrid1.FilterBody = "PD94bWwgdmVyc2lvbj0iMS4wIj8+DQo8T2JqZWN0Q29sdW1uRmlsdGVyPg0KICA8VmlzaWJsZUZpZWxkPlpBQUFBQU1BQUFBTUJrZHliM1Z3TUFBTUFBQUFBQUFCLy8vLy93QUJBQUFBPC9WaXNpYmxlRmllbGQ+DQogIDxWaXNpYmxlRmllbGQ+WkFBQUFBTUFBQUFNQ1VsMFpXMUpibVJsZUFBTUFBQUFBQUFBLy8vLy93QUFBQUFBPC9WaXNpYmxlRmllbGQ+DQogIDxWaXNpYmxlRmllbGQ+WkFBQUFBTUFBQUFNQmtkeWIzVndNUUFNR05DZDBMN1F2TkMxMEwzUXV0QzcwTERSZ3RHRDBZRFFzQUFBQUFBQi8vLy8vd0FCQUFBQTwvVmlzaWJsZUZpZWxkPg0KICA8VmlzaWJsZUZpZWxkPlpBQUFBQU1BQUFBTUJWcGhhMkY2QUF3QUFBQUFBQUQvLy8vL0FBQUFBQUE9PC9WaXNpYmxlRmllbGQ+DQogIDxWaXNpYmxlRmllbGQ+WkFBQUFBTUFBQUFNQjBsNlpHVnNhV1VBREFBQUFBQUFBUC8vLy84QUFBQUFBQT09PC9WaXNpYmxlRmllbGQ+DQogIDxWaXNpYmxlRmllbGQ+WkFBQUFBTUFBQUFNQ1VsNlpGQmhjblJwWVFBTUFBQUFBQUFBLy8vLy93QUFBQUFBPC9WaXNpYmxlRmllbGQ+DQogIDxWaXNpYmxlRmllbGQ+WkFBQUFBTUFBQUFNQkU5d1pYSUFEQUFBQUFBQUFQLy8vLzhBQUFBQUFBPT08L1Zpc2libGVGaWVsZD4NCiAgPFZpc2libGVGaWVsZD5aQUFBQUFNQUFBQU1DRTFoZEdWeWFXRnNBQXdBQUFBQUFBRC8vLy8vQUFBQUFBQT08L1Zpc2libGVGaWVsZD4NCiAgPFZpc2libGVGaWVsZD5aQUFBQUFNQUFBQU1Ca2R5YjNWd013QU1GTkNhMEw3UXU5QzQwWWZRdGRHQjBZTFFzdEMrQUFBQUFBSC8vLy8vQUFBQUFBQT08L1Zpc2libGVGaWVsZD4NCiAgPFZpc2libGVGaWVsZD5aQUFBQUFNQUFBQU1CVXR2YkhadkFBd0FBQUFBQUFELy8vLy9BQUFBQUFBPTwvVmlzaWJsZUZpZWxkPg0KICA8VmlzaWJsZUZpZWxkPlpBQUFBQU1BQUFBTURFdHZiSFp2UTNKbFlYUmxaQUFNQUFBQUFBQUEvLy8vL3dBQUFBQUE8L1Zpc2libGVGaWVsZD4NCiAgPFZpc2libGVGaWVsZD5aQUFBQUFNQUFBQU1FRXR2YkhadlEzSmxZWFJsWkZCeVpYWUFEQUFBQUFBQUFQLy8vLzhBQUFBQUFBPT08L1Zpc2libGVGaWVsZD4NCiAgPFZpc2libGVGaWVsZD5aQUFBQUFNQUFBQU1Ca2R5YjNWd05BQU1DTkNmMEx2UXNOQzlBQUFBQUFILy8vLy9BQUFBQUFBPTwvVmlzaWJsZUZpZWxkPg0KICA8VmlzaWJsZUZpZWxkPlpBQUFBQU1BQUFBTURWUnBiV1ZUZEdGeWRGQnNZVzRBREFBQUFBQUFBUC8vLy84QUFBQUFBQT09PC9WaXNpYmxlRmllbGQ+DQogIDxWaXNpYmxlRmllbGQ+WkFBQUFBTUFBQUFNQzFScGJXVkZibVJRYkdGdUFBd0FBQUFBQUFELy8vLy9BQUFBQUFBPTwvVmlzaWJsZUZpZWxkPg0KICA8VmlzaWJsZUZpZWxkPlpBQUFBQU1BQUFBTURWQnlhVzl5WlhSbGRGQnNZVzRBREFBQUFBQUFBUC8vLy84QUFBQUFBQT09PC9WaXNpYmxlRmllbGQ+DQogIDxWaXNpYmxlRmllbGQ+WkFBQUFBTUFBQUFNQmtkeWIzVndNZ0FNRXRDZDBMRFJnZEdDMFlEUXZ0QzUwTHJRdUFBQUFBQUIvLy8vL3dBQUFBQUE8L1Zpc2libGVGaWVsZD4NCiAgPFZpc2libGVGaWVsZD5aQUFBQUFNQUFBQU1DVkJ5YVc5eVpYUmxkQUFNQUFBQUFBQUEvLy8vL3dBQUFBQUE8L1Zpc2libGVGaWVsZD4NCiAgPFZpc2libGVGaWVsZD5aQUFBQUFNQUFBQU1DbE4wWVhKMFFXWjBaWElBREFBQUFBQUFBUC8vLy84QUFBQUFBQT09PC9WaXNpYmxlRmllbGQ+DQogIDxDb2x1bW5zV2lkdGhzLktvbHZvLk8+NzU8L0NvbHVtbnNXaWR0aHMuS29sdm8uTz4NCiAgPENvbHVtbnNXaWR0aHMuSXRlbUluZGV4Lk8+MTAwPC9Db2x1bW5zV2lkdGhzLkl0ZW1JbmRleC5PPg0KICA8Q29sdW1uc1dpZHRocy5QcmlvcmV0ZXQuTz4xMDA8L0NvbHVtbnNXaWR0aHMuUHJpb3JldGV0Lk8+DQogIDxDb2x1bW5zV2lkdGhzLkNvbXBsZXRlZFByZXYuTz4xMDA8L0NvbHVtbnNXaWR0aHMuQ29tcGxldGVkUHJldi5PPg0KICA8Q29sdW1uc1dpZHRocy5Hcm91cDAuTz4xMDA8L0NvbHVtbnNXaWR0aHMuR3JvdXAwLk8+DQogIDxDb2x1bW5zV2lkdGhzLktvbHZvQ3JlYXRlZC5PPjc1PC9Db2x1bW5zV2lkdGhzLktvbHZvQ3JlYXRlZC5PPg0KICA8Q29sdW1uc1dpZHRocy5Lb2x2b0NyZWF0ZWRQcmV2Lk8+MTAwPC9Db2x1bW5zV2lkdGhzLktvbHZvQ3JlYXRlZFByZXYuTz4NCiAgPENvbHVtbnNXaWR0aHMuTWF0ZXJpYWwuTz4yNTA8L0NvbHVtbnNXaWR0aHMuTWF0ZXJpYWwuTz4NCjwvT2JqZWN0Q29sdW1uRmlsdGVyPg==";
			formChildObjectsGrid1.FilterName = "5ed81826-4ec5-4886-b668-d35a52f9ac0f";
			formChildObjectsGrid1.Hidded = false;
			formChildObjectsGrid1.Index = 0;
			formChildObjectsGrid1.Location = new System.Drawing.Point(10, 104);
			formChildObjectsGrid1.MultiSelect = true;
			formChildObjectsGrid1.Name = "formChildObjectsGrid1";
			formChildObjectsGrid1.NeedApply = false;
			formChildObjectsGrid1.SetNewAsChild = true;
			formChildObjectsGrid1.ShowCheckBoxes = false;
			formChildObjectsGrid1.ShowCreateDialog = false;
			formChildObjectsGrid1.ShowStatus = true;
			formChildObjectsGrid1.ShowToolbar = true;
			formChildObjectsGrid1.Size = new System.Drawing.Size(819, 552);
			formChildObjectsGrid1.SortName = "ItemIndex";
			formChildObjectsGrid1.TabIndex = 5;
			formChildObjectsGrid1.UseCachedObject = true;
			formChildObjectsGrid1.VisibleChapters = "ShedullerIzdeliaRow";
			formChildObjectsGrid1.VisibleCommands = ((Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum)(((Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum.Edit | Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum.Delete) | Calculation.Controls.IxsafenChildRowsDataControl.VisibleCommandEnum.ChangeChild)));
			formChildObjectsGrid1.BeforeObjectSelectedForAdd += new Calculation.Controls.ObjectEventHandler(handler_formChildObjectsGrid1_BeforeObjectSelectedForAdd);
			formChildObjectsGrid1.BeforeObjectCreated += new Calculation.Controls.ObjectEventHandler(handler_formChildObjectsGrid1_BeforeObjectCreated);
			// 
			// formTextBox1
			// 
			formTextBox1.BackColor = System.Drawing.Color.Transparent;
			formTextBox1.Hidded = false;
			formTextBox1.Index = 0;
			formTextBox1.LabelPosition = Calculation.Controls.FormsDesigner.Controls.LabelPositionEnum.General;
			formTextBox1.Location = new System.Drawing.Point(90, 56);
			formTextBox1.Name = "formTextBox1";
			formTextBox1.PropName = "Name";
			formTextBox1.Size = new System.Drawing.Size(327, 20);
			formTextBox1.TabIndex = 4;
			// 
			// layoutControlGroup1
			// 
			layoutControlGroup1.CustomizationFormText = "layoutControlGroup1";
			layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			layoutControlGroup1.GroupBordersVisible = false;
			layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            tabbedControlGroup1});
			layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
			layoutControlGroup1.Name = "layoutControlGroup1";
			layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(3, 3, 3, 3);
			layoutControlGroup1.Size = new System.Drawing.Size(839, 666);
			layoutControlGroup1.TextVisible = false;
			// 
			// tabbedControlGroup1
			// 
			tabbedControlGroup1.Location = new System.Drawing.Point(0, 0);
			tabbedControlGroup1.Name = "tabbedControlGroup1";
			tabbedControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 2, 2);
			tabbedControlGroup1.SelectedTabPage = formLayoutGroup1;
			tabbedControlGroup1.SelectedTabPageIndex = 0;
			tabbedControlGroup1.Size = new System.Drawing.Size(833, 660);
			tabbedControlGroup1.TabPages.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            formLayoutGroup1,
            formLayoutGroup2});
			tabbedControlGroup1.Text = "Состав";
			// 
			// formLayoutGroup1
			// 
			formLayoutGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            formLayoutControlItem1,
            formLayoutControlItem3,
            formLayoutControlItem4,
            formLayoutControlItem5,
            formLayoutControlItem8,
            formLayoutControlItem6,
            formLayoutControlItem7});
			formLayoutGroup1.Location = new System.Drawing.Point(0, 0);
			formLayoutGroup1.Name = "formLayoutGroup1";
			formLayoutGroup1.Size = new System.Drawing.Size(823, 628);
			formLayoutGroup1.Text = "Все";
			// 
			// formLayoutControlItem1
			// 
			formLayoutControlItem1.Control = formChildObjectsGrid1;
			formLayoutControlItem1.CustomizationFormText = "formLayoutControlItem2";
			formLayoutControlItem1.Location = new System.Drawing.Point(0, 72);
			formLayoutControlItem1.Name = "formLayoutControlItem1";
			formLayoutControlItem1.Size = new System.Drawing.Size(823, 556);
			formLayoutControlItem1.Text = "formLayoutControlItem1";
			formLayoutControlItem1.TextSize = new System.Drawing.Size(0, 0);
			formLayoutControlItem1.TextVisible = false;
			// 
			// formLayoutControlItem3
			// 
			formLayoutControlItem3.Control = formDate1;
			formLayoutControlItem3.Location = new System.Drawing.Point(0, 48);
			formLayoutControlItem3.Name = "formLayoutControlItem3";
			formLayoutControlItem3.Size = new System.Drawing.Size(389, 24);
			formLayoutControlItem3.Text = "CreationDate";
			formLayoutControlItem3.TextSize = new System.Drawing.Size(76, 13);
			// 
			// formLayoutControlItem4
			// 
			formLayoutControlItem4.Control = formTextBox1;
			formLayoutControlItem4.CustomizationFormText = "Name";
			formLayoutControlItem4.Location = new System.Drawing.Point(0, 24);
			formLayoutControlItem4.Name = "formLayoutControlItem4";
			formLayoutControlItem4.Size = new System.Drawing.Size(411, 24);
			formLayoutControlItem4.Text = "Name";
			formLayoutControlItem4.TextSize = new System.Drawing.Size(76, 13);
			// 
			// formLayoutControlItem5
			// 
			formLayoutControlItem5.Control = formDate2;
			formLayoutControlItem5.Location = new System.Drawing.Point(389, 48);
			formLayoutControlItem5.Name = "formLayoutControlItem5";
			formLayoutControlItem5.Size = new System.Drawing.Size(434, 24);
			formLayoutControlItem5.Text = "CreationDateTo";
			formLayoutControlItem5.TextSize = new System.Drawing.Size(76, 13);
			// 
			// formLayoutControlItem6
			// 
			formLayoutControlItem6.Control = formObjectControl3;
			formLayoutControlItem6.Location = new System.Drawing.Point(411, 24);
			formLayoutControlItem6.Name = "formLayoutControlItem6";
			formLayoutControlItem6.Size = new System.Drawing.Size(412, 24);
			formLayoutControlItem6.Text = "Zakaz";
			formLayoutControlItem6.TextSize = new System.Drawing.Size(76, 13);
			// 
			// formLayoutControlItem7
			// 
			formLayoutControlItem7.Control = formObjectControl1;
			formLayoutControlItem7.Location = new System.Drawing.Point(411, 0);
			formLayoutControlItem7.Name = "formLayoutControlItem7";
			formLayoutControlItem7.Size = new System.Drawing.Size(412, 24);
			formLayoutControlItem7.Text = "Podrazd";
			formLayoutControlItem7.TextSize = new System.Drawing.Size(76, 13);
			// 
			// formLayoutControlItem8
			// 
			formLayoutControlItem8.Control = formObjectControl2;
			formLayoutControlItem8.Location = new System.Drawing.Point(0, 0);
			formLayoutControlItem8.Name = "formLayoutControlItem8";
			formLayoutControlItem8.Size = new System.Drawing.Size(411, 24);
			formLayoutControlItem8.Text = "PodrazdPlane";
			formLayoutControlItem8.TextSize = new System.Drawing.Size(76, 13);
			// 
			// formLayoutGroup2
			// 
			formLayoutGroup2.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            formLayoutControlItem10});
			formLayoutGroup2.Location = new System.Drawing.Point(0, 0);
			formLayoutGroup2.Name = "formLayoutGroup2";
			formLayoutGroup2.Size = new System.Drawing.Size(823, 628);
			formLayoutGroup2.Text = "Состав";
			// 
			// formLayoutControlItem10
			// 
			formLayoutControlItem10.Control = formChildObjectsGrid2;
			formLayoutControlItem10.Location = new System.Drawing.Point(0, 0);
			formLayoutControlItem10.Name = "formLayoutControlItem10";
			formLayoutControlItem10.Size = new System.Drawing.Size(823, 628);
			formLayoutControlItem10.Text = "formLayoutControlItem10";
			formLayoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
			formLayoutControlItem10.TextVisible = false;
			// 
			// Appearance
			// 
			Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(207)))), ((int)(((byte)(221)))), ((int)(((byte)(238)))));
			Appearance.Options.UseBackColor = true;
			Controls.Add(formLayoutControl1);
			MinimumDialogSize = new System.Drawing.Size(839, 666);
			Name = "ClassShedulleForm";
			Size = new System.Drawing.Size(839, 666);
			((System.ComponentModel.ISupportInitialize)(formLayoutControl1)).EndInit();
			formLayoutControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(layoutControlGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(tabbedControlGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutGroup1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem4)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem5)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem6)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem7)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem8)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutGroup2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(formLayoutControlItem10)).EndInit();
			ResumeLayout(false);
		}
	}
}
