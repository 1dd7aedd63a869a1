using System.Windows.Forms;
using Calculation.BaseControls;
using Proizvodstvo.Plugin.Client.Shedule;

namespace Proizvodstvo.Plugin.Client
{
    /// <summary>
    /// The schedule master ("Мастер расчета расписания"): the planning options of a calculation in a property grid above OK/Cancel.
    /// </summary>
    public class SheduleMasterDialog : OKCancelDialog
    {
        public SheduleMasterDialog(Sheduler sheduler, ShedulerOptions options)
        {
            Options = options;
            Text = "Мастер расчета расписания";
            PropertyGrid grid = new PropertyGrid();
            grid.Dock = DockStyle.Fill;
            grid.SelectedObject = options;
            panel1.Controls.Add(grid);
            Width = 500;
            Height = 600;
        }

        public ShedulerOptions Options { get; private set; }
    }
}
