using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Calculation.Controls;
using Calculation.Database;

namespace SampleDesignerApplication
{
    /// <summary>
    /// Editor window of a data form: shows the form's C# script (ScriptBody, UTF-16) on its script
    /// page and writes it back to the form when saved.
    /// </summary>
    public class DesignerMainForm : IxsafenToolWindow
    {
        private DataForm dataForm;
        private bool changed;
        private TextBox scriptBox;

        public DesignerMainForm(BaseForm form)
            : base(form)
        {
            scriptBox = new TextBox();
            scriptBox.Multiline = true;
            scriptBox.AcceptsTab = true;
            scriptBox.WordWrap = false;
            scriptBox.ScrollBars = ScrollBars.Both;
            scriptBox.Font = new Font(FontFamily.GenericMonospace, 9f);
            scriptBox.Dock = DockStyle.Fill;
            scriptBox.TextChanged += new EventHandler(scriptBox_TextChanged);
            Controls.Add(scriptBox);
            scriptBox.BringToFront();
        }

        void scriptBox_TextChanged(object sender, EventArgs e)
        {
            changed = true;
        }

        public DataForm DataForm
        {
            get { return dataForm; }
        }

        public bool Changed
        {
            get { return changed; }
            set { changed = value; }
        }

        public string ScriptText
        {
            get { return scriptBox.Text; }
            set { scriptBox.Text = value; }
        }

        /// <summary>
        /// Loads the form's script; the window has the script page only, so designPage changes
        /// nothing.
        /// </summary>
        public void LoadFormDesigner(DataForm form, bool edit, bool designPage)
        {
            dataForm = form;
            Text = form.Name;
            ScriptText = form.ScriptBody != null && form.ScriptBody.Length != 0 ? Encoding.Unicode.GetString(form.ScriptBody) : string.Empty;
            scriptBox.ReadOnly = !edit;
            changed = false;
        }

        /// <summary>
        /// Writes the script back to the form, checking it out and in again when it was not
        /// checked out already.
        /// </summary>
        public void SaveForm()
        {
            bool ochin = dataForm.CheckOut();
            dataForm.ScriptBody = Encoding.Unicode.GetBytes(ScriptText);
            dataForm.Save(false);
            if (ochin) dataForm.CheckIn(true);
            changed = false;
        }

        public void ActiateScriptPage()
        {
            Activate();
            scriptBox.Focus();
        }

        /// <summary>
        /// Puts the caret on the line that declares the method.
        /// </summary>
        public void ShowScript(string methodName)
        {
            ActiateScriptPage();
            int index = scriptBox.Text.IndexOf(" " + methodName + "(", StringComparison.Ordinal);
            if (index < 0) return;
            int lineStart = scriptBox.Text.LastIndexOf('\n', index) + 1;
            scriptBox.Select(lineStart, 0);
            scriptBox.ScrollToCaret();
        }
    }
}
