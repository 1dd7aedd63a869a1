/*
 * Exposes the generator's PDF header fields, operating-mode switches and security settings as
 * public properties. Each property passes get and set straight through to a matching Prop-prefixed
 * member, with no checks or conversion. The Description and Category attributes from
 * System.ComponentModel supply the text and grouping that a property grid shows. Because nothing
 * is validated here, any range or format a value needs depends on the code that reads the Prop
 * members.
 */
#region General

using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Calculation.Database.Service;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using QuadeDor.Forms;
using QuadeDor.Service;

#endregion

namespace QuadeDor.Export
{
    public partial class ImPdfGenerator : COp
    {
        /// <summary>
        /// The Category strings sort these properties into three groups in a designer grid:
        /// Document Header, Operating Mode and Security.
        /// </summary>
        [Description("Keywords")] [Category("Document Header")]
        public string Keywords
        {
            get { return PropKeywords; }
            set { PropKeywords = value; }
        }

        [Description("Produce Mac compatible PDF File.")]
        [Category("Operating Mode")]
        public bool MacCompatible
        {
            get { return PropMacCompatible; }
            set { PropMacCompatible = value; }
        }

        /// <summary>
        /// The date is held as a plain string, so its format is whatever the caller supplies.
        /// </summary>
        [Description("Modification Date")] [Category("Document Header")]
        public string ModDate
        {
            get { return PropModDate; }
            set { PropModDate = value; }
        }

        [Description("Using multiple TE documents to create one PDF document.")]
        [Category("Operating Mode")]
        public bool MultiDoc
        {
            get { return PropMultiDoc; }
            set { PropMultiDoc = value; }
        }

        [Description("Open the bookmark pane when PDF is displayed")]
        [Category("Operating Mode")]
        public bool OpenBookmarkPane
        {
            get { return PropOpenBookmarkPane; }
            set { PropOpenBookmarkPane = value; }
        }

        /// <summary>
        /// Stored as given; null or empty strings are not rejected here.
        /// </summary>
        [Description("Permission flags")] [Category("Security")]
        public string OwnerPassword
        {
            get { return PropOwnerPassword; }
            set { PropOwnerPassword = value; }
        }

        /// <summary>
        /// The int passes through unchanged, with no masking or range check.
        /// </summary>
        [Description("Permission flags")] [Category("Security")]
        public int PermFlags
        {
            get { return PropPermFlags; }
            set { PropPermFlags = value; }
        }

        [Description("Producer")] [Category("Document Header")]
        public string Producer
        {
            get { return PropProducer; }
            set { PropProducer = value; }
        }

        [Description("Enable RC4 128 bit encryption when password is specified.")]
        [Category("Operating Mode")]
        public bool RC4_128
        {
            get { return PropRC4_128; }
            set { PropRC4_128 = value; }
        }

        [Description("Subject")] [Category("Document Header")]
        public string Subject
        {
            get { return PropSubject; }
            set { PropSubject = value; }
        }

        [Description("Title")] [Category("Document Header")]
        public string Title
        {
            get { return PropTitle; }
            set { PropTitle = value; }
        }

        [Description("Permission flags")] [Category("Security")]
        public string UserPassword
        {
            get { return PropUserPassword; }
            set { PropUserPassword = value; }
        }

        /// <summary>
        /// The setter accepts any int, including zero or negative values.
        /// </summary>
        [Description("Zoom factor (1000 equal no zoom)")] [Category("Security")]
        public int ZoomFactor
        {
            get { return PropZoomFactor; }
            set { PropZoomFactor = value; }
        }
    }
}
