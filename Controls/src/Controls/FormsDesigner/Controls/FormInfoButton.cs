/*
 * Holds a help text in RTF and a button whose click opens that text in a read-only editor dialog
 * titled for help.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Calculation.BaseControls;
using Calculation.Controls.FormsDesigner.Controls.Converters;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormInfoButton), "ToolBox.about.png")]
    public partial class FormInfoButton : Component, DevExpress.Utils.Controls.IXtraResizableControl
    {
        /// <summary>
        /// Starts as an empty string, so ShowHelp never passes null to the editor's Rtf.
        /// </summary>
        private string info = "";

        private void ixsafenButton1_Click(object sender, EventArgs e)
        {
            ShowHelp();
        }

        /// <summary>
        /// Shows the editor modally and disposes it once the dialog returns, so nothing of the
        /// editor outlives the call.
        /// </summary>
        public void ShowHelp()
        {
            RictTextEditor editor = new RictTextEditor();
            editor.Rtf = Info;
            editor.ReadOnlyMode = true;
            editor.AskSave = false;
            editor.Text = "Помощь";
            editor.ShowDialog();
            editor.Dispose();
        }

        /// <summary>
        /// Edited in the designer through ConfigInfoEditor and ConfigInfoConverter; ShowHelp loads the
        /// stored string as RTF.
        /// </summary>
        [DisplayName("Текст справки")]
        [Category("Данные")]
        [Editor(typeof(Calculation.Controls.Converters.ConfigInfoEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter("Calculation.Database.Service.ConfigInfoConverter, Database")]
        public string Info
        {
            get { return info; }
            set { info = value; }
        }
    }
}
