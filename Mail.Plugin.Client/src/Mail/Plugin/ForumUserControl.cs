/*
 * A form user control whose SetObject, SetObjects and UpdateControls overrides only pass through
 * to FormUserControl. It adds no behaviour of its own beyond running its designer layout in the
 * constructor.
 */
using System.Windows.Forms;
using Calculation.Controls.FormsDesigner.Controls;

namespace Mail.Plugin
{
    internal partial class ForumUserControl : FormUserControl
    {
        public ForumUserControl()
        {
            InitializeComponent();
        }        

        public override void SetObject(Calculation.Database.DBObject obj, int index)
        {
            base.SetObject(obj, index);
        }

        public override void SetObjects(Calculation.Database.DBObjectList objs)
        {
            base.SetObjects(objs);
        }

        public override void UpdateControls()
        {
            base.UpdateControls();
        }
    }
}
