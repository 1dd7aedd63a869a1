/*
 * Shows a modal dialog for editing a ConfigureZakazSettings object through controls bound to its
 * properties by name, returning that object on OK and null otherwise. Each Execute overload builds
 * the form, sets ShowKolvo, shows it and disposes it; one edits the caller's object, the other a
 * new default one. The constructor binds all five property controls before deciding visibility.
 */
using BaseControls;
using System.Windows.Forms;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// Dialog that binds each property control to one ConfigureZakazSettings object; edits go
    /// straight into that object.
    /// </summary>
    public class ConfigureZakazSettingsForm : IxsafenForm
    {
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox1;
        /// <summary>
        /// Bound to RecreatePartiasKolvo and kept hidden.
        /// </summary>
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox2;
        private Calculation.BaseControls.OKCancelBar okCancelBar1;
        /// <summary>
        /// Bound to Kolvo; its Visible flag follows showKolvo.
        /// </summary>
        private Calculation.BaseControls.PropertyTextBox propertyTextBox1;
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox3;
        /// <summary>
        /// Bound to ShowMessages, the one checkbox the constructor leaves visible.
        /// </summary>
        private Calculation.BaseControls.PropertyCheckBox propertyCheckBox4;
        /// <summary>
        /// Backing field for ShowKolvo; it stays false until the property is set, so the Kolvo box
        /// starts hidden.
        /// </summary>
        private bool showKolvo = false;
        /// <summary>
        /// Nothing in this class assigns it, so the null check in Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Форма редактирования заказа
        /// </summary>
        public ConfigureZakazSettingsForm(ConfigureZakazSettings res)
        {
            // Must come first: it creates the control fields that SetObject is called on.
            InitializeComponent();

            // Each control reads and writes the property named by its PropName on res.
            propertyCheckBox1.SetObject(res);
            propertyCheckBox2.SetObject(res);
            propertyCheckBox3.SetObject(res);
            propertyCheckBox4.SetObject(res);

            propertyTextBox1.Visible = showKolvo;
            propertyTextBox1.SetObject(res);
            // These debug-mode settings are overwritten a few lines below, so checkboxes 1 and 3
            // always end up hidden.
            propertyCheckBox1.Visible = Calculation.Service.Options.Instance.ViewOptions.DebugMode;
            propertyCheckBox3.Visible = Calculation.Service.Options.Instance.ViewOptions.DebugMode;

            
            // After this only the ShowMessages checkbox and, when ShowKolvo is set, the Kolvo box
            // remain visible.
            propertyCheckBox1.Visible = false;
            propertyCheckBox2.Visible = false;
            propertyCheckBox3.Visible = false;
        }

        public bool ShowKolvo
        {
            get
            {
                return showKolvo;
            }
            set
            {
                showKolvo = value;
                // Visibility of the Kolvo box follows the property, so setting it after
                // construction still takes effect.
                propertyTextBox1.Visible = showKolvo;
            }
        }

        /// <summary>
        /// Форма редактирования заказа
        /// </summary>
        public static ConfigureZakazSettings Execute(ConfigureZakazSettings res, bool showKolvo = false)
        {
            using (ConfigureZakazSettingsForm fr = new ConfigureZakazSettingsForm(res))
            {
                // Set after construction, through the property, so the setter updates the Kolvo
                // box's visibility.
                fr.ShowKolvo = showKolvo;

                // ShowDialog blocks until the form closes; the form is disposed on leaving this block.
                if (fr.ShowDialog() == DialogResult.OK)
                {
                    // Returns the caller's own instance, not a copy.
                    return res;
                }
                else
                    return null;
            }

        }

        /// <summary>
        /// Форма редактирования заказа
        /// </summary>
        public static ConfigureZakazSettings Execute(bool showKolvo = false)
        {
            // Starts from a default-constructed settings object, so the controls open on its
            // default values.
            ConfigureZakazSettings res = new ConfigureZakazSettings();
            using (ConfigureZakazSettingsForm fr = new ConfigureZakazSettingsForm(res))
            {
                fr.ShowKolvo = showKolvo;

                if (fr.ShowDialog() == DialogResult.OK)
                {
                    return res;
                }
                else
                    return null;
            }

        }

        /// <summary>
        /// Disposes components only when called with disposing true, not from a finalizer, then
        /// defers to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.propertyCheckBox1 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox2 = new Calculation.BaseControls.PropertyCheckBox();
            this.okCancelBar1 = new Calculation.BaseControls.OKCancelBar();
            this.propertyTextBox1 = new Calculation.BaseControls.PropertyTextBox();
            this.propertyCheckBox3 = new Calculation.BaseControls.PropertyCheckBox();
            this.propertyCheckBox4 = new Calculation.BaseControls.PropertyCheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox3.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox4.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // propertyCheckBox1
            // 
            this.propertyCheckBox1.Location = new System.Drawing.Point(0, 12);
            this.propertyCheckBox1.Name = "propertyCheckBox1";
            this.propertyCheckBox1.PropCaption = null;
            this.propertyCheckBox1.Properties.Caption = "propertyCheckBox1";
            this.propertyCheckBox1.PropName = "RecreatePartias";
            this.propertyCheckBox1.Size = new System.Drawing.Size(315, 19);
            this.propertyCheckBox1.TabIndex = 0;
            this.propertyCheckBox1.Visible = false;
            // 
            // propertyCheckBox2
            // 
            this.propertyCheckBox2.Location = new System.Drawing.Point(71, 12);
            this.propertyCheckBox2.Name = "propertyCheckBox2";
            this.propertyCheckBox2.PropCaption = null;
            this.propertyCheckBox2.Properties.Caption = "propertyCheckBox2";
            this.propertyCheckBox2.PropName = "RecreatePartiasKolvo";
            this.propertyCheckBox2.Size = new System.Drawing.Size(313, 19);
            this.propertyCheckBox2.TabIndex = 1;
            this.propertyCheckBox2.Visible = false;
            // 
            // okCancelBar1
            // 
            this.okCancelBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.okCancelBar1.Location = new System.Drawing.Point(0, 75);
            this.okCancelBar1.Name = "okCancelBar1";
            this.okCancelBar1.SetDefaultButtons = true;
            this.okCancelBar1.ShowAdd = false;
            this.okCancelBar1.ShowApply = false;
            this.okCancelBar1.Size = new System.Drawing.Size(375, 49);
            this.okCancelBar1.TabIndex = 2;
            this.okCancelBar1.YPos = -1;
            // 
            // propertyTextBox1
            // 
            this.propertyTextBox1.LabelPosition = Calculation.BaseControls.PropertyTextBox.LabelPositionEnum.Left;
            this.propertyTextBox1.Location = new System.Drawing.Point(12, 62);
            this.propertyTextBox1.Name = "propertyTextBox1";
            this.propertyTextBox1.PropName = "Kolvo";
            this.propertyTextBox1.Size = new System.Drawing.Size(250, 20);
            this.propertyTextBox1.TabIndex = 4;

            this.propertyCheckBox3.Location = new System.Drawing.Point(71, 2);
            this.propertyCheckBox3.Name = "propertyCheckBox3";
            this.propertyCheckBox3.PropCaption = null;
            this.propertyCheckBox3.Properties.Caption = "propertyCheckBox3";
            this.propertyCheckBox3.PropName = "OnePartiaZakaz";
            this.propertyCheckBox3.Size = new System.Drawing.Size(313, 19);
            this.propertyCheckBox3.TabIndex = 5;
            this.propertyCheckBox3.Visible = false;

            this.propertyCheckBox4.Location = new System.Drawing.Point(12, 37);
            this.propertyCheckBox4.Name = "propertyCheckBox4";
            this.propertyCheckBox4.PropCaption = null;
            this.propertyCheckBox4.Properties.Caption = "propertyCheckBox4";
            this.propertyCheckBox4.PropName = "ShowMessages";
            this.propertyCheckBox4.Size = new System.Drawing.Size(313, 19);
            this.propertyCheckBox4.TabIndex = 6;
            // 
            // ConfigureZakazSettingsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(375, 124);
            this.Controls.Add(this.propertyCheckBox4);
            this.Controls.Add(this.propertyCheckBox3); 
            this.Controls.Add(this.propertyTextBox1);
            this.Controls.Add(this.okCancelBar1);
            this.Controls.Add(this.propertyCheckBox2);
            this.Controls.Add(this.propertyCheckBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "ConfigureZakazSettingsForm";
            this.Text = "Настройки формирования заказа";
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox3.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.propertyCheckBox4.Properties)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
