/*
 * Drop-down panel with a date-and-time picker. Value reads and writes the picker directly, and the
 * close button ends the editor service's drop-down.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Calculation.Database;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
    public partial class CreationTimeUI : UserControl
    {
        private IWindowsFormsEditorService edSvc;

        public CreationTimeUI()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Only this constructor sets edSvc. The parameterless one leaves it null, so the close
        /// button needs this overload.
        /// </summary>
        public CreationTimeUI(IWindowsFormsEditorService edSvc):this()
        {
            this.edSvc = edSvc;
        }
        public DateTime Value
        {
            get
            {
                return dateTimePicker.Value;
            }
            set
            {
                dateTimePicker.Value = value;
            }
        }

        private void alnezaButton1_Click(object sender, EventArgs e)
        {
            edSvc.CloseDropDown();
        }
        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }
    }
}
