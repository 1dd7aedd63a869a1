namespace Proizvodstvo.Plugin.Client.Controls
{
    partial class OperSelector
    {
        /// <summary> 
        /// Required designer variable.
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
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperSelector));
            this.wizardControl1 = new Calculation.BaseControls.WizardControl();
            this.intermediateStep2 = new Calculation.BaseControls.IntermediateStep();
            this.intermediateStep3 = new Calculation.BaseControls.IntermediateStep();
            this.SuspendLayout();
            // 
            // wizardControl1
            // 
            this.wizardControl1.BackButtonEnabled = false;
            this.wizardControl1.BackButtonVisible = true;
            this.wizardControl1.CancelButtonEnabled = true;
            this.wizardControl1.CancelButtonVisible = true;
            this.wizardControl1.EulaButtonEnabled = true;
            this.wizardControl1.EulaButtonText = "eula";
            this.wizardControl1.EulaButtonVisible = true;
            this.wizardControl1.HelpButtonEnabled = true;
            this.wizardControl1.HelpButtonVisible = true;
            this.wizardControl1.Location = new System.Drawing.Point(96, 111);
            this.wizardControl1.Name = "wizardControl1";
            this.wizardControl1.NextButtonEnabled = true;
            this.wizardControl1.NextButtonVisible = true;
            this.wizardControl1.Size = new System.Drawing.Size(562, 385);
            this.wizardControl1.WizardSteps.AddRange(new Calculation.BaseControls.WizardStep[] {
                this.intermediateStep2,
                this.intermediateStep3});
            // 
            // intermediateStep2
            // 
            this.intermediateStep2.BindingImage = null;
            this.intermediateStep2.ForeColor = System.Drawing.SystemColors.ControlText;
            this.intermediateStep2.HeaderPair = ((Calculation.BaseControls.ColorPair)(resources.GetObject("intermediateStep2.HeaderPair")));
            this.intermediateStep2.Name = "intermediateStep2";
            // 
            // intermediateStep3
            // 
            this.intermediateStep3.BindingImage = null;
            this.intermediateStep3.ForeColor = System.Drawing.SystemColors.ControlText;
            this.intermediateStep3.HeaderPair = ((Calculation.BaseControls.ColorPair)(resources.GetObject("intermediateStep3.HeaderPair")));
            this.intermediateStep3.Name = "intermediateStep3";
            // 
            // OperSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(728, 508);
            this.Controls.Add(this.wizardControl1);
            this.Name = "OperSelector";
            this.Text = "OperSelector";
            this.ResumeLayout(false);

        }

        #endregion

        private Calculation.BaseControls.WizardControl wizardControl1;
        private Calculation.BaseControls.IntermediateStep intermediateStep2;
        private Calculation.BaseControls.IntermediateStep intermediateStep3;
    }
}
