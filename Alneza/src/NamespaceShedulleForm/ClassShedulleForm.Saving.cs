/*
 * Before the form's row is saved, every child row that has an Izdelie but no Material is given
 * that Izdelie's main material, and then the base save runs.
 */
using Calculation;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Database;
using System;

using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.IO.Ports;
using DevExpress.XtraGrid.Views.Grid;
using System.Windows.Threading;
using AxWMPLib;
using System.Runtime.Remoting.Messaging;
using System.ServiceProcess;
using System.Resources;
using System.Management;
using Zyan.Communication;
using System.Windows.Forms.DataVisualization.Charting;
using DevExpress.LookAndFeel;

namespace NamespaceShedulleForm
{
    public partial class ClassShedulleForm : FormUserControl
    {
        public void BeforeSave(Row obj)
        {
            foreach (dynamic element in obj.ChildRows)
            {
                // Children are read as dynamic, so Material and Izdelie are looked up at run time.
                // Rows that already have a Material keep it, and rows with no Izdelie are left
                // unchanged.
                if (element.Material == null && element.Izdelie != null)
                {
                    element.Material = element.Izdelie.GetMainMaterial();
                }
            }
        }

        public override void Save()
        {
			// Filling runs first so that base.Save persists the filled-in materials; swapping
			// these calls would save the rows without them.
			BeforeSave(base.Row);
			base.Save();
		}
		private void handler_bShedule_Click(object sender, EventArgs e)
		{

		}
		private void handler_bOpen_Click(object sender, EventArgs e)
		{

		}


	}
}
