using System.Collections.Generic;
using System.IO;
using Calculation.Database;

namespace Calculation.Editors
{
    /// <summary>
    /// A document editor registered by a plugin for the file extensions it lists (lowercase, with
    /// the dot); it opens a stored document or a stream in a viewer, saves and prints it.
    /// </summary>
    public interface IDocumentEditor
    {
        List<string> Extensions { get; }

        IViewer OpenDocument(Document doc, bool edit);

        IViewer OpenDocument(Stream document, bool edit);

        void Save(Document doc);

        void Print(Document doc, bool showPrintDialog, short copies = 1);
    }
}
