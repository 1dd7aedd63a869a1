// Part of the DevExpress stand-in (no DevExpress counterpart): a grid or tree list as a table the exporter and printing read.
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    // A table of cells: column captions and field names, and per row its handle and values (or texts).
    internal interface ITableSource
    {
        string[] GetColumnCaptions();

        string[] GetColumnFieldNames();

        IEnumerable<KeyValuePair<int, object[]>> GetRows(bool asText);
    }
}
