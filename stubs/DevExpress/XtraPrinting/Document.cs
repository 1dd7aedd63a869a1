// Stands in for DevExpress.XtraPrinting.Document: the document a printing system built, as lines of cell texts.
using System.Collections.Generic;

namespace DevExpress.XtraPrinting
{
    public class Document
    {
        public float ScaleFactor { get; set; } = 1f;

        internal List<string[]> Table { get; set; } = new List<string[]>();

        public int PageCount { get; internal set; }
    }
}
