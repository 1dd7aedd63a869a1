/*
 * Adapts a FormTextBox to the editor-service interface that UI type editors call. Drop-down open
 * and close requests are passed straight to the text box, and modal dialogs are refused.
 */
using System;
using System.Windows.Forms.Design;
using System.Windows.Forms;

namespace Calculation.Controls.FormsDesigner.Controls {
    public class FormTextBoxEditorService : IWindowsFormsEditorService {
        private FormTextBox textBox;

        public FormTextBoxEditorService(FormTextBox control)
        {
            textBox = control;
        }

        public void CloseDropDown()
        {
            textBox.CloseDropDown();   
        }

        public void DropDownControl(Control control)
        {
            textBox.DropDownControl(control);
        }

        public DialogResult ShowDialog(Form dialog)
        {
            // Any editor that asks for a modal dialog gets NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
