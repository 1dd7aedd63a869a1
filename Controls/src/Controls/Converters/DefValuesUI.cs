/*
 * Memo-box panel for DefValuesEditor. Value passes text through ToEditor on the way in and
 * FromEditor on the way out. The close button ends the drop-down through the editor service given
 * to the second constructor.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Calculation.Database;

namespace Calculation.Controls.Converters
{
    public partial class DefValuesUI : UserControl
    {
        private IWindowsFormsEditorService edSvc;
       

        public DefValuesUI()
        {
            InitializeComponent();
           
            alnezaTextBox1.Focus();

            ParentChanged += new EventHandler(ScriptUI_ParentChanged);
        }

        void ScriptUI_ParentChanged(object sender, EventArgs e)
        {
        }

        public DefValuesUI(IWindowsFormsEditorService edSvc):this()
        {
            this.edSvc = edSvc;
        }

        public String Value
        {
            get
            {
                return FromEditor(alnezaTextBox1.Text);
            }
            set
            {
                alnezaTextBox1.Text = ToEditor(value);
            }
        }

        private void alnezaButton1_Click(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }

        #region Классовые методы для версионного обмена
        /// <summary>
        /// Both conversions return their input unchanged, so Value round-trips text exactly.
        /// Changing the stored or displayed form means changing these two together.
        /// </summary>
        public static string ToEditor(string s)
        {
            return s;
        }
        public static string FromEditor(string s)
        {
            return s;
        }
        #endregion
        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }
    }
}
