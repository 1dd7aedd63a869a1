namespace Calculation.Controls
{
    partial class WorkCalendarPropertiesControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tNigthStart = new DevExpress.XtraEditors.TimeEdit();
            this.tNigthEnd = new DevExpress.XtraEditors.TimeEdit();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.t11SmenaEnd = new DevExpress.XtraEditors.TimeEdit();
            this.t11SmenaStart = new DevExpress.XtraEditors.TimeEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.t31SmenaStart = new DevExpress.XtraEditors.TimeEdit();
            this.t31SmenaEnd = new DevExpress.XtraEditors.TimeEdit();
            this.labelControl7 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl8 = new DevExpress.XtraEditors.LabelControl();
            this.t12SmenaStart = new DevExpress.XtraEditors.TimeEdit();
            this.t12SmenaEnd = new DevExpress.XtraEditors.TimeEdit();
            this.labelControl11 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl12 = new DevExpress.XtraEditors.LabelControl();
            this.t22SmenaStart = new DevExpress.XtraEditors.TimeEdit();
            this.t22SmenaEnd = new DevExpress.XtraEditors.TimeEdit();
            this.t21SmenaEnd = new DevExpress.XtraEditors.TimeEdit();
            this.t21SmenaStart = new DevExpress.XtraEditors.TimeEdit();
            this.labelControl10 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl9 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl13 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl14 = new DevExpress.XtraEditors.LabelControl();
            this.t32SmenaStart = new DevExpress.XtraEditors.TimeEdit();
            this.t32SmenaEnd = new DevExpress.XtraEditors.TimeEdit();
            this.labelControl15 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl16 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl17 = new DevExpress.XtraEditors.LabelControl();
            this.cbSmena1 = new DevExpress.XtraEditors.CheckEdit();
            this.cbSmena2 = new DevExpress.XtraEditors.CheckEdit();
            this.cbSmena3 = new DevExpress.XtraEditors.CheckEdit();
            this.cbHoliday = new DevExpress.XtraEditors.CheckEdit();
            this.cbCelebration = new DevExpress.XtraEditors.CheckEdit();
            this.labelControl18 = new DevExpress.XtraEditors.LabelControl();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.cbProgul = new Calculation.BaseControls.IxsafenComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.tNigthStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tNigthEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t11SmenaEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t11SmenaStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t31SmenaStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t31SmenaEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t12SmenaStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t12SmenaEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t22SmenaStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t22SmenaEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t21SmenaEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t21SmenaStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t32SmenaStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.t32SmenaEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSmena1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSmena2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSmena3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbHoliday.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCelebration.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProgul.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tNigthStart
            // 
            this.tNigthStart.EditValue = new System.DateTime(2012, 4, 26, 12, 0, 0, 0);
            this.tNigthStart.Location = new System.Drawing.Point(36, 104);
            this.tNigthStart.Name = "tNigthStart";
            this.tNigthStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.tNigthStart.Properties.Mask.EditMask = "t";
            this.tNigthStart.Size = new System.Drawing.Size(57, 20);
            this.tNigthStart.TabIndex = 19;
            this.tNigthStart.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.tNigthStart.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // tNigthEnd
            // 
            this.tNigthEnd.EditValue = null;
            this.tNigthEnd.Location = new System.Drawing.Point(36, 129);
            this.tNigthEnd.Name = "tNigthEnd";
            this.tNigthEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.tNigthEnd.Properties.Mask.EditMask = "t";
            this.tNigthEnd.Size = new System.Drawing.Size(57, 20);
            this.tNigthEnd.TabIndex = 19;
            this.tNigthEnd.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.tNigthEnd.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(20, 107);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(5, 13);
            this.labelControl1.TabIndex = 20;
            this.labelControl1.Text = "с";
            // 
            // labelControl2
            // 
            this.labelControl2.Location = new System.Drawing.Point(20, 132);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(12, 13);
            this.labelControl2.TabIndex = 21;
            this.labelControl2.Text = "по";
            // 
            // t11SmenaEnd
            // 
            this.t11SmenaEnd.EditValue = null;
            this.t11SmenaEnd.Location = new System.Drawing.Point(230, 25);
            this.t11SmenaEnd.Name = "t11SmenaEnd";
            this.t11SmenaEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t11SmenaEnd.Properties.Mask.EditMask = "t";
            this.t11SmenaEnd.Size = new System.Drawing.Size(57, 20);
            this.t11SmenaEnd.TabIndex = 23;
            this.t11SmenaEnd.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t11SmenaEnd.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // t11SmenaStart
            // 
            this.t11SmenaStart.EditValue = new System.DateTime(2012, 4, 26, 12, 0, 0, 0);
            this.t11SmenaStart.Location = new System.Drawing.Point(152, 25);
            this.t11SmenaStart.Name = "t11SmenaStart";
            this.t11SmenaStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t11SmenaStart.Properties.Mask.EditMask = "t";
            this.t11SmenaStart.Size = new System.Drawing.Size(57, 20);
            this.t11SmenaStart.TabIndex = 22;
            this.t11SmenaStart.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t11SmenaStart.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // labelControl3
            // 
            this.labelControl3.Location = new System.Drawing.Point(136, 28);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(5, 13);
            this.labelControl3.TabIndex = 20;
            this.labelControl3.Text = "с";
            // 
            // labelControl4
            // 
            this.labelControl4.Location = new System.Drawing.Point(213, 28);
            this.labelControl4.Name = "labelControl4";
            this.labelControl4.Size = new System.Drawing.Size(12, 13);
            this.labelControl4.TabIndex = 21;
            this.labelControl4.Text = "по";
            // 
            // labelControl5
            // 
            this.labelControl5.Location = new System.Drawing.Point(136, 173);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(5, 13);
            this.labelControl5.TabIndex = 20;
            this.labelControl5.Text = "с";
            // 
            // labelControl6
            // 
            this.labelControl6.Location = new System.Drawing.Point(213, 173);
            this.labelControl6.Name = "labelControl6";
            this.labelControl6.Size = new System.Drawing.Size(12, 13);
            this.labelControl6.TabIndex = 21;
            this.labelControl6.Text = "по";
            // 
            // t31SmenaStart
            // 
            this.t31SmenaStart.EditValue = new System.DateTime(2012, 4, 26, 12, 0, 0, 0);
            this.t31SmenaStart.Location = new System.Drawing.Point(152, 170);
            this.t31SmenaStart.Name = "t31SmenaStart";
            this.t31SmenaStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t31SmenaStart.Properties.Mask.EditMask = "t";
            this.t31SmenaStart.Size = new System.Drawing.Size(57, 20);
            this.t31SmenaStart.TabIndex = 22;
            this.t31SmenaStart.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t31SmenaStart.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // t31SmenaEnd
            // 
            this.t31SmenaEnd.EditValue = null;
            this.t31SmenaEnd.Location = new System.Drawing.Point(230, 170);
            this.t31SmenaEnd.Name = "t31SmenaEnd";
            this.t31SmenaEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t31SmenaEnd.Properties.Mask.EditMask = "t";
            this.t31SmenaEnd.Size = new System.Drawing.Size(57, 20);
            this.t31SmenaEnd.TabIndex = 23;
            this.t31SmenaEnd.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t31SmenaEnd.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // labelControl7
            // 
            this.labelControl7.Location = new System.Drawing.Point(136, 54);
            this.labelControl7.Name = "labelControl7";
            this.labelControl7.Size = new System.Drawing.Size(5, 13);
            this.labelControl7.TabIndex = 20;
            this.labelControl7.Text = "с";
            // 
            // labelControl8
            // 
            this.labelControl8.Location = new System.Drawing.Point(213, 54);
            this.labelControl8.Name = "labelControl8";
            this.labelControl8.Size = new System.Drawing.Size(12, 13);
            this.labelControl8.TabIndex = 21;
            this.labelControl8.Text = "по";
            // 
            // t12SmenaStart
            // 
            this.t12SmenaStart.EditValue = new System.DateTime(2012, 4, 26, 12, 0, 0, 0);
            this.t12SmenaStart.Location = new System.Drawing.Point(152, 51);
            this.t12SmenaStart.Name = "t12SmenaStart";
            this.t12SmenaStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t12SmenaStart.Properties.Mask.EditMask = "t";
            this.t12SmenaStart.Size = new System.Drawing.Size(57, 20);
            this.t12SmenaStart.TabIndex = 22;
            this.t12SmenaStart.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t12SmenaStart.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // t12SmenaEnd
            // 
            this.t12SmenaEnd.EditValue = null;
            this.t12SmenaEnd.Location = new System.Drawing.Point(230, 51);
            this.t12SmenaEnd.Name = "t12SmenaEnd";
            this.t12SmenaEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t12SmenaEnd.Properties.Mask.EditMask = "t";
            this.t12SmenaEnd.Size = new System.Drawing.Size(57, 20);
            this.t12SmenaEnd.TabIndex = 23;
            this.t12SmenaEnd.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t12SmenaEnd.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // labelControl11
            // 
            this.labelControl11.Location = new System.Drawing.Point(136, 128);
            this.labelControl11.Name = "labelControl11";
            this.labelControl11.Size = new System.Drawing.Size(5, 13);
            this.labelControl11.TabIndex = 20;
            this.labelControl11.Text = "с";
            // 
            // labelControl12
            // 
            this.labelControl12.Location = new System.Drawing.Point(213, 128);
            this.labelControl12.Name = "labelControl12";
            this.labelControl12.Size = new System.Drawing.Size(12, 13);
            this.labelControl12.TabIndex = 21;
            this.labelControl12.Text = "по";
            // 
            // t22SmenaStart
            // 
            this.t22SmenaStart.EditValue = new System.DateTime(2012, 4, 26, 12, 0, 0, 0);
            this.t22SmenaStart.Location = new System.Drawing.Point(152, 125);
            this.t22SmenaStart.Name = "t22SmenaStart";
            this.t22SmenaStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t22SmenaStart.Properties.Mask.EditMask = "t";
            this.t22SmenaStart.Size = new System.Drawing.Size(57, 20);
            this.t22SmenaStart.TabIndex = 22;
            this.t22SmenaStart.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t22SmenaStart.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // t22SmenaEnd
            // 
            this.t22SmenaEnd.EditValue = null;
            this.t22SmenaEnd.Location = new System.Drawing.Point(230, 125);
            this.t22SmenaEnd.Name = "t22SmenaEnd";
            this.t22SmenaEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t22SmenaEnd.Properties.Mask.EditMask = "t";
            this.t22SmenaEnd.Size = new System.Drawing.Size(57, 20);
            this.t22SmenaEnd.TabIndex = 23;
            this.t22SmenaEnd.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t22SmenaEnd.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // t21SmenaEnd
            // 
            this.t21SmenaEnd.EditValue = null;
            this.t21SmenaEnd.Location = new System.Drawing.Point(230, 100);
            this.t21SmenaEnd.Name = "t21SmenaEnd";
            this.t21SmenaEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t21SmenaEnd.Properties.Mask.EditMask = "t";
            this.t21SmenaEnd.Size = new System.Drawing.Size(57, 20);
            this.t21SmenaEnd.TabIndex = 27;
            this.t21SmenaEnd.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t21SmenaEnd.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // t21SmenaStart
            // 
            this.t21SmenaStart.EditValue = new System.DateTime(2012, 4, 26, 12, 0, 0, 0);
            this.t21SmenaStart.Location = new System.Drawing.Point(152, 100);
            this.t21SmenaStart.Name = "t21SmenaStart";
            this.t21SmenaStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t21SmenaStart.Properties.Mask.EditMask = "t";
            this.t21SmenaStart.Size = new System.Drawing.Size(57, 20);
            this.t21SmenaStart.TabIndex = 26;
            this.t21SmenaStart.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t21SmenaStart.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // labelControl10
            // 
            this.labelControl10.Location = new System.Drawing.Point(213, 103);
            this.labelControl10.Name = "labelControl10";
            this.labelControl10.Size = new System.Drawing.Size(12, 13);
            this.labelControl10.TabIndex = 25;
            this.labelControl10.Text = "по";
            // 
            // labelControl9
            // 
            this.labelControl9.Location = new System.Drawing.Point(136, 103);
            this.labelControl9.Name = "labelControl9";
            this.labelControl9.Size = new System.Drawing.Size(5, 13);
            this.labelControl9.TabIndex = 24;
            this.labelControl9.Text = "с";
            // 
            // labelControl13
            // 
            this.labelControl13.Location = new System.Drawing.Point(136, 197);
            this.labelControl13.Name = "labelControl13";
            this.labelControl13.Size = new System.Drawing.Size(5, 13);
            this.labelControl13.TabIndex = 20;
            this.labelControl13.Text = "с";
            // 
            // labelControl14
            // 
            this.labelControl14.Location = new System.Drawing.Point(213, 197);
            this.labelControl14.Name = "labelControl14";
            this.labelControl14.Size = new System.Drawing.Size(12, 13);
            this.labelControl14.TabIndex = 21;
            this.labelControl14.Text = "по";
            // 
            // t32SmenaStart
            // 
            this.t32SmenaStart.EditValue = new System.DateTime(2012, 4, 26, 12, 0, 0, 0);
            this.t32SmenaStart.Location = new System.Drawing.Point(152, 194);
            this.t32SmenaStart.Name = "t32SmenaStart";
            this.t32SmenaStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t32SmenaStart.Properties.Mask.EditMask = "t";
            this.t32SmenaStart.Size = new System.Drawing.Size(57, 20);
            this.t32SmenaStart.TabIndex = 22;
            this.t32SmenaStart.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t32SmenaStart.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // t32SmenaEnd
            // 
            this.t32SmenaEnd.EditValue = null;
            this.t32SmenaEnd.Location = new System.Drawing.Point(230, 194);
            this.t32SmenaEnd.Name = "t32SmenaEnd";
            this.t32SmenaEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.t32SmenaEnd.Properties.Mask.EditMask = "t";
            this.t32SmenaEnd.Size = new System.Drawing.Size(57, 20);
            this.t32SmenaEnd.TabIndex = 23;
            this.t32SmenaEnd.EditValueChanged += new System.EventHandler(this.t21SmenaStart_EditValueChanged);
            this.t32SmenaEnd.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.tNigthStart_EditValueChanging);
            // 
            // labelControl15
            // 
            this.labelControl15.Location = new System.Drawing.Point(155, 8);
            this.labelControl15.Name = "labelControl15";
            this.labelControl15.Size = new System.Drawing.Size(38, 13);
            this.labelControl15.TabIndex = 28;
            this.labelControl15.Text = "1 смена";
            // 
            // labelControl16
            // 
            this.labelControl16.Location = new System.Drawing.Point(155, 83);
            this.labelControl16.Name = "labelControl16";
            this.labelControl16.Size = new System.Drawing.Size(38, 13);
            this.labelControl16.TabIndex = 29;
            this.labelControl16.Text = "2 смена";
            // 
            // labelControl17
            // 
            this.labelControl17.Location = new System.Drawing.Point(155, 153);
            this.labelControl17.Name = "labelControl17";
            this.labelControl17.Size = new System.Drawing.Size(38, 13);
            this.labelControl17.TabIndex = 30;
            this.labelControl17.Text = "3 смена";
            // 
            // cbSmena1
            // 
            this.cbSmena1.Location = new System.Drawing.Point(104, 40);
            this.cbSmena1.Name = "cbSmena1";
            this.cbSmena1.Properties.Caption = "";
            this.cbSmena1.Size = new System.Drawing.Size(26, 19);
            this.cbSmena1.TabIndex = 31;
            this.cbSmena1.CheckedChanged += new System.EventHandler(this.cbSmena1_CheckedChanged);
            // 
            // cbSmena2
            // 
            this.cbSmena2.Location = new System.Drawing.Point(104, 112);
            this.cbSmena2.Name = "cbSmena2";
            this.cbSmena2.Properties.Caption = "";
            this.cbSmena2.Size = new System.Drawing.Size(26, 19);
            this.cbSmena2.TabIndex = 32;
            this.cbSmena2.CheckedChanged += new System.EventHandler(this.cbSmena2_CheckedChanged);
            // 
            // cbSmena3
            // 
            this.cbSmena3.Location = new System.Drawing.Point(104, 181);
            this.cbSmena3.Name = "cbSmena3";
            this.cbSmena3.Properties.Caption = "";
            this.cbSmena3.Size = new System.Drawing.Size(26, 19);
            this.cbSmena3.TabIndex = 33;
            this.cbSmena3.CheckedChanged += new System.EventHandler(this.cbSmena3_CheckedChanged);
            // 
            // cbHoliday
            // 
            this.cbHoliday.Location = new System.Drawing.Point(16, 6);
            this.cbHoliday.Name = "cbHoliday";
            this.cbHoliday.Properties.Caption = "Выходной";
            this.cbHoliday.Size = new System.Drawing.Size(82, 19);
            this.cbHoliday.TabIndex = 34;
            this.cbHoliday.CheckedChanged += new System.EventHandler(this.cbHoliday_CheckedChanged);
            // 
            // cbCelebration
            // 
            this.cbCelebration.Location = new System.Drawing.Point(16, 32);
            this.cbCelebration.Name = "cbCelebration";
            this.cbCelebration.Properties.Caption = "Праздник";
            this.cbCelebration.Size = new System.Drawing.Size(82, 19);
            this.cbCelebration.TabIndex = 35;
            this.cbCelebration.CheckedChanged += new System.EventHandler(this.cbCelebration_CheckedChanged);
            // 
            // labelControl18
            // 
            this.labelControl18.Location = new System.Drawing.Point(36, 83);
            this.labelControl18.Name = "labelControl18";
            this.labelControl18.Size = new System.Drawing.Size(25, 13);
            this.labelControl18.TabIndex = 21;
            this.labelControl18.Text = "Ночь";
            // 
            // simpleButton1
            // 
            this.simpleButton1.Location = new System.Drawing.Point(16, 192);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(75, 23);
            this.simpleButton1.TabIndex = 36;
            this.simpleButton1.Text = "Очистить";
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // cbProgul
            // 
            this.cbProgul.Location = new System.Drawing.Point(14, 53);
            this.cbProgul.Name = "cbProgul";
            this.cbProgul.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbProgul.Size = new System.Drawing.Size(81, 20);
            this.cbProgul.TabIndex = 6;
            this.cbProgul.SelectedIndexChanged += new System.EventHandler(this.cbProgul_SelectedIndexChanged);
            // 
            // WorkCalendarPropertiesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControl14);
            this.Controls.Add(this.simpleButton1);
            this.Controls.Add(this.cbCelebration);
            this.Controls.Add(this.cbHoliday);
            this.Controls.Add(this.cbSmena3);
            this.Controls.Add(this.cbSmena2);
            this.Controls.Add(this.cbSmena1);
            this.Controls.Add(this.labelControl17);
            this.Controls.Add(this.labelControl16);
            this.Controls.Add(this.labelControl15);
            this.Controls.Add(this.t21SmenaEnd);
            this.Controls.Add(this.t21SmenaStart);
            this.Controls.Add(this.labelControl10);
            this.Controls.Add(this.labelControl9);
            this.Controls.Add(this.t12SmenaEnd);
            this.Controls.Add(this.t22SmenaEnd);
            this.Controls.Add(this.t32SmenaEnd);
            this.Controls.Add(this.t31SmenaEnd);
            this.Controls.Add(this.t12SmenaStart);
            this.Controls.Add(this.t22SmenaStart);
            this.Controls.Add(this.t11SmenaEnd);
            this.Controls.Add(this.labelControl12);
            this.Controls.Add(this.t32SmenaStart);
            this.Controls.Add(this.labelControl8);
            this.Controls.Add(this.t31SmenaStart);
            this.Controls.Add(this.labelControl6);
            this.Controls.Add(this.labelControl11);
            this.Controls.Add(this.labelControl7);
            this.Controls.Add(this.labelControl13);
            this.Controls.Add(this.t11SmenaStart);
            this.Controls.Add(this.labelControl5);
            this.Controls.Add(this.labelControl4);
            this.Controls.Add(this.labelControl3);
            this.Controls.Add(this.labelControl18);
            this.Controls.Add(this.labelControl2);
            this.Controls.Add(this.labelControl1);
            this.Controls.Add(this.tNigthEnd);
            this.Controls.Add(this.tNigthStart);
            this.Controls.Add(this.cbProgul);
            this.Name = "WorkCalendarPropertiesControl";
            this.Size = new System.Drawing.Size(292, 238);
            ((System.ComponentModel.ISupportInitialize)(this.tNigthStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tNigthEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t11SmenaEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t11SmenaStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t31SmenaStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t31SmenaEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t12SmenaStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t12SmenaEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t22SmenaStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t22SmenaEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t21SmenaEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t21SmenaStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t32SmenaStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.t32SmenaEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSmena1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSmena2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbSmena3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbHoliday.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbCelebration.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbProgul.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Calculation.BaseControls.IxsafenComboBox cbProgul;
        private DevExpress.XtraEditors.TimeEdit tNigthStart;
        private DevExpress.XtraEditors.TimeEdit tNigthEnd;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.TimeEdit t11SmenaEnd;
        private DevExpress.XtraEditors.TimeEdit t11SmenaStart;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.TimeEdit t31SmenaStart;
        private DevExpress.XtraEditors.TimeEdit t31SmenaEnd;
        private DevExpress.XtraEditors.LabelControl labelControl7;
        private DevExpress.XtraEditors.LabelControl labelControl8;
        private DevExpress.XtraEditors.TimeEdit t12SmenaStart;
        private DevExpress.XtraEditors.TimeEdit t12SmenaEnd;
        private DevExpress.XtraEditors.LabelControl labelControl11;
        private DevExpress.XtraEditors.LabelControl labelControl12;
        private DevExpress.XtraEditors.TimeEdit t22SmenaStart;
        private DevExpress.XtraEditors.TimeEdit t22SmenaEnd;
        private DevExpress.XtraEditors.TimeEdit t21SmenaEnd;
        private DevExpress.XtraEditors.TimeEdit t21SmenaStart;
        private DevExpress.XtraEditors.LabelControl labelControl10;
        private DevExpress.XtraEditors.LabelControl labelControl9;
        private DevExpress.XtraEditors.LabelControl labelControl13;
        private DevExpress.XtraEditors.LabelControl labelControl14;
        private DevExpress.XtraEditors.TimeEdit t32SmenaStart;
        private DevExpress.XtraEditors.TimeEdit t32SmenaEnd;
        private DevExpress.XtraEditors.LabelControl labelControl15;
        private DevExpress.XtraEditors.LabelControl labelControl16;
        private DevExpress.XtraEditors.LabelControl labelControl17;
        private DevExpress.XtraEditors.CheckEdit cbSmena1;
        private DevExpress.XtraEditors.CheckEdit cbSmena2;
        private DevExpress.XtraEditors.CheckEdit cbSmena3;
        private DevExpress.XtraEditors.CheckEdit cbHoliday;
        private DevExpress.XtraEditors.CheckEdit cbCelebration;
        private DevExpress.XtraEditors.LabelControl labelControl18;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
    }
}
