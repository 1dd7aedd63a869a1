/*
 * Builds a document-docked window that hosts the form FormManager returns for the name
 * "TasksForm", filled to the window's whole area. Execute creates the window for the main form and
 * adds it as a document through API.AddDocument. The command overrides only forward to the base
 * class.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Calculation.Database;
using Calculation.Controls;
using Service;
using Calculation.Interfaces;
using DevExpress.XtraBars;

namespace Calculation.Forms
{
    //!	Фоновые процесы
	public class TaskManagerForm : IxsafenToolWindow
	{
        private System.ComponentModel.IContainer components = null;

		#region .ctor
        public TaskManagerForm(BaseForm form)
            : base(form)
		{
			InitializeComponent();
			DockableAreas = DockAreas.Document;
		    
            // In the designer the icon and the hosted form are skipped, leaving an empty window.
            if (!DesignMode)
			{
                // The resource name must match an embedded resource in the assembly of this type.
                Bitmap bmp = ImageHelper.LoadImage(this.GetType(), "Calculation.Resources.Task-Search16.png");
                Image = bmp;

                var childForm = FormManager.Instance.GetFormByName("TasksForm");
                // If no form has that name, the window stays empty and no error is raised.
                if (childForm != null)
                {
                    // Filling the parent makes the hosted form resize with this window.
                    childForm.Dock = System.Windows.Forms.DockStyle.Fill;
                    Controls.Add(childForm);
                }
            }
        }

        #endregion .ctor

        public static void Execute()
        {
            API.AddDocument(new TaskManagerForm(ServiceManager.Instance.MainForm));
        }

        protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged (e);
        }

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
        }

		public void UpdateForm()
		{ }

        /// <summary>
        /// The body is empty and does not call the base, so nothing from the builder is applied.
        /// </summary>
        public override void LoadConfiguration(Calculation.Controls.PersistStringBuilder builder)
        {
        }

        private void bClear_Click(object sender, EventArgs e)
        {

        }

        private void tOpen_Click(object sender, EventArgs e)
        {

        }

        public override bool Execute(ICommand sender)
        {
            return base.Execute(sender);
        }

        public override bool Status(ICommand sender)
        {
            return base.Status(sender);
        }

        private void bImport_ItemClick(object sender, ItemClickEventArgs e)
        {

        }

        private void barManager1_ItemClick(object sender, ItemClickEventArgs e)
        {

        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // TaskManagerForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "TaskManagerForm";
            this.Size = new System.Drawing.Size(290, 285);
            this.TabText = "Менеджер задач";
            this.Text = "Менеджер задач";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        /// <summary>
        /// Releases components when disposing, then lets the base class dispose everything else.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
    }
}
