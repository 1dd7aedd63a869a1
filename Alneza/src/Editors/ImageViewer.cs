/*
 * Lets users view documents whose extension is .jpg, .png or .bmp, as a read-only image.
 * OpenDocument copies the document's content into a stream, decodes it to a Bitmap, and returns an
 * ImageViewControl with that image and the document's caption. If the first attempt throws, it
 * copies the content again into a MemoryStream and decodes that. Save does nothing, since nothing
 * can be edited.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Calculation.BaseControls;
using Calculation.Database;

namespace Calculation.Editors
{
    class ImageViewer : IDocumentEditor
    {
        #region IDocumentEditor Members

        List<string> IDocumentEditor.Extensions
        {
            get 
            {
                // A new list is built on every read, so a caller that changes the returned list
                // does not affect later reads.
                List<string> list = new List<string>();
                list.Add(".jpg");
                list.Add(".png");
                list.Add(".bmp");
                return list;
            }
        }

        /// <summary>
        /// Decodes the document into a Bitmap from an in-memory copy and shows it in a new
        /// ImageViewControl.
        /// </summary>
        IViewer IDocumentEditor.OpenDocument(Document doc, bool edit)
        {
            ImageViewControl control = new ImageViewControl();

            Bitmap bitmap = null;
            try
            {
                global::Service.IxsafenStream stream = new global::Service.IxsafenStream();
                doc.CopyToStream(stream);
                bitmap = new System.Drawing.Bitmap(stream);
            }
            catch (System.Exception e)
            {
                // This retry uses a fresh MemoryStream; if it throws too, the exception reaches
                // the caller of OpenDocument.
                MemoryStream stream = new MemoryStream();
                doc.CopyToStream(stream);
                bitmap = new System.Drawing.Bitmap(stream);
            }
            control.Image = bitmap;

            control.Caption = doc.Caption;

            return control;
        }

        /// <summary>
        /// Viewer only; there is nothing to save.
        /// </summary>
        void IDocumentEditor.Save(Document doc)
        {
        }

        IViewer IDocumentEditor.OpenDocument(System.IO.Stream document, bool edit)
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
