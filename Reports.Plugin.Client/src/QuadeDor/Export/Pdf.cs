namespace QuadeDor.Export
{
    /// <summary>
    /// Kinds of output stream and of link the PDF writer distinguishes.
    /// </summary>
    internal static class Pdf
    {
        // 1 and 2 are the content and resource buffers (pc.STREAM_CONTENT, pc.STREAM_RESOURCE)
        internal const int STREAM_TYPE_DATA = 3;
        internal const int STREAM_COMPRESS_FONTS = 4;

        internal const int HLINKPDF_HYPERLINK = 0;
        internal const int HLINKPDF_INTERNAL = 1;
        internal const int HLINKPDF_ANCHOR = 2;
    }

    /// <summary>
    /// Error codes the PDF writer reports through PrintError.
    /// </summary>
    internal static class Eef
    {
        internal const int ER_PdcMakeEmfPictId = 1001;
    }
}
