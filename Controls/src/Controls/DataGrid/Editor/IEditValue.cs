/*
 * Contract for an editor whose value is set with a string-keyed dictionary, read back, and
 * reported through EditValueChanged.
 */
using System;
using System.Collections.Generic;
using Calculation.Controls.CommonControls;
using Calculation.Service;
using Calculation.Database;

namespace Calculation.Controls.DataGrid.Editor
{
    public interface IEditValue
    {
        void SetEditValue(object val, Dictionary<string, object> dictionary);
        object GetEditValue();

        event EventHandler EditValueChanged;
    }
}
