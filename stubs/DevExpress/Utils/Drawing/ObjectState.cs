// Stands in for DevExpress.Utils.Drawing.ObjectState: the visual state a painter draws an object in.
using System;

namespace DevExpress.Utils.Drawing
{
    [Flags]
    public enum ObjectState
    {
        Normal = 0,
        Hot = 1,
        Pressed = 2,
        Disabled = 4,
        Selected = 8
    }
}
