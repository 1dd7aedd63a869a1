// Stands in for DevExpress.XtraEditors.Controls.QueryProcessKeyEventArgs: asks the owner whether the popup handles a key.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
    public class QueryProcessKeyEventArgs : EventArgs
    {
        public QueryProcessKeyEventArgs(Keys keyData)
        {
            KeyData = keyData;
        }

        public Keys KeyData { get; }

        public bool IsNeededKey { get; set; }
    }
}
