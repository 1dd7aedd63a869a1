/*
 * Shows a caption label above a multi-line text editor and exposes the editor's whole text through
 * Value. Every TextChanged of the editor is forwarded as this control's Changed event, so owners
 * can react to edits without touching the editor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Calculation.BaseControls;


using DevExpress.XtraEditors.Filtering;
namespace Calculation.Configurator.Controls
{
    public partial class StringsList : ExtUserControl
    {
        public StringsList()
        {
            InitializeComponent();

           
        }

        /// <summary>
        /// Write-only; the value goes straight into the label above the editor.
        /// </summary>
        [DisplayName("Название")]
        [Category("Данные")]
        public string Caption
        {
            set
            {
                ixsafenLabel1.Text = value;
            }
        }

        public string Value
        {
            get
            {
                return ixsafenMemoEdit1.Text;
            }
            set
            {
                ixsafenMemoEdit1.Text = value;
            }
        }
        public event EventHandler Changed;
        public void OnChanged()
        {
            if (Changed != null)
                Changed.Invoke(this, EventArgs.Empty);
        }

       
        /// <summary>
        /// Forwards the editor's TextChanged to Changed.
        /// </summary>
        private void ixsafenMemoEdit1_TextChanged_1(object sender, EventArgs e)
        {
            OnChanged();
        }

    }
}
