using DevExpress.XtraRichEdit;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Rich text editor; ActiveView.ZoomFactor scales the text.
    /// </summary>
    public class IxsafenRichTextBox : RichEditControl
    {
    }
}
