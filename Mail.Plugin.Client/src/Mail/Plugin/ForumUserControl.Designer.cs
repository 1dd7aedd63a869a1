namespace Mail.Plugin
{
    internal partial class ForumUserControl
    {
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ForumUserControl
            // 
            this.Name = "ForumUserControl";
            this.Size = new System.Drawing.Size(572, 419);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
