// Stands in for DevExpress.Export.ExportType: the export engine asked for.

namespace DevExpress.Export
{
    public enum ExportType
    {
        Default = 0,
        DataAware = 1,
        WYSIWYG = 2
    }
}
