// Stands in for DevExpress.XtraEditors.IAutoHeightControl: an editor whose height follows its content.
using System;
using DevExpress.Utils.Drawing;

namespace DevExpress.XtraEditors
{
    public interface IAutoHeightControl
    {
        bool SupportsAutoHeight { get; }

        event EventHandler HeightChanged;

        int CalcHeight(GraphicsCache cache);
    }
}
