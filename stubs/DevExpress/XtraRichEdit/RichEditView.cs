// Stands in for DevExpress.XtraRichEdit.RichEditView: the view of a RichEditControl, with its zoom.
namespace DevExpress.XtraRichEdit
{
    public class RichEditView
    {
        private readonly RichEditControl control;

        internal RichEditView(RichEditControl control)
        {
            this.control = control;
        }

        public float ZoomFactor
        {
            get { return control.ZoomFactor; }
            set { control.ZoomFactor = value; }
        }
    }
}
