using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
    public partial class DocumentUI : UserControl
    {
        private String value;
        private IWindowsFormsEditorService edSvc;
        private Document doc;
        private Form closingForm;

        public DocumentUI()
        {
            InitializeComponent();
            ParentChanged += new EventHandler(ScriptUI_ParentChanged);
        }

        void ScriptUI_ParentChanged(object sender, EventArgs e)
        {
            if (closingForm != null)
                closingForm.FormClosing -= new FormClosingEventHandler(ScriptUI_FormClosing);
            closingForm = Parent as Form;
            if (closingForm != null)
                closingForm.FormClosing+=new FormClosingEventHandler(ScriptUI_FormClosing);
                else
                {
                    
                }
        }

        void ScriptUI_FormClosing(object sender, FormClosingEventArgs e)
        {   
        }

        public DocumentUI(IWindowsFormsEditorService edSvc):this()
        {
            this.edSvc = edSvc;
        }

        public String Value
        {
            set
            {
                this.value = value;
            }
            get
            {
                return value;
            }
        }

        public Document Document
        {
            get
            {
                return doc;
            }
            set
            {
                doc = value;
            }
        }

        private void alnezaButton1_Click(object sender, EventArgs e)
        {
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }
    }
}
