/*
 * Shows a small fixed find window whose search is done by an assigned FindReplaceManager. The
 * button, and Enter through AcceptButton, call FindNext, which passes the text and case option to
 * the manager, reports a miss in the label and reloads the dropdown from the manager's find
 * history.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Reports.Plugin.QuadeDor.Viewer
{
    /// <summary>
    /// The viewer's find window: a text box and a button that selects the next item holding the text.
    /// </summary>
    public class FindForm : Form
    {
        private ComboBox cbFind = new ComboBox();
        private CheckBox cbMatchCase = new CheckBox();
        private Button btnFind = new Button();
        private Label lResult = new Label();

        public FindForm()
        {
            Text = "Поиск";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(320, 90);
            cbFind.SetBounds(8, 8, 220, 21);
            btnFind.SetBounds(236, 7, 76, 23);
            btnFind.Text = "Найти далее";
            cbMatchCase.SetBounds(8, 36, 220, 20);
            cbMatchCase.Text = "Учитывать регистр";
            lResult.SetBounds(8, 62, 300, 20);
            btnFind.Click += delegate { FindNext(); };
            Controls.AddRange(new Control[] { cbFind, btnFind, cbMatchCase, lResult });
            AcceptButton = btnFind;
        }

        public FindReplaceManager FindReplaceManager { get; set; }

        public string FindWhat
        {
            get { return cbFind.Text; }
            set { cbFind.Text = value; }
        }

        public bool FindNext()
        {
            // With no manager, nothing is searched, the label stays as it was, and false is
            // returned.
            if (FindReplaceManager == null) return false;
            FindReplaceManager.FindWhat = cbFind.Text;
            FindReplaceManager.MatchCase = cbMatchCase.Checked;
            // A non-null result from Find counts as a match, and then the label is cleared so an
            // earlier miss message goes away.
            bool found = FindReplaceManager.Find() != null;
            lResult.Text = found ? "" : "Текст не найден";
            // Clearing first means each call shows the history once instead of adding to earlier
            // entries.
            cbFind.Items.Clear();
            cbFind.Items.AddRange(FindReplaceManager.HistoryFind.ToArray());
            return found;
        }
    }
}
