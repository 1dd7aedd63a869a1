/*
 * Displays the given MainConfigChapter in a categorized property grid, in a dialog closed by its
 * Cancel button.
 */
using System.Windows.Forms;
using Calculation.Database;

namespace Calculation
{
    public partial class ConfigSettingsForm : global::BaseControls.IxsafenForm
    {
        public ConfigSettingsForm(MainConfigChapter ch)
        {
            InitializeComponent();

            // Must follow InitializeComponent, since the grid field is null until that call
            // creates it.
            ixsafenPropertyGrid1.SelectedObject = ch;
        }
    }
}
