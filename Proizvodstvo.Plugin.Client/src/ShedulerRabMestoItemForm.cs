/*
 * Properties form that hosts the control named "P.GraphicRabMestoItemControl", which is shown for
 * a RabMesto and an optional POperTime. Only the Time setter sends data to the control. It builds
 * a list starting with the RabMesto row and adds the time row when present. RabMesto must
 * therefore be assigned before Time, and changing it later does not refresh the control. A failed
 * lookup leaves the panel empty.
 */
using System;
using System.Windows.Forms;

using Calculation;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Database;
using System.Runtime.Remoting;

namespace Proizvodstvo.Plugin.Client
{
    public partial class ShedulerRabMestoItemForm : BaseForm
    {
        private Calculation.Controls.FormsDesigner.Controls.FormUserControl control;
        private POperTime time;
        private PRabMesto rabMesto;

        public ShedulerRabMestoItemForm()
        {
            InitializeComponent();
            // May return null, in which case UpdateControls does nothing.
            control = FormManager.Instance.GetFormByName("P.GraphicRabMestoItemControl");

            if (control != null)
            {
                panel1.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }

            this.mainMenu.Visible = false;
        }

        public POperTime Time
        {
            get { return time; }
            set
            {
                time = value;
                UpdateControls();
            }
        }

        public PRabMesto RabMesto
        {
            get { return rabMesto; }
            // Only stores the value. The control shows it once Time is assigned next.
            set { rabMesto = value; }
        }

        private void UpdateControls()
        {
            if (control != null)
            {   
                DBObjectList list = new DBObjectList();
                // rabMesto must be non-null here whenever control exists.
                list.Add(rabMesto.Row);
                // A null time is allowed, and the list then holds only the RabMesto row.
                if (time != null)
                    list.Add(time.Row);
                control.SetObjects(list);
            }
        }

        #region linkcontrol 

        private void linkTree_AfterSelect(object sender, IxsafenTreeViewEventArgs e)
        {
        }

        #endregion

        #region linkGrid
        private void linkGridTree_SelectionChanged(object sender, EventArgs e)
        {
        }
        #endregion
    }
}
