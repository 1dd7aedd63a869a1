/*
 * Exposes the form's layout control, object grids, object pickers, date and text fields, and its
 * layout groups and items as read-only properties, so code outside the class can reach them. Each
 * getter hands back its backing field as it stands, with no check.
 */
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Controls;


namespace NamespaceShedulleForm
{
	public partial class ClassShedulleForm : FormUserControl
	{
		/// <summary>
		/// The only constructor; it calls InitializeComponent before returning, so any use of the
		/// properties comes after that call.
		/// </summary>
		public ClassShedulleForm()
		{
			InitializeComponent();
		}

        #region properties

        /// <summary>
        /// Has no setter, so callers can change the control's state but cannot swap in another
        /// control; this holds for every property in this region.
        /// </summary>
        public FormLayoutControl FormLayoutControl1 {
            get { return formLayoutControl1; }
        }

        public FormChildObjectsGrid FormChildObjectsGrid2 {
            get { return formChildObjectsGrid2; }
        }

        public FormObjectControl FormObjectControl3 {
            get { return formObjectControl3; }
        }

        public FormObjectControl FormObjectControl2 {
            get { return formObjectControl2; }
        }

        public FormDate FormDate2 {
            get { return formDate2; }
        }

        public FormDate FormDate1 {
            get { return formDate1; }
        }

        public FormObjectControl FormObjectControl1 {
            get { return formObjectControl1; }
        }

        public FormChildObjectsGrid FormChildObjectsGrid1 {
            get { return formChildObjectsGrid1; }
        }

        public FormTextBox FormTextBox1 {
            get { return formTextBox1; }
        }

        /// <summary>
        /// Unlike the other properties, this and the next return DevExpress layout types directly
        /// instead of the Form-prefixed types.
        /// </summary>
        public DevExpress.XtraLayout.LayoutControlGroup LayoutControlGroup1 {
            get { return layoutControlGroup1; }
        }

        public DevExpress.XtraLayout.TabbedControlGroup TabbedControlGroup1 {
            get { return tabbedControlGroup1; }
        }

        public FormLayoutGroup FormLayoutGroup1 {
            get { return formLayoutGroup1; }
        }

        /// <summary>
        /// The layout item properties do not run in numeric order, and each name is tied to its
        /// field of the same number.
        /// </summary>
        public FormLayoutControlItem FormLayoutControlItem1 {
            get { return formLayoutControlItem1; }
        }

        public FormLayoutControlItem FormLayoutControlItem3 {
            get { return formLayoutControlItem3; }
        }

        public FormLayoutControlItem FormLayoutControlItem4 {
            get { return formLayoutControlItem4; }
        }

        public FormLayoutControlItem FormLayoutControlItem5 {
            get { return formLayoutControlItem5; }
        }

        public FormLayoutControlItem FormLayoutControlItem8 {
            get { return formLayoutControlItem8; }
        }

        public FormLayoutControlItem FormLayoutControlItem6 {
            get { return formLayoutControlItem6; }
        }

        public FormLayoutControlItem FormLayoutControlItem7 {
            get { return formLayoutControlItem7; }
        }

        public FormLayoutGroup FormLayoutGroup2 {
            get { return formLayoutGroup2; }
        }

        /// <summary>
        /// Like the rest, this returns its field's current value, including null if the field holds
        /// null.
        /// </summary>
        public FormLayoutControlItem FormLayoutControlItem10 {
            get { return formLayoutControlItem10; }
        }

        #endregion
	}
}
