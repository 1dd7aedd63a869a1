/*
 * Edits a task row through designer-placed controls, each bound to a row property by its PropName:
 * name, needed start time, period, time options, script name and CanUse. The only logic here is
 * the extra settings button, which looks up the task's script by name through ScriptManager and
 * runs that script's ShowOptions method.
 */
#region

using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using Calculation.Database.Service;
using Calculation.Configurator.Controls;

#endregion

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    [DesignTimeVisible(false)]
    [ToolboxItem(false)]
    public class TaskEditor : FormUserControl
    {
        private FormTextBox formTextBox1;
        private FormTextBox formTextBox2;
        private FormulaControlScript formulaControl2;
        private FormCheckBox formCheckBox1;
        private FormTextBox formTextBox4;
        private BaseControls.IxsafenButton AdditionalSettingsButton;
        private FormTimeOrSpin formTimeOrSpin1;
        private IContainer components = null;

        public TaskEditor()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the objects on to the base class without any other work.
        /// </summary>
        public virtual void SetObjects(DBObjectList objs)
        {
            base.SetObjects(objs);
        }

        /// <summary>
        /// Opens the options of the script named by the task. Nothing happens when the script name
        /// is empty, no script is found, or the script is not an IScript2.
        /// </summary>
        private void AdditionalSettingsButton_Click(object sender, EventArgs e)
        {
            TaskRow row = Row as TaskRow;
            if (row.ScriptName != "")
            {
                global::Interfaces.IScript2 script = ScriptManager.Instance.GetScriptByName(row.ScriptName, true) as global::Interfaces.IScript2;
                // Scripts without a "ShowOptions" method are skipped, so the button has no effect
                // for them.
                if (script != null && script.HasMethod("ShowOptions"))
                {
                    script.ExecuteMethod("ShowOptions");
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// formTextBox2 takes Task_Period as its PropName, and formTimeOrSpin1 takes it as its
        /// DopPropName, so both controls refer to the period property. The only event handler wired
        /// here is the settings button's Click.
        /// </summary>
        private void InitializeComponent()
        {
            this.formTextBox1 = new FormTextBox();
            this.formTextBox2 = new FormTextBox();
            this.formulaControl2 = new FormulaControlScript();
            this.formCheckBox1 = new FormCheckBox();
            this.formTextBox4 = new FormTextBox();
            this.AdditionalSettingsButton = new BaseControls.IxsafenButton();
            this.formTimeOrSpin1 = new FormTimeOrSpin();
            this.SuspendLayout();
            this.formTextBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox1.EnabledEditor = true;
            this.formTextBox1.Hidded = false;
            this.formTextBox1.Index = 0;
            this.formTextBox1.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox1.Location = new System.Drawing.Point(14, 14);
            this.formTextBox1.Name = "formTextBox1";
            this.formTextBox1.PropertyImage = null;
            this.formTextBox1.PropName = "Task_Name";
            this.formTextBox1.SetOnChange = false;
            this.formTextBox1.Size = new System.Drawing.Size(517, 40);
            this.formTextBox1.TabIndex = 0;
            this.formTextBox1.VisibleEditor = true;
            this.formTextBox2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox2.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox2.EnabledEditor = true;
            this.formTextBox2.Hidded = false;
            this.formTextBox2.Index = 0;
            this.formTextBox2.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox2.Location = new System.Drawing.Point(14, 119);
            this.formTextBox2.Name = "formTextBox2";
            this.formTextBox2.PropertyImage = null;
            this.formTextBox2.PropName = "Task_Period";
            this.formTextBox2.SetOnChange = false;
            this.formTextBox2.Size = new System.Drawing.Size(517, 40);
            this.formTextBox2.TabIndex = 1;
            this.formTextBox2.VisibleEditor = true;
            this.formulaControl2.Hidded = false;
            this.formulaControl2.Location = new System.Drawing.Point(14, 261);
            this.formulaControl2.MultiName = false;
            this.formulaControl2.Name = "formulaControl2";
            this.formulaControl2.PropName = "Task_ScriptName";
            this.formulaControl2.Size = new System.Drawing.Size(519, 44);
            this.formulaControl2.TabIndex = 14;
            this.formCheckBox1.BackColor = System.Drawing.Color.Transparent;
            this.formCheckBox1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formCheckBox1.ControlText = "CanUse";
            this.formCheckBox1.Hidded = false;
            this.formCheckBox1.Index = 0;
            this.formCheckBox1.Location = new System.Drawing.Point(14, 311);
            this.formCheckBox1.Name = "formCheckBox1";
            this.formCheckBox1.PropIndex = -1;
            this.formCheckBox1.PropName = "CanUse";
            this.formCheckBox1.Size = new System.Drawing.Size(517, 20);
            this.formCheckBox1.TabIndex = 15;
            this.formTextBox4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTextBox4.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox4.EnabledEditor = true;
            this.formTextBox4.Hidded = false;
            this.formTextBox4.Index = 0;
            this.formTextBox4.LabelPosition = LabelPositionEnum.Top;
            this.formTextBox4.Location = new System.Drawing.Point(14, 73);
            this.formTextBox4.Name = "formTextBox4";
            this.formTextBox4.PropertyImage = null;
            this.formTextBox4.PropName = "Task_NeedStartTime";
            this.formTextBox4.SetOnChange = false;
            this.formTextBox4.Size = new System.Drawing.Size(517, 40);
            this.formTextBox4.TabIndex = 1;
            this.formTextBox4.VisibleEditor = true;
            this.AdditionalSettingsButton.Location = new System.Drawing.Point(14, 338);
            this.AdditionalSettingsButton.Name = "AdditionalSettingsButton";
            this.AdditionalSettingsButton.Size = new System.Drawing.Size(517, 23);
            this.AdditionalSettingsButton.TabIndex = 16;
            this.AdditionalSettingsButton.Text = "Дополнительные настройки";
            this.AdditionalSettingsButton.Click += new EventHandler(this.AdditionalSettingsButton_Click);
            this.formTimeOrSpin1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.formTimeOrSpin1.BackColor = System.Drawing.Color.Transparent;
            this.formTimeOrSpin1.DopPropName = "Task_Period";
            this.formTimeOrSpin1.Hidded = false;
            this.formTimeOrSpin1.Index = 0;
            this.formTimeOrSpin1.LabelPosition = LabelPositionEnum.Top;
            this.formTimeOrSpin1.Location = new System.Drawing.Point(14, 169);
            this.formTimeOrSpin1.Name = "formTimeOrSpin1";
            this.formTimeOrSpin1.PropName = "TimeOptions";
            this.formTimeOrSpin1.Size = new System.Drawing.Size(519, 40);
            this.formTimeOrSpin1.TabIndex = 17;
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(235, 236, 239);
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.formTimeOrSpin1);
            this.Controls.Add(this.AdditionalSettingsButton);
            this.Controls.Add(this.formCheckBox1);
            this.Controls.Add(this.formulaControl2);
            this.Controls.Add(this.formTextBox4);
            this.Controls.Add(this.formTextBox2);
            this.Controls.Add(this.formTextBox1);
            this.MinimumDialogSize = new System.Drawing.Size(572, 379);
            this.Name = "TaskEditor";
            this.Size = new System.Drawing.Size(572, 379);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
