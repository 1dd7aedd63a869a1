/*
 * Lets the user choose order codes and request their data through C1ImportHelper. The refresh
 * button asks the ERP connector for "AllZakazs" and hands the result to RefreshedZakazs, which
 * refills the checked list sorted by Name, each item valued by its Name and shown as Date plus
 * Name. The selection buttons check or uncheck list items. The get button gathers the checked
 * values and passes them with the two checkbox flags, then closes the form.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using Calculation.BaseControls;
using BaseControls;
using Calculation.Service;
using Calculation.Database;
using Calculation.Database.Interfaces;
using System.Collections.Generic;
using DevExpress.XtraEditors.Controls;

namespace Proizvodstvo.Plugin.Client.Import
{
    public partial class GetObjectsDataForm : IxsafenForm
    {
        public GetObjectsDataForm()
        {
            InitializeComponent();
        }


        public string Code
        { 
            get 
            {
                return tbIzdelie.Text;
            }
            set
            {
                tbIzdelie.Text = value;
            }
        }

        /// <summary>
        /// Checked items take precedence. The typed code is used only when nothing is checked and
        /// the text box is not empty. With neither, an empty code array is still sent.
        /// </summary>
        private void bGet_Click(object sender, EventArgs e)
        {
            C1ImportHelper import = new C1ImportHelper();
            
            List<string> codes=new List<string>();
            foreach (CheckedListBoxItem itm in lbItems.Items)
            {
                if (itm.CheckState == CheckState.Checked)
                {
                    // RefreshedZakazs sets each item's Value to the Name, so this cast relies on
                    // items added there.
                    codes.Add((string)itm.Value);
                }
            }
            if (codes.Count == 0 && tbIzdelie.Text != string.Empty)
            {
                codes.Add(tbIzdelie.Text);
            }    
            import.Get1CObjects(new C1ImportHelper.C1ImportHelperStruct(){Codes = codes.ToArray(), Sostav = cbSostav.Checked, KZ= cbUpdateKZ.Checked}, true);
            
            this.Close();
        }

        public void UpdateC1Objects()
        { 
        
        }
        private void bRefresh_Click(object sender, EventArgs e)
        {
            IERPConnector mConnector = Service.ServiceProvider.GetService(typeof(IERPConnector)) as IERPConnector;
            DObject parameters = new DObject();
            // The result comes back through the RefreshedZakazs callback rather than as a return
            // value.
            mConnector.ExecuteMethod("AllZakazs", parameters, RefreshedZakazs);
        }

        private void RefreshedZakazs(DObject res)
        {
            DObject objects = res;
            API.PrintOutput("Получили2 " + res.Childs.Count.ToString());
            lbItems.Items.Clear();

            // objects and res are the same reference, so this sorts res.Childs in place.
            objects.Childs.Sort((x, y) => string.Compare(((dynamic)x).Name, ((dynamic)y).Name));
            API.PrintOutput("Получили1 " + res.Childs.Count.ToString());
            for (int i = 0; i < objects.Childs.Count; i++)
            {
                dynamic o = objects.Childs[i];
                API.PrintOutput("Добавляем " + o.Name);
                CheckedListBoxItem item = new CheckedListBoxItem(o.Name, o.Date + " " + o.Name);
                lbItems.Items.Add(item);
            }
        }

        private void bSelectAll_Click(object sender, EventArgs e)
        {
            foreach (CheckedListBoxItem itm in lbItems.Items)
            {
                    itm.CheckState = CheckState.Checked;                 
            }
        }

        /// <summary>
        /// For example, with SelectedIndex 5 and items 1 and 3 checked, first becomes 3 and items 3
        /// and 4 get checked, while item 5 is left unchanged. If nothing before the selection is
        /// checked, items 0 to 4 get checked. With SelectedIndex -1, neither loop runs.
        /// </summary>
        private void bSelect_Click(object sender, EventArgs e)
        {
            int first = 0;
            for (int i = 0; i < lbItems.SelectedIndex; i++)
            {
                if (lbItems.Items[i].CheckState == CheckState.Checked)
                {
                    // This is overwritten on every match, so the last checked item before the
                    // selection wins.
                    first = i;
                }
            }
            for (int i = first; i < lbItems.SelectedIndex; i++)
            {
                lbItems.Items[i].CheckState = CheckState.Checked;
            }
            
        }

        private void bClear_Click(object sender, EventArgs e)
        {
            foreach (CheckedListBoxItem itm in lbItems.Items)
            {
                itm.CheckState = CheckState.Unchecked;
            }
        }
    }
}
