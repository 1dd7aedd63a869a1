using DevExpress.XtraEditors;

namespace Calculation.BaseControls
{
    /// <summary>
    /// Base of the value editors that one editor hosts in turn (string list, chapter list).
    /// </summary>
    public class ExtUserControl : XtraUserControl
    {
    }
}
