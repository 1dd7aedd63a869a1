namespace Calculation.Controls.FormsDesigner.Controls
{
    partial class FormObjectControl
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            founded = null;            
            objects = null;
            obj = null;
            pd = null;
            context = null;
            if (multivalueEditorControl!=null) multivalueEditorControl.Dispose();
            if (popupContainerControl != null) popupContainerControl.Dispose();
            if (selectvalueEditorControl != null)selectvalueEditorControl.Dispose();
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormObjectControl));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject6 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject8 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject10 = new DevExpress.Utils.SerializableAppearanceObject();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ixsafenTextBox1 = new DevExpress.XtraEditors.PopupContainerEdit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenTextBox1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(20, 20);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // ixsafenTextBox1
            // 
            this.ixsafenTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ixsafenTextBox1.Location = new System.Drawing.Point(20, 0);
            this.ixsafenTextBox1.Margin = new System.Windows.Forms.Padding(0);
            this.ixsafenTextBox1.Name = "ixsafenTextBox1";
            this.ixsafenTextBox1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", "card", null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons1"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject4, "", "new", null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons2"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject6, "", "add", null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("ixsafenTextBox1.Properties.Buttons3"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject8, "", "delete", null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "12", -1, false, true, true, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject10, "", "count", null, true)});
            this.ixsafenTextBox1.Properties.CloseOnLostFocus = false;
            this.ixsafenTextBox1.Properties.CloseOnOuterMouseClick = false;
            this.ixsafenTextBox1.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
            this.ixsafenTextBox1.Size = new System.Drawing.Size(319, 20);
            this.ixsafenTextBox1.TabIndex = 3;
            this.ixsafenTextBox1.QueryResultValue += new DevExpress.XtraEditors.Controls.QueryResultValueEventHandler(this.ixsafenTextBox1_QueryResultValue);
            this.ixsafenTextBox1.QueryDisplayText += new DevExpress.XtraEditors.Controls.QueryDisplayTextEventHandler(this.ixsafenTextBox1_QueryDisplayText);
            this.ixsafenTextBox1.QueryCloseUp += new System.ComponentModel.CancelEventHandler(this.ixsafenTextBox1_QueryCloseUp);
            this.ixsafenTextBox1.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.ixsafenTextBox1_QueryPopUp);
            this.ixsafenTextBox1.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ixsafenTextBox1_ButtonClick);
            this.ixsafenTextBox1.EditValueChanged += new System.EventHandler(this.ixsafenTextBox1_TextChanged);
            this.ixsafenTextBox1.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.ixsafenTextBox1_EditValueChanging);
            this.ixsafenTextBox1.QueryProcessKey += new DevExpress.XtraEditors.Controls.QueryProcessKeyEventHandler(this.ixsafenTextBox1_QueryProcessKey);
            this.ixsafenTextBox1.SizeChanged += new System.EventHandler(this.ixsafenTextBox1_SizeChanged);
            this.ixsafenTextBox1.DoubleClick += new System.EventHandler(this.ixsafenTextBox1_DoubleClick);
            this.ixsafenTextBox1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.ixsafenTextBox1_MouseDoubleClick);
            this.ixsafenTextBox1.Validated += new System.EventHandler(this.ixsafenTextBox1_Validated);
            // 
            // FormObjectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.ixsafenTextBox1);
            this.Controls.Add(this.pictureBox1);
            this.Name = "FormObjectControl";
            this.Size = new System.Drawing.Size(339, 20);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ixsafenTextBox1.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        private DevExpress.XtraEditors.PopupContainerEdit ixsafenTextBox1;


    }
}
