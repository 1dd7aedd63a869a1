using Calculation.Controls.FormsDesigner.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Configurator.Controls;

namespace Calculation.Controls.FormsDesigner.SystemControls
{
    partial class CommandEditor
    {
        /// <summary> 
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.formTextBox1 = new FormTextBox();
            this.formTextBox2 = new FormTextBox();
            this.formTextBox4 = new FormTextBox();
            this.formTextBox5 = new FormTextBox();
            this.formTextBox6 = new FormTextBox();
            this.formTextBox7 = new FormTextBox();
            this.formTextBox9 = new FormTextBox();
            this.formTextBox10 = new FormTextBox();
            this.formTextBox11 = new FormTextBox();
            this.formTextBox12 = new FormTextBox();
            this.formTextBox15 = new FormTextBox();
            this.formulaControl2 = new FormulaControlScript();
            this.formCheckBox1 = new Controls.FormCheckBox();
            this.formCheckBox2 = new Controls.FormCheckBox();
            this.formCheckBox3 = new Controls.FormCheckBox();
            this.formCheckBox4 = new Controls.FormCheckBox();
            this.formTextBox3 = new FormTextBox();
            this.SuspendLayout();

            // 
            // formTextBox1
            // 
            this.formTextBox1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox1.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox1.Hidded = false;
            this.formTextBox1.Index = 0;
            this.formTextBox1.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox1.Location = new System.Drawing.Point(16, 14);
            this.formTextBox1.Name = "formTextBox1";
            this.formTextBox1.PropName = "Command_Name";
            this.formTextBox1.SetOnChange = false;
            this.formTextBox1.Size = new System.Drawing.Size(560, 20);
            this.formTextBox1.TabIndex = 0;
            // 
            // formTextBox2
            // 
            this.formTextBox2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox2.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox2.Hidded = false;
            this.formTextBox2.Index = 0;
            this.formTextBox2.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox2.Location = new System.Drawing.Point(16, 40);
            this.formTextBox2.Name = "formTextBox2";
            this.formTextBox2.PropName = "Command_Caption";
            this.formTextBox2.SetOnChange = false;
            this.formTextBox2.Size = new System.Drawing.Size(560, 20);
            this.formTextBox2.TabIndex = 1;
            // 
            // formTextBox4
            // 
            this.formTextBox4.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox4.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox4.Hidded = false;
            this.formTextBox4.Index = 0;
            this.formTextBox4.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox4.Location = new System.Drawing.Point(16, 118);
            this.formTextBox4.Name = "formTextBox4";
            this.formTextBox4.PropName = "Command_ToolBarBefore";
            this.formTextBox4.SetOnChange = false;
            this.formTextBox4.Size = new System.Drawing.Size(560, 20);
            this.formTextBox4.TabIndex = 5;
            // 
            // formTextBox5
            // 
            this.formTextBox5.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox5.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox5.Hidded = false;
            this.formTextBox5.Index = 0;
            this.formTextBox5.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox5.Location = new System.Drawing.Point(16, 92);
            this.formTextBox5.Name = "formTextBox5";
            this.formTextBox5.PropName = "Command_ToolBarIn";
            this.formTextBox5.SetOnChange = false;
            this.formTextBox5.Size = new System.Drawing.Size(560, 20);
            this.formTextBox5.TabIndex = 4;
            // 
            // formTextBox6
            // 
            this.formTextBox6.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox6.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox6.Hidded = false;
            this.formTextBox6.Index = 0;
            this.formTextBox6.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox6.Location = new System.Drawing.Point(16, 66);
            this.formTextBox6.Name = "formTextBox6";
            this.formTextBox6.PropName = "Command_ToolBar";
            this.formTextBox6.SetOnChange = false;
            this.formTextBox6.Size = new System.Drawing.Size(560, 20);
            this.formTextBox6.TabIndex = 3;
            // 
            // formTextBox7
            // 
            this.formTextBox7.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox7.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox7.Hidded = false;
            this.formTextBox7.Index = 0;
            this.formTextBox7.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox7.Location = new System.Drawing.Point(281, 250);
            this.formTextBox7.Name = "formTextBox7";
            this.formTextBox7.PropName = "HotKey";
            this.formTextBox7.SetOnChange = false;
            this.formTextBox7.Size = new System.Drawing.Size(295, 20);
            this.formTextBox7.TabIndex = 11;
            // 
            // formTextBox9
            // 
            this.formTextBox9.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox9.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox9.Hidded = false;
            this.formTextBox9.Index = 0;
            this.formTextBox9.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox9.Location = new System.Drawing.Point(16, 224);
            this.formTextBox9.Name = "formTextBox9";
            this.formTextBox9.PropName = "Command_ContextMenuBefore";
            this.formTextBox9.SetOnChange = false;
            this.formTextBox9.Size = new System.Drawing.Size(560, 20);
            this.formTextBox9.TabIndex = 9;
            // 
            // formTextBox10
            // 
            this.formTextBox10.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox10.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox10.Hidded = false;
            this.formTextBox10.Index = 0;
            this.formTextBox10.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox10.Location = new System.Drawing.Point(16, 199);
            this.formTextBox10.Name = "formTextBox10";
            this.formTextBox10.PropName = "Command_ContextMenuIn";
            this.formTextBox10.SetOnChange = false;
            this.formTextBox10.Size = new System.Drawing.Size(560, 20);
            this.formTextBox10.TabIndex = 8;
            // 
            // formTextBox11
            // 
            this.formTextBox11.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox11.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox11.Hidded = false;
            this.formTextBox11.Index = 0;
            this.formTextBox11.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox11.Location = new System.Drawing.Point(16, 173);
            this.formTextBox11.Name = "formTextBox11";
            this.formTextBox11.PropName = "Command_MainMenuBefore";
            this.formTextBox11.SetOnChange = false;
            this.formTextBox11.Size = new System.Drawing.Size(560, 20);
            this.formTextBox11.TabIndex = 7;
            // 
            // formTextBox12
            // 
            this.formTextBox12.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox12.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox12.Hidded = false;
            this.formTextBox12.Index = 0;
            this.formTextBox12.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox12.Location = new System.Drawing.Point(16, 147);
            this.formTextBox12.Name = "formTextBox12";
            this.formTextBox12.PropName = "Command_MainMenuIn";
            this.formTextBox12.SetOnChange = false;
            this.formTextBox12.Size = new System.Drawing.Size(560, 20);
            this.formTextBox12.TabIndex = 6;
            // 
            // formTextBox15
            // 
            this.formTextBox15.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right));
            this.formTextBox15.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox15.Hidded = false;
            this.formTextBox15.Index = 0;
            this.formTextBox15.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox15.Location = new System.Drawing.Point(16, 276);
            this.formTextBox15.Name = "formTextBox15";
            this.formTextBox15.PropName = "CommandImage";
            this.formTextBox15.SetOnChange = false;
            this.formTextBox15.Size = new System.Drawing.Size(560, 20);
            this.formTextBox15.TabIndex = 12;
            // 
            // formulaControl2
            // 
            this.formulaControl2.Hidded = false;
            this.formulaControl2.Location = new System.Drawing.Point(16, 302);
            this.formulaControl2.MultiName = false;
            this.formulaControl2.Name = "formulaControl2";
            this.formulaControl2.PropName = "Command_ManagerName";
            this.formulaControl2.Size = new System.Drawing.Size(560, 44);
            this.formulaControl2.TabIndex = 13;
            // 
            // formCheckBox1
            // 
            this.formCheckBox1.BackColor = System.Drawing.Color.Transparent;
            this.formCheckBox1.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formCheckBox1.ControlText = "Command_BeginGroup";
            this.formCheckBox1.Hidded = false;
            this.formCheckBox1.Index = 0;
            this.formCheckBox1.Location = new System.Drawing.Point(16, 352);
            this.formCheckBox1.Name = "formCheckBox1";
            this.formCheckBox1.PropIndex = -1;
            this.formCheckBox1.PropName = "Command_BeginGroup";
            this.formCheckBox1.Size = new System.Drawing.Size(259, 20);
            this.formCheckBox1.TabIndex = 14;
            // 
            // formCheckBox2
            // 
            this.formCheckBox2.BackColor = System.Drawing.Color.Transparent;
            this.formCheckBox2.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formCheckBox2.ControlText = "Command_CreateToolbar";
            this.formCheckBox2.Hidded = false;
            this.formCheckBox2.Index = 0;
            this.formCheckBox2.Location = new System.Drawing.Point(281, 352);
            this.formCheckBox2.Name = "formCheckBox2";
            this.formCheckBox2.PropIndex = -1;
            this.formCheckBox2.PropName = "Command_CreateToolbar";
            this.formCheckBox2.Size = new System.Drawing.Size(253, 20);
            this.formCheckBox2.TabIndex = 15;
            // 
            // formCheckBox3
            // 
            this.formCheckBox3.BackColor = System.Drawing.Color.Transparent;
            this.formCheckBox3.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formCheckBox3.ControlText = "Command_CreateMainMenu";
            this.formCheckBox3.Hidded = false;
            this.formCheckBox3.Index = 0;
            this.formCheckBox3.Location = new System.Drawing.Point(16, 378);
            this.formCheckBox3.Name = "formCheckBox3";
            this.formCheckBox3.PropIndex = -1;
            this.formCheckBox3.PropName = "Command_CreateMainMenu";
            this.formCheckBox3.Size = new System.Drawing.Size(259, 20);
            this.formCheckBox3.TabIndex = 14;
            // 
            // formCheckBox4
            // 
            this.formCheckBox4.BackColor = System.Drawing.Color.Transparent;
            this.formCheckBox4.ControlFont = new System.Drawing.Font("Tahoma", 8.25F);
            this.formCheckBox4.ControlText = "Command_CreateContextMenu";
            this.formCheckBox4.Hidded = false;
            this.formCheckBox4.Index = 0;
            this.formCheckBox4.Location = new System.Drawing.Point(281, 378);
            this.formCheckBox4.Name = "formCheckBox4";
            this.formCheckBox4.PropIndex = -1;
            this.formCheckBox4.PropName = "Command_CreateContextMenu";
            this.formCheckBox4.Size = new System.Drawing.Size(253, 20);
            this.formCheckBox4.TabIndex = 15;
            // 
            // formTextBox3
            // 
            this.formTextBox3.BackColor = System.Drawing.Color.Transparent;
            this.formTextBox3.Hidded = false;
            this.formTextBox3.Index = 0;
            this.formTextBox3.LabelPosition = LabelPositionEnum.Left;
            this.formTextBox3.Location = new System.Drawing.Point(16, 250);
            this.formTextBox3.Name = "formTextBox3";
            this.formTextBox3.PropName = "Command_Index";
            this.formTextBox3.SetOnChange = false;
            this.formTextBox3.Size = new System.Drawing.Size(259, 20);
            this.formTextBox3.TabIndex = 11;
            // 
            // CommandEditor
            // 
            this.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.formCheckBox4);
            this.Controls.Add(this.formCheckBox2);
            this.Controls.Add(this.formCheckBox3);
            this.Controls.Add(this.formCheckBox1);
            this.Controls.Add(this.formulaControl2);
            this.Controls.Add(this.formTextBox15);
            this.Controls.Add(this.formTextBox3);
            this.Controls.Add(this.formTextBox7);
            this.Controls.Add(this.formTextBox9);
            this.Controls.Add(this.formTextBox10);
            this.Controls.Add(this.formTextBox11);
            this.Controls.Add(this.formTextBox12);
            this.Controls.Add(this.formTextBox4);
            this.Controls.Add(this.formTextBox5);
            this.Controls.Add(this.formTextBox6);
            this.Controls.Add(this.formTextBox2);
            this.Controls.Add(this.formTextBox1);
            this.MinimumDialogSize = new System.Drawing.Size(589, 416);
            this.Name = "CommandEditor";
            this.Size = new System.Drawing.Size(589, 416);
            this.ResumeLayout(false);

        }

        #endregion
        private FormTextBox formTextBox1;
        private FormTextBox formTextBox2;
        private FormTextBox formTextBox4;
        private FormTextBox formTextBox5;
        private FormTextBox formTextBox6;
        private FormTextBox formTextBox7;
        private FormTextBox formTextBox9;
        private FormTextBox formTextBox10;
        private FormTextBox formTextBox11;
        private FormTextBox formTextBox12;
        private FormTextBox formTextBox15;
        private FormulaControlScript formulaControl2;
        private Controls.FormCheckBox formCheckBox1;
        private Controls.FormCheckBox formCheckBox2;
        private Controls.FormCheckBox formCheckBox3;
        private Controls.FormCheckBox formCheckBox4;
        private FormTextBox formTextBox3;

    }
}
