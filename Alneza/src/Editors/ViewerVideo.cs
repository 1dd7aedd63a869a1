/*
 * Handles video files (.avi, .mp4, .wmv) for viewing. Opening a stored document extracts it to a
 * file and plays that file in a VideoViewControl captioned with the document's caption. Saving
 * does nothing, and opening from a stream or printing throws NotImplementedException.
 */
using System.Collections.Generic;
using System.IO;
using Calculation.Database;
using Calculation.Editors.VideoViewer;
using Service;

namespace Calculation.Editors
{
    class ViewerVideo : IDocumentEditor
    {
        #region IDocumentEditor Members

        List<string> IDocumentEditor.Extensions
        {
            get
            {
                // A new list is built on every read, so callers may change it without affecting
                // later reads.
                List<string> list = new List<string>();
                list.Add(".avi");
                list.Add(".mp4");
                list.Add(".wmv");
                return list;
            }
        }

        IViewer IDocumentEditor.OpenDocument(Document doc, bool edit)
        {
            VideoViewControl control = new VideoViewControl();
           
            DocEditorInfo info = DocEditor.Instance.ExtractDoc(doc, false, false);
            IxsafenStream stream = new IxsafenStream();
            doc.CopyToStream(stream);
            control.SetVideo(info.File);
            control.Caption = doc.Caption;

            return control;
        }

        void IDocumentEditor.Save(Document doc)
        {
        }

        IViewer IDocumentEditor.OpenDocument(Stream document, bool edit)
        {
            throw new System.NotImplementedException();
        }

        public void Print(Document doc, bool showPrintDialog, short copies = 1)
        {
            throw new System.NotImplementedException();
        }
        #endregion
    }
}
