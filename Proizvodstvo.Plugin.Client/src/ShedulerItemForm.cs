/*
 * Properties form that hosts a designer-built control looked up by the name
 * "P.GraphicItemControl". Assigning Time stores the POperTime and passes rows from its POper and
 * that operation's PIzdelie to the control through SetObjects. If the lookup returns null, the
 * panel stays empty and Time only stores the value. The main menu is hidden.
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
    public partial class ShedulerItemForm : BaseForm
    {
        private Calculation.Controls.FormsDesigner.Controls.FormUserControl control;
        private POperTime time;

        public ShedulerItemForm()
        {
            InitializeComponent();
            // May return null, so every later use of control is guarded.
            control = FormManager.Instance.GetFormByName("P.GraphicItemControl");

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
                // Each assignment rebuilds the list. While control exists, the value must be
                // non-null, since UpdateControls reads time.POper.
                UpdateControls();
            }
        }
     
        private void UpdateControls()
        {
            if (control != null)
            {                
                DBObjectList list = new DBObjectList();
                // Without a POper, the control receives an empty list.
                if (time.POper != null)
                {
                    // The PIzdelie row is added before the operation row.
                    list.Add(time.POper.PIzdelie.Row);
                    list.Add(time.POper.Row);
                }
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
