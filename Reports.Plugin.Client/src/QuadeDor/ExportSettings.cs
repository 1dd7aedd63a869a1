using System.Collections.Generic;
using QuadeDor.Items;

namespace QuadeDor
{
    public enum ExportFormat { Pdf, Xls, Wmf }

    public enum SaveType { Pdf, Xls, Wmf }

    /// <summary>
    /// Which pages of a complect are saved or printed.
    /// </summary>
    public enum SaveRange { AllPages, CurrentDoc, SomePages, Selection }

    /// <summary>
    /// What an export writes: the file (or the folder and file name of a complect) and the chosen documents and pages.
    /// </summary>
    public class ExportSettings
    {
        public string FileName { get; set; }
        public string FolderName { get; set; }
        public SaveType SaveType { get; set; }
        public List<DocumentItem> SelectedDocuments { get; set; }
        public List<PageItem> SelectedPages { get; set; }
    }
}
