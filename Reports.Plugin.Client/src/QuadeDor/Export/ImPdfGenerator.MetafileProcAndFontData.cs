/*
 * Handles enhanced-metafile records one at a time, turning the drawing records it understands into
 * PDF output and then handing each record on to the metafile, and supplies the font-embedding
 * helpers used for that output. EnhMetafileProc keeps mapping, path and save/restore state in
 * instance fields that later records read, so records must arrive in metafile order. Drawing
 * records are bracketed by PreProcess and PostProcess, and GDI comments that match one of three
 * fixed layouts are captured as bookmarks, links or font and picture ids. The font helpers find
 * fonts and font files that are already registered. They build TrueType byte images either
 * straight from a device context or as a subset that holds only the used glyphs, reading and
 * writing big-endian fields through the FixLong and FixShort byte swaps.
 */
#region using directives

using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;

#endregion

namespace QuadeDor.Export
{
    public partial class ImPdfGenerator : COp
    {
        #region Enhanced Metafile

        /// <summary>
        /// Matches the Graphics.EnumerateMetafileProc signature and runs once per record. It
        /// dispatches on the record type and either updates the shared state or emits PDF for the
        /// records it understands. It then copies the record bytes and replays the record into
        /// metafile unless played has become true by then. It returns true so enumeration goes on,
        /// except when a handler in the default branch throws; then the result of PrintError is
        /// returned, and the record is neither replayed nor counted.
        /// </summary>
        internal bool EnhMetafileProc(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData, PlayRecordCallback callback)
        {
            pc.ClsPdfOut pPdf = this.pPdf;
            byte[] arrData = null;
            IntPtr pRecData = pData;

            // played is cleared for every record, so a true value seen at the replay step can only
            // come from work done for this record; RecType keeps the current record type in a
            // field.
            played = false;
            RecType = type;
            switch (type)
            {
                // The four window and viewport records only update the origin and extent fields
                // used for mapping, and none of them writes PDF here. Each one reads the point or
                // size structure at the start of the record data.
                case EmfPlusRecordType.EmfSetWindowOrgEx:
                case EmfPlusRecordType.EmfSetViewportOrgEx:
                case EmfPlusRecordType.EmfSetWindowExtEx:
                case EmfPlusRecordType.EmfSetViewportExtEx:
                    {
                        if (type == EmfPlusRecordType.EmfSetWindowOrgEx)
                        {
                            pc.StrOrgEx vpo = new pc.StrOrgEx();
                            vpo = (pc.StrOrgEx)Marshal.PtrToStructure(pData, typeof(pc.StrOrgEx));
                            WinOrgX = (int)vpo.x;
                            WinOrgY = (int)vpo.y;
                        }
                        else if (type == EmfPlusRecordType.EmfSetViewportOrgEx)
                        {
                            pc.StrOrgEx vpo = new pc.StrOrgEx();
                            vpo = (pc.StrOrgEx)Marshal.PtrToStructure(pData, typeof(pc.StrOrgEx));
                            VpOrgX = (int)vpo.x;
                            VpOrgY = (int)vpo.y;
                        }
                        else if (type == EmfPlusRecordType.EmfSetWindowExtEx)
                        {
                            pc.StrExtEx ext = new pc.StrExtEx();
                            ext = (pc.StrExtEx)Marshal.PtrToStructure(pData, typeof(pc.StrExtEx));
                            WinExtX = (int)ext.cx;
                            WinExtY = (int)ext.cy;
                        }
                        else if (type == EmfPlusRecordType.EmfSetViewportExtEx)
                        {
                            pc.StrExtEx ext = new pc.StrExtEx();
                            ext = (pc.StrExtEx)Marshal.PtrToStructure(pData, typeof(pc.StrExtEx));
                            VpExtX = (int)ext.cx;
                            VpExtY = (int)ext.cy;
                        }
                        // WriteMatrix is set after any of these four records, whichever field
                        // changed; nothing in this method clears it.
                        WriteMatrix = true;
                        break;
                    }

                default:
                    {
                        // Every other record type is handled inside this try, so a failure while
                        // reading record data or writing PDF ends the method through PrintError
                        // instead of reaching the replay below.
                        try
                        {
                            // SaveDC emits the PDF save-state operator q and pushes the
                            // generator's own state, so the matching RestoreDC can bring both back
                            // together.
                            if (type == EmfPlusRecordType.EmfSaveDC)
                            {
                                WritePdfText(pPdf, "q ", false);
                                PushState();
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfRestoreDC)
                            {
                                // A RestoreDC with no saved PDF state is ignored, so an unbalanced
                                // restore never emits a Q without a matching q.
                                if (pPdf.StateCount > 0)
                                {
                                    WritePdfText(pPdf, "Q ", true);
                                    PopState();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfSetMapMode)
                            {
                                // The map mode is the first 32-bit value of the record data and is
                                // only stored here.
                                CurMapMode = Marshal.ReadInt32(pData);
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfBeginPath)
                            {
                                // Starting a path marks it as begun and unwritten and records
                                // CurXm at that point. While WritingPath is true, the drawing
                                // records below that test it are skipped, although they are still
                                // replayed into the metafile.
                                PathFlag = PATH_BEGUN;
                                WritingPath = true;
                                PathWritten = false;
                                PathEndWritten = false;
                                PathBeginXm = CurXm;
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfEndPath)
                            {
                                // Ending a path stops the skipping but leaves PathWritten as it
                                // is; the path is painted by a later stroke or fill record.
                                WritingPath = false;
                                PathFlag = PATH_ENDED;
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfAbortPath)
                            {
                                // Abort discards the path with the PDF n operator, which ends a
                                // path without painting it. It also resets every path flag, so the
                                // next BeginPath starts from a clean state.
                                WritePdfText(pPdf, "n ", true);
                                PathFlag = PATH_NONE;
                                PathWritten = false;
                                WritingPath = false;
                                PathEndWritten = false;
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfFillRgn)
                            {
                                // FillRgn is not guarded by WritingPath, so it is drawn even
                                // inside a path bracket.
                                PreProcess(true);
                                DoFillRgn(DataSize, pData);
                                PostProcess();
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfMoveToEx)
                            {
                                // MoveToEx is honoured only outside a path. It sets both the
                                // current position (MoveToX, MoveToY) and StartX, StartY to the
                                // record's point.
                                if (WritingPath == false)
                                {
                                    pc.StrPointRec p = new pc.StrPointRec();
                                    p = (pc.StrPointRec)Marshal.PtrToStructure(pData, typeof(pc.StrPointRec));

                                    this.MoveToX = this.StartX = (int)p.x;
                                    this.MoveToY = this.StartY = (int)p.y;
                                    if (WritingPath)
                                    {
                                        PreProcess(true);
                                        DoMoveTo(MoveToX, MoveToY);
                                        PostProcess();
                                    }
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfLineTo)
                            {
                                if (WritingPath == false)
                                {
                                    // LineTo x, y
                                    int x;
                                    int y;
                                    pc.StrPointRec p = new pc.StrPointRec();
                                    p = (pc.StrPointRec)Marshal.PtrToStructure(pData, typeof(pc.StrPointRec));
                                    x = (int)p.x;
                                    y = (int)p.y;

                                    // The line runs from the stored current position to the
                                    // record's point, and that point then becomes the new current
                                    // position. For example, after MoveTo(10,10) and
                                    // LineTo(50,10), a following LineTo(50,40) draws from (50,10).
                                    PreProcess(true);
                                    DoLineTo(MoveToX, MoveToY, x, y);
                                    MoveToX = x;
                                    MoveToY = y;
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfRectangle || type == EmfPlusRecordType.EmfRoundRect)
                            {
                                if (WritingPath == false)
                                {
                                    bool doit = true;
                                    int width = 0;
                                    int height = 0;

                                    pc.StrRectangle rect = new pc.StrRectangle();

                                    rect = (pc.StrRectangle)Marshal.PtrToStructure(pData, typeof(pc.StrRectangle));
                                    // Plain rectangles are filtered when InWebHpn and
                                    // FilterHpnRecords are both set: a rectangle whose right edge
                                    // lies strictly between WebBandWidth and WebBandWidth +
                                    // WebExtraWidth is dropped. With WebBandWidth 1000 and
                                    // WebExtraWidth 200, a right edge of 1100 is dropped, while
                                    // 1000 or 1200 is drawn. Round rectangles are never filtered.
                                    if (type == EmfPlusRecordType.EmfRectangle && InWebHpn && FilterHpnRecords)
                                    {
                                        if (rect.BoundsRight > WebBandWidth && rect.BoundsRight < WebBandWidth + WebExtraWidth)
                                        {
                                            doit = false;
                                        }
                                    }
                                    if (doit)
                                    {
                                        if (type == EmfPlusRecordType.EmfRoundRect)
                                        {
                                            // In a RoundRect record the corner width and height
                                            // are two 32-bit values that follow the bounding
                                            // rectangle.
                                            IntPtr lp = IntPtr.Add(pData, Marshal.SizeOf(rect));

                                            width = Marshal.ReadInt32(lp);
                                            height = Marshal.ReadInt32(lp, 4);
                                        }
                                        // Width and height stay 0 for a plain rectangle and carry
                                        // the corner size only for EmfRoundRect.
                                        PreProcess(true);
                                        DoRectangle(type, rect, width, height);
                                        PostProcess();
                                    }
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfExtTextOutA || type == EmfPlusRecordType.EmfExtTextOutW)
                            {
                                if (WritingPath == false)
                                {
                                    // Text, lines and shapes call PreProcess(true), while the
                                    // bitmap records below call PreProcess(false); PostProcess
                                    // follows every drawing call in both groups.
                                    PreProcess(true);
                                    DoExtTextOut(type, DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfStretchDIBits)
                            {
                                if (WritingPath == false)
                                {
                                    // Bitmap transfers are also skipped while a path is being
                                    // recorded, and each of their handlers receives DataSize
                                    // together with the raw record pointer.
                                    PreProcess(false);
                                    DoStretchDiBits(DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }

                            else if (type == EmfPlusRecordType.EmfStretchBlt)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(false);
                                    DoStretchBlt(DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfAlphaBlend)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(false);
                                    DoAlphaBlend(DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfBitBlt)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(false);
                                    // BitBlt and MaskBlt are the only handlers here that are
                                    // passed the record flags.
                                    DoBitBlt(type, flags, DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfMaskBlt)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(false);
                                    DoMaskBlt(type, flags, DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfStrokePath)
                            {
                                // PathEndWritten is true while DoStrokePath runs and is cleared
                                // right after, together with the rest of the path state. FillPath
                                // and StrokeAndFillPath use the same sequence, so any of the three
                                // leaves no path open, whether or not BeginPath and EndPath were
                                // seen.
                                PathEndWritten = true;
                                PreProcess(true);
                                DoStrokePath(DataSize, pData);
                                PostProcess();

                                PathFlag = PATH_NONE;
                                PathWritten = false;
                                WritingPath = false;
                                PathEndWritten = false;
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfFillPath)
                            {
                                PathEndWritten = true;
                                PreProcess(true);
                                DoFillPath(DataSize, pData);
                                PostProcess();

                                PathFlag = PATH_NONE;
                                PathWritten = false;
                                WritingPath = false;
                                PathEndWritten = false;
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfStrokeAndFillPath)
                            {
                                PathEndWritten = true;
                                PreProcess(true);
                                DoStrokeFillPath(DataSize, pData);
                                PostProcess();

                                PathFlag = PATH_NONE;
                                PathWritten = false;
                                WritingPath = false;
                                PathEndWritten = false;
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfPolygon || type == EmfPlusRecordType.EmfPolyline || type == EmfPlusRecordType.EmfPolyLineTo)
                            {
                                // The record type is passed on, so one handler serves Polygon,
                                // Polyline and PolylineTo; the 16-bit point forms below have their
                                // own handler in the same way.
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    DoPolygon(type, DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfPolygon16 || type == EmfPlusRecordType.EmfPolyline16 || type == EmfPlusRecordType.EmfPolylineTo16)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    DoPolygon16(type, DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfPolyPolygon16 || type == EmfPlusRecordType.EmfPolyPolyline16)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    // PolyPolygon16 and PolyPolyline16 share one handler, which
                                    // receives the record type to tell them apart.
                                    DoPolyPolygon16(type, DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfEllipse)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    DoEllipse(DataSize, pData);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfRoundArc)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    // DoArc serves three records: its third argument is true only
                                    // for Pie and its fourth only for ArcTo, and RoundArc passes
                                    // false for both.
                                    DoArc(DataSize, pData, false, false);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfArcTo)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    DoArc(DataSize, pData, false, true);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfPie)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    DoArc(DataSize, pData, true, false);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfPolyBezier16 || type == EmfPlusRecordType.EmfPolyBezierTo16)
                            {
                                if (WritingPath == false)
                                {
                                    PreProcess(true);
                                    // Both bezier forms share one handler, and the last argument
                                    // is true only for the To form.
                                    DoPolyBezier16(DataSize, pData, type == EmfPlusRecordType.EmfPolyBezierTo16);
                                    PostProcess();
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfSelectObject)
                            {
                                if (WritingPath == false)
                                {
                                    // The three object records are skipped inside a path like the
                                    // drawing records, but they are not bracketed by PreProcess
                                    // and PostProcess.
                                    DoSelectObject(DataSize, pData);
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfDeleteObject)
                            {
                                if (WritingPath == false)
                                {
                                    DoDeleteObject(DataSize, pData);
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfCreateBrushIndirect)
                            {
                                if (WritingPath == false)
                                {
                                    DoCreateBrushIndirect(DataSize, pData);
                                }
                                break;
                            }
                            else if (type == EmfPlusRecordType.EmfGdiComment)
                            {
                                // A GDI comment's data begins with its own payload size. Each of
                                // the three structures below is recognised only when that size
                                // equals the structure size and the record holds exactly the size
                                // field plus the payload. A two-character sign inside the payload
                                // must then match as well. Comments of any other shape are only
                                // replayed.
                                int CmtSize = Marshal.ReadInt32(pData);
                                pc.StrPdfBkm Bkm = new pc.StrPdfBkm();
                                pc.StrPdfHlink Hlnk = new pc.StrPdfHlink();
                                pc.StrPdfFontId FontId = new pc.StrPdfFontId();

                                // Bookmarks are collected only when PropBookmark is set. The
                                // stored y is flipped against the page height in points: if
                                // PageHeight / TWIPS_PER_POINT is 792 and the scaled y is 100, the
                                // bookmark keeps 692.
                                if (PropBookmark && CmtSize == Marshal.SizeOf(Bkm) && CmtSize + 4 == DataSize)
                                {
                                    // point to the bookmark structure
                                    pData = IntPtr.Add(pData, 4);

                                    // convert the bookmark structure
                                    Bkm = (pc.StrPdfBkm)Marshal.PtrToStructure(pData, typeof(pc.StrPdfBkm));

                                    // make the y-pos origin from top
                                    Bkm.y = PageHeight / TWIPS_PER_POINT - MulDiv(Bkm.y, ZoomFactor, UNICHAR_DEF_WIDTH);

                                    // check for correct sign
                                    if (Bkm.sign[0] == 'T' && Bkm.sign[1] == 'E')
                                    {
                                        // marked as valid item, save it
                                        if (TotalPdfBkms + 1 > MaxPdfBkms)
                                        {
                                            // need to alloc more
                                            MaxPdfBkms = TotalPdfBkms + 10;
                                            // When the array is full, its capacity grows to the
                                            // current count plus 10, and the array is made one
                                            // slot longer than that capacity. With 20 bookmarks
                                            // stored, the 21st sets MaxPdfBkms to 30 and the array
                                            // length to 31; the link array below grows the same
                                            // way.
                                            if (PdfBkm == null)
                                                PdfBkm = new pc.StrPdfBkm[MaxPdfBkms + 1];
                                            else
                                                PdfBkm = ReAlloc(PdfBkm, MaxPdfBkms + 1);
                                        }

                                        PdfBkm[TotalPdfBkms] = Bkm.Copy();
                                        TotalPdfBkms++;
                                    }
                                }
                                // Links need PropHyperlink. Their x, width and height are scaled
                                // by ZoomFactor / UNICHAR_DEF_WIDTH through MulDiv, and y is
                                // flipped against the page height the same way as a bookmark's.
                                if (PropHyperlink && CmtSize == Marshal.SizeOf(Hlnk) && CmtSize + 4 == DataSize)
                                {
                                    // point to the link structure
                                    pData = IntPtr.Add(pData, 4);

                                    // convert the link structure
                                    Hlnk = (pc.StrPdfHlink)Marshal.PtrToStructure(pData, typeof(pc.StrPdfHlink));

                                    // make the needed compensation
                                    Hlnk.x = MulDiv(Hlnk.x, ZoomFactor, UNICHAR_DEF_WIDTH);
                                    Hlnk.y = PageHeight / TWIPS_PER_POINT - MulDiv(Hlnk.y, ZoomFactor, UNICHAR_DEF_WIDTH);

                                    Hlnk.width = MulDiv(Hlnk.width, ZoomFactor, UNICHAR_DEF_WIDTH);
                                    Hlnk.height = MulDiv(Hlnk.height, ZoomFactor, UNICHAR_DEF_WIDTH);

                                    // check for correct sign
                                    if (Hlnk.sign[0] == 'L' && Hlnk.sign[1] == 'N')
                                    {
                                        // marked as valid item, save it
                                        if (TotalPdfLnks + 1 > MaxPdfLnks)
                                        {
                                            // need to alloc more
                                            MaxPdfLnks = TotalPdfLnks + 10;
                                            if (PdfLnk == null)
                                                PdfLnk = new pc.StrPdfHlink[MaxPdfLnks + 1];
                                            else
                                                PdfLnk = ReAlloc(PdfLnk, MaxPdfLnks + 1);
                                        }

                                        PdfLnk[TotalPdfLnks] = Hlnk.Copy();
                                        // obj starts at -1 for every new link, and SetLinkBase is
                                        // called with the new entry's index before the count is
                                        // raised, so the entry is already in place when it runs.
                                        PdfLnk[TotalPdfLnks].obj = -1;
                                        SetLinkBase(TotalPdfLnks);
                                        TotalPdfLnks++;
                                    }
                                }
                                // The font and picture id payload is checked without any property
                                // switch, and its sign selects the use. FI records the external
                                // font id, expansion and base height. PI records the picture id
                                // and transparency. DB only prints a debug line.
                                if (CmtSize == Marshal.SizeOf(FontId) && CmtSize + 4 == DataSize)
                                {
                                    // point to the font id structure
                                    pData = IntPtr.Add(pData, 4);

                                    // convert the font id structure
                                    FontId = (pc.StrPdfFontId)Marshal.PtrToStructure(pData, typeof(pc.StrPdfFontId));

                                    // check for correct sign
                                    if (FontId.sign[0] == 'F' && FontId.sign[1] == 'I')
                                    {
                                        ExtFontId = FontId.FontId;
                                        ExtExpand = FontId.expand;
                                        ExtBaseHeight = FontId.BaseHeight;
                                    }
                                    else if (FontId.sign[0] == 'P' && FontId.sign[1] == 'I')
                                    {
                                        // TerPictId changes only outside multi-document mode,
                                        // while the transparency fields and the SubPictId reset to
                                        // -1 apply in both modes.
                                        if (!PropMultiDoc)
                                            TerPictId = FontId.FontId;

                                        SubPictId = -1;

                                        PictXparentId = FontId.FontId;
                                        PictXparent = FontId.IsXparent;
                                        PictXparentColor = FontId.XparentColor;
                                    }
                                    else if (FontId.sign[0] == 'D' && FontId.sign[1] == 'B')
                                    {
                                        OurPrintf(new object[] { "************* Debug: ", FontId.FontId, ",", FontId.expand });
                                    }
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            // The record that failed is neither replayed nor counted in RecNo.
                            return PrintError(31, ex.ToString());
                        }
                        break;
                    }
            }

            // The unmanaged record data is copied into a managed array because Metafile.PlayRecord
            // takes a byte array. When pData is null, null is passed instead. The copy is taken
            // from the record start kept on entry, so comments that matched a marker are copied
            // whole even though pData was moved forward.
            if (pRecData != IntPtr.Zero)
            {
                arrData = new byte[DataSize];
                Marshal.Copy(pRecData, arrData, 0, DataSize);
            }
            if (played == false)
            {
                metafile.PlayRecord(type, flags, DataSize, arrData);
            }
            // RecNo counts every record that reaches this point, whether or not it was replayed.
            RecNo++;
            return true;
        }

        /// <summary>
        /// Reinterprets the bits as unsigned, swaps them and reinterprets the result back, so
        /// negative values round-trip bit for bit.
        /// </summary>
        private int FixLong(int val)
        {
            return (int)FixLong((uint)val);
        }

        /// <summary>
        /// Reverses the four bytes of a 32-bit value, converting between TrueType's big-endian
        /// fields and little-endian values. The swap is its own inverse, so the same call serves
        /// for reading and for writing; for example, 0x00010000 becomes 0x00000100.
        /// </summary>
        private uint FixLong(uint val)
        {
            uint res = 0;
            res |= (val & 0xFF000000) >> 24;
            res |= (val & 0x00FF0000) >> 8;
            res |= (val & 0x0000FF00) << 8;
            res |= (val & 0x000000FF) << 24;
            return res;
        }

        private short FixShort(short val)
        {
            return (short)FixShort((ushort)val);
        }

        /// <summary>
        /// Reverses the two bytes of a 16-bit value, so 0x0102 becomes 0x0201, and applying it
        /// twice gives the original.
        /// </summary>
        private ushort FixShort(ushort val)
        {
            ushort res = 0;
            res |= (ushort)((val & 0xFF00) >> 8);
            res |= (ushort)((val & 0x00FF) << 8);
            return res;
        }

        /// <summary>
        /// Linear search over the first TotalFonts entries for a font with the same typeface
        /// (compared case-insensitively), Unicode flag, font-file index and every LOGFONT attribute
        /// compared below. lfHeight and lfWidth are not part of the match, so different sizes of
        /// one face map to the same entry. Returns the first matching index, or -1 when none
        /// matches or TotalFonts is 0.
        /// </summary>
        internal int FontExists(string typeface, LOGFONT lFont, bool IsUnicode, int FontFileIdx)
        {
            for (int index = 0; index < TotalFonts; index++)
            {
                if (string.Compare(font[index].typeface, typeface, true) == 0 && font[index].IsUnicode == IsUnicode && font[index].FontFileIdx == FontFileIdx && font[index].lFont.lfEscapement == lFont.lfEscapement && font[index].lFont.lfOrientation == lFont.lfOrientation && font[index].lFont.lfWeight == lFont.lfWeight && font[index].lFont.lfItalic == lFont.lfItalic && font[index].lFont.lfUnderline == lFont.lfUnderline && font[index].lFont.lfStrikeOut == lFont.lfStrikeOut && font[index].lFont.lfCharSet == lFont.lfCharSet && font[index].lFont.lfOutPrecision == lFont.lfOutPrecision && font[index].lFont.lfClipPrecision == lFont.lfClipPrecision && font[index].lFont.lfQuality == lFont.lfQuality && font[index].lFont.lfPitchAndFamily == lFont.lfPitchAndFamily)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds a registered font file whose bytes equal FontData. A cheap check on size and
        /// character set skips most entries before the byte-by-byte comparison of the first
        /// FontDataSize bytes. On a match, the current ExtFontId is added to that file's ExtFont
        /// list when it is non-negative, not yet listed and the list has room, and the index is
        /// returned. -1 means that no file matched.
        /// </summary>
        internal int FontFileExists(byte[] FontData, int FontDataSize, LOGFONT lFont, bool release)
        {
            int index = 0;

            while (index < TotalFontFiles)
            {
                // simple cmp first
                if (FontFile[index].FontDataSize != FontDataSize || FontFile[index].lFont.lfCharSet != lFont.lfCharSet)
                {
                    index++;
                    continue;
                }
                else
                {
                    int j = 0;

                    // then do deep cmp
                    while (j < FontDataSize)
                    {
                        if (FontFile[index].FontData[j] != FontData[j])
                        {
                            break;
                        }
                        j++;
                    }
                    // j stops short of FontDataSize only when a byte differed, so this file is
                    // passed over.
                    if (j < FontDataSize)
                    {
                        index++;
                        continue;
                    }
                    else
                    {
                        // The room check keeps TotalExtFonts + 1 below MAX_EXT_FONTS, so at most
                        // MAX_EXT_FONTS - 1 ids are stored through this path.
                        if (ExtFontId >= 0 && FontFile[index].TotalExtFonts + 1 < MAX_EXT_FONTS)
                        {
                            // try to find it in the list
                            for (j = 0; j < FontFile[index].TotalExtFonts; j++)
                            {
                                if (FontFile[index].ExtFont[j] == ExtFontId)
                                {
                                    break;
                                }
                            }
                            // Reaching the end of the list without a break means the id is new, so
                            // it is appended, and a duplicate id is never stored twice.
                            if (j == FontFile[index].TotalExtFonts)
                            {
                                // cannot find, have to add it into list
                                FontFile[index].ExtFont[FontFile[index].TotalExtFonts] = ExtFontId;
                                FontFile[index].TotalExtFonts++;
                            }
                        }
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Builds a subset TrueType image for FontFile[idx] that keeps only the glyphs in its glyph
        /// array. pOffset gives each original glyph's start within the source glyf table, and entry
        /// g + 1 gives its end. The output is an offset table and directory, followed by each table
        /// padded to four bytes. glyf is rebuilt from the used glyphs, loca is regenerated in long
        /// format, head is marked for long offsets and maxp gets the new glyph count. The other
        /// tables are copied as they are, and the last glyph-list entry is taken as the highest
        /// glyph index.
        /// </summary>
        private byte[] GenerateCompressedFontData(int idx, int[] pOffset, int GlyphCount, out int pFontDataSize)
        {
            byte[] pData = null;
            int cbData;
            // At most nine tags are listed, six fixed and three optional, so ten slots are enough.
            string[] tables = new string[10];
            int ntables = 0;
            int TableSize = 0;
            int GlyphMax = 0;
            int[] GlyphMap = null;
            int offset = 0;

            pFontDataSize = 0;

            tables[ntables] = "head";
            ntables++;
            tables[ntables] = "hhea";
            ntables++;
            tables[ntables] = "maxp";
            ntables++;
            // The optional tables are included only when the source font has them, since
            // GetFontTablePtr reports size 0 for a missing tag.
            int data = GetFontTablePtr(FontFile[idx].FontData, "cvt ", out cbData);
            if (cbData > 0)
            {
                tables[ntables] = "cvt ";
                ntables++;
            }
            data = GetFontTablePtr(FontFile[idx].FontData, "prep", out cbData);
            if (cbData > 0)
            {
                tables[ntables] = "prep";
                ntables++;
            }
            tables[ntables] = "glyf";
            ntables++;
            tables[ntables] = "hmtx";
            ntables++;
            data = GetFontTablePtr(FontFile[idx].FontData, "fpgm", out cbData);
            if (cbData > 0)
            {
                tables[ntables] = "fpgm";
                ntables++;
            }
            // loca comes last because it is built from the GlyphMap that is filled while glyf is
            // copied earlier in the same loop.
            tables[ntables] = "loca";
            ntables++;
            // The header is sized for the offset table plus one directory entry per table, and
            // table data is appended after it as each table is processed.
            TableSize = pc.ClsOffset.SizeOf() + ntables * pc.ClsTableDir.SizeOf();
            pData = new byte[TableSize];

            int p = 0;
            int pdast = pc.ClsOffset.SizeOf();
            pc.ClsOffset Data = new pc.ClsOffset(null, ref offset);
            Data.ScalerType = FixLong((uint)0x00010000);
            Data.NumTables = FixShort((ushort)ntables);
            // These are the TrueType binary-search fields, and n becomes the largest exponent
            // whose power of two does not exceed ntables. With 9 tables, n is 3, SearchRange is 8
            // * 16 = 128, EntrySelector is 3 and RangeShift is 9 * 16 - 128 = 16.
            int l = ntables;
            int n = 0;
            while (l >= 2)
            {
                l = l >> 1;
                n++;
            }
            int maxpow2 = (1 << n) * 16;
            Data.SearchRange = FixShort((ushort)maxpow2);
            Data.EntrySelector = FixShort((ushort)n);
            Data.RangeShift = FixShort((ushort)(ntables * 16 - maxpow2));
            // The offset table is written at the start. pdast marks where the directory entries
            // go, one per table, and each entry is written once its table's offset, length and
            // checksum are known.
            Data.Save(pData, ref p);

            pc.ClsTableDir[] DirTable = new pc.ClsTableDir[ntables];

            for (int i = 0; i < ntables; i++)
            {
                int tableLength;

                // Two passes go over the used glyphs. The first sums their sizes, padding each odd
                // size to even, to size the new table; the second copies the glyphs and records
                // their new offsets in GlyphMap.
                if (string.Compare(tables[i], "glyf", true) == 0)
                {
                    /* reconstruct the glyf table */
                    int ByteUsed = 0; ;
                    int newsize;
                    int originalGlyfSize = 0;

                    n = 0;
                    while (n < FontFile[idx].TotalGlyphs)
                    {
                        ByteUsed = FontFile[idx].glyph[n];

                        newsize = pOffset[ByteUsed + 1] - pOffset[ByteUsed];
                        originalGlyfSize += newsize;
                        if (True(newsize & 1)) originalGlyfSize++;
                        n++;
                    }

                    tableLength = originalGlyfSize;
                    // cbData is the four-byte padded size: an 18-byte glyf takes 20 bytes, while
                    // tableLength stays 18 for the directory.
                    cbData = 4 * ((originalGlyfSize + 3) / 4);

                    /* allocate more memory for new table */
                    pData = ReAlloc(pData, TableSize + cbData);

                    // GlyphMap has one entry per glyph index up to the highest used one, plus an
                    // end entry. The entries below GlyphMax start at -1 to mark glyphs not yet
                    // placed.
                    GlyphMax = FontFile[idx].glyph[FontFile[idx].TotalGlyphs - 1] + 1;
                    GlyphMap = new int[GlyphMax + 1];

                    for (n = 0; n < GlyphMax; n++)
                    {
                        GlyphMap[n] = -1;
                    }


                    // glyfData locates the source glyf table in the font bytes, and p2 is where
                    // the new glyf begins in the output.
                    int glyfData = GetFontTablePtr(FontFile[idx].FontData, tables[i], out offset);
                    int p2 = TableSize;
                    int glyfoffset = 0;

                    /* read each individual 'glyf' table and add it to new table */
                    for (n = 0; n < FontFile[idx].TotalGlyphs; n++)
                    {
                        ByteUsed = FontFile[idx].glyph[n];

                        int originaloffset = pOffset[ByteUsed];
                        newsize = pOffset[ByteUsed + 1] - originaloffset;

                        CopyArray(FontFile[idx].FontData, glyfData + originaloffset, pData, p2 + glyfoffset, newsize);
                        GlyphMap[ByteUsed] = glyfoffset;
                        glyfoffset += newsize;
                        // An odd-sized glyph gets one zero pad byte, so every new offset stays
                        // even. With glyphs 0 (10 bytes) and 3 (7 bytes) used, GlyphMap becomes 0,
                        // 10, -1, 10, 18.
                        if (True(glyfoffset & 1))
                        {
                            pData[p2 + glyfoffset] = 0;
                            glyfoffset++;
                        }
                        GlyphMap[ByteUsed + 1] = glyfoffset;
                    }
                    // Indices that are never used take the previous entry, which gives them zero
                    // length. In the example, entry 2 becomes 10, so loca reads 0, 10, 10, 10, 18.
                    for (n = 1; n <= GlyphMax; n++)
                        if (GlyphMap[n] < 0) GlyphMap[n] = GlyphMap[n - 1];
                }
                else if (string.Compare(tables[i], "loca", true) == 0)
                {
                    /* reconstruct 'loca' table */
                    tableLength = (GlyphMax + 1) * 4;
                    // loca holds GlyphMax + 1 four-byte offsets, which matches the long-offset
                    // format set in head.
                    cbData = 4 * ((tableLength + 3) / 4);

                    /* allocate more memory for new table */
                    pData = ReAlloc(pData, TableSize + cbData);

                    int p2 = TableSize;

                    for (n = 0; n <= GlyphMax; n++)
                    {
                        // Each offset is byte-swapped to big-endian before it is stored.
                        pc.SaveUint((uint)FixLong(GlyphMap[n]), pData, ref p2);
                    }
                }
                else
                {
                    // Any other table is copied whole from the source font and padded to four
                    // bytes, and two of these tables are then patched in the copy.
                    data = GetFontTablePtr(FontFile[idx].FontData, tables[i], out tableLength);
                    if (data >= 0)
                    {
                        cbData = 4 * ((tableLength + 3) / 4); /* round up */

                        /* increment size of all tables */
                        pData = ReAlloc(pData, TableSize + cbData);

                        /* copy table to end of generated ttf */
                        CopyArray(FontFile[idx].FontData, data, pData, TableSize, tableLength);

                        /* update number of glyphs on maxp table */
                        if (string.Compare(tables[i], "maxp", true) == 0)
                        {
                            /* update maxpoints */
                            int maxpoint = 4;
                            ushort us;
                            // numGlyphs sits four bytes into maxp. It is set to the highest used
                            // glyph index plus one, so unused lower indices still count.
                            maxpoint += TableSize;
                            GlyphMax = FontFile[idx].glyph[FontFile[idx].TotalGlyphs - 1] + 1;
                            us = FixShort((ushort)GlyphMax);
                            pc.SaveUshort(us, pData, ref maxpoint);
                        }
                        else if (string.Compare(tables[i], "head", true) == 0)
                        {
                            /* update indexToLocFormat entry */
                            ushort us;
                            // Byte 50 of head is indexToLocFormat, and writing 1 selects 32-bit
                            // loca entries to match the regenerated loca.
                            int index = 50;
                            us = FixShort((ushort)1);
                            index += TableSize;
                            pc.SaveUshort(us, pData, ref index);
                        }
                    }
                    else
                    {
                        cbData = 0;
                    }
                }
                DirTable[i] = new pc.ClsTableDir(null, ref offset);
                DirTable[i].type = tables[i];
                // The pad bytes between tableLength and cbData are zeroed before the checksum,
                // which is taken over the padded length.
                if (cbData > tableLength)
                {
                    for (n = tableLength; n < cbData; n++)
                    {
                        pData[TableSize + n] = 0;
                    }
                }

                // Offset, length and checksum are stored big-endian, and the offset is the table's
                // start within the output, which is the running TableSize.
                DirTable[i].offset = FixLong(TableSize);
                DirTable[i].length = FixLong(tableLength);
                DirTable[i].CheckSum = FixLong(TableCheckSum(pData, TableSize, cbData));

                // The directory entry goes into the slot reserved for it in the header, in the
                // same order as the tables list.
                int src = pdast + i * pc.ClsTableDir.SizeOf();
                DirTable[i].Save(pData, ref src);

                // increment total size of all tables
                TableSize += cbData;
            }
            pFontDataSize = TableSize;
            return pData;
        }

        /// <summary>
        /// Produces the bytes of the font selected into hDC. For a font that IsOTF accepts, the
        /// whole font file is fetched in one GetFontData call with table 0. Otherwise a TrueType
        /// image is assembled from tables read from the device context: head, hhea, loca, maxp,
        /// glyf, hmtx and cmap, plus cvt, prep and fpgm when the font has them. Null is returned
        /// when a size query fails, and pFontDataSize then stays 0.
        /// </summary>
        internal byte[] GenerateFontData(IntPtr hDC, out int pFontDataSize)
        {
            byte[] pData = null;
            int cbData;
            string[] tables = new string[20];
            int ntables = 0;
            int TableSize = 0;
            pFontDataSize = 0;
            int offset = 0;

            pc.ClsOffset Data = new pc.ClsOffset(null, ref offset);
            pc.ClsTableDir DirTable = new pc.ClsTableDir(null, ref offset);
            // we know we can load it
            if (IsOTF(hDC))
            {
                // Calling GetFontData with no buffer returns the size needed, and GDI_ERROR comes
                // back as -1 after the int cast.
                cbData = (int)Win32.GetFontData(hDC, 0, 0, IntPtr.Zero, 0);
                if (cbData == -1)
                {
                    return null;
                }
                // The buffer is one byte larger than the data, but the reported size is cbData.
                pData = new byte[cbData + 1];

                Win32.GetFontData(hDC, 0, 0, pData, (uint)cbData);
                pFontDataSize = cbData;
            }
            else
            {
                tables[ntables] = "head";
                ntables++;
                tables[ntables] = "hhea";
                ntables++;
                tables[ntables] = "loca";
                ntables++;
                tables[ntables] = "maxp";
                ntables++;

                /* try to load CVT table */
                tables[ntables] = "cvt ";
                // Each optional tag is written into the next slot and kept only when the size
                // query succeeds. A missing table leaves ntables unchanged, so its tag is
                // overwritten by the next one.
                int r = (int)Win32.GetFontData(hDC, MakeTableName(tables[ntables]), 0, IntPtr.Zero, 0);
                if (r != -1)
                {
                    ntables++;
                }
                /* try to load PREP table */
                tables[ntables] = "prep";
                r = (int)Win32.GetFontData(hDC, MakeTableName(tables[ntables]), 0, IntPtr.Zero, 0);

                if (r != -1)
                {
                    ntables++;
                }

                tables[ntables] = "glyf";
                ntables++;
                tables[ntables] = "hmtx";
                ntables++;

                /* try to load FPGM table */
                tables[ntables] = "fpgm";
                r = (int)Win32.GetFontData(hDC, MakeTableName(tables[ntables]), 0, IntPtr.Zero, 0);
                if (r != -1)
                {
                    ntables++;
                }

                tables[ntables] = "cmap";
                ntables++;
                // With every tag known, the header is sized and the offset table fields are
                // computed as in GenerateCompressedFontData. For example, 10 tables give
                // SearchRange 128, EntrySelector 3 and RangeShift 32.
                TableSize = pc.ClsOffset.SizeOf() + ntables * pc.ClsTableDir.SizeOf();
                pData = new byte[TableSize];

                Data.ScalerType = (uint)FixLong(0x00010000);
                Data.NumTables = FixShort((ushort)ntables);

                int l = ntables;
                int n = 0;
                while (l >= 2)
                {
                    l = l >> 1;
                    n++;
                }
                int maxpow2 = (1 << n) * 16;
                Data.SearchRange = FixShort((ushort)maxpow2);
                Data.EntrySelector = FixShort((ushort)n);
                Data.RangeShift = FixShort((ushort)(ntables * 16 - maxpow2));

                // n now serves as the write position: after the offset table it points at the
                // first directory entry, and it advances by one entry with each Save in the loop.
                n = 0;
                Data.Save(pData, ref n);
                for (int i = 0; i < ntables; i++)
                {
                    // A required table that cannot be read makes the whole result null, even if
                    // earlier tables were already copied.
                    cbData = (int)Win32.GetFontData(hDC, MakeTableName(tables[i]), 0, IntPtr.Zero, 0);
                    if (cbData == -1)
                    {
                        return null;
                    }
                    // origsize is the four-byte padded length, so a 13-byte table occupies 16
                    // bytes while its directory length stays 13.
                    int origsize = 4 * ((cbData + 3) / 4);
                    /* alocate more memory */
                    pData = ReAlloc(pData, TableSize + origsize);

                    byte[] temp = new byte[origsize];
                    // The table is read into a padded temporary buffer and copied after the tables
                    // already placed, and the pad bytes are zeroed before the checksum covers
                    // them.
                    Win32.GetFontData(hDC, MakeTableName(tables[i]), 0, temp, (uint)cbData);
                    CopyArray(temp, 0, pData, TableSize, cbData);
                    DirTable.type = tables[i];

                    if (origsize > cbData)
                    {
                        for (int j = cbData; j < origsize; j++)
                        {
                            pData[TableSize + j] = 0; /* zero fill */
                        }
                    }
                    DirTable.offset = FixLong(TableSize);
                    DirTable.length = FixLong(cbData);
                    DirTable.CheckSum = FixLong(TableCheckSum(pData, TableSize, origsize));

                    // Here one ClsTableDir object is reused, and its entry is written in table
                    // order as each table is added.
                    DirTable.Save(pData, ref n);

                    // increment total size of all tables 
                    TableSize += origsize;
                }
                pFontDataSize = TableSize;
            }

            return pData;
        }

        /// <summary>
        /// Converts an angle in degrees on an ellipse with half-axes HalfW and HalfH to the angle
        /// of the direction (cos / HalfW, sin / HalfH), giving a result from 0 to 360. For 45
        /// degrees with HalfW 2 and HalfH 1, the direction is about (0.354, 0.707), which gives
        /// about 63.4 degrees.
        /// </summary>
        internal double GetAltAngle(double ang, int HalfW, int HalfH)
        {
            double ang2;
            double x, y;

            x = Math.Cos(ang * PI / 180) / HalfW;
            y = Math.Sin(ang * PI / 180) / HalfH;
            if (x == 0)
            {
                if (y >= 0)
                    ang2 = 90;
                else
                    ang2 = -90;
            }
            else
                ang2 = Math.Atan2(y, x) * 180 / PI;
            if (ang2 < 0)
                ang2 += 360;
            return ang2;
        }

        /// <summary>
        /// Returns the angle in whole degrees, 0 to 359, of the point (x, y) seen from the centre,
        /// with y growing downward as in device space, hence dy = CtrY - y. Centre (0, 0) and point
        /// (10, -10) give dx 10, dy 10 and an angle of 45. The value is truncated after adding 0.5,
        /// and negative angles get 360 added.
        /// </summary>
        internal int GetAngle(int CtrX, int CtrY, int x, int y)
        {
            int ang;
            int dx, dy;

            dx = x - CtrX;
            dy = CtrY - y;
            // A point straight above or below the centre is set directly to 90 or -90, which then
            // becomes 270; a point equal to the centre gives 90.
            if (dx == 0)
            {
                if (dy >= 0)
                    ang = 90;
                else
                    ang = -90;
            }
            else
                ang = (int)(System.Math.Atan2(dy, dx) * 180 / PI + 0.5);
            if (ang < 0)
                ang += 360;
            return ang;
        }

        /// <summary>
        /// Uses the same steps as GetAngle but skips the rounding, so it returns the fractional
        /// angle.
        /// </summary>
        internal double GetAngleD(int CtrX, int CtrY, int x, int y)
        {
            double ang;
            int dx, dy;

            dx = x - CtrX;
            dy = CtrY - y;
            if (dx == 0)
            {
                if (dy >= 0)
                    ang = 90;
                else
                    ang = -90;
            }
            else
                ang = Math.Atan2(dy, dx) * 180 / PI;
            if (ang < 0)
                ang += 360;
            return ang;
        }

        /// <summary>
        /// Returns the quadrant, 0 to 3, of an angle in degrees, counting from 0 in 90-degree
        /// steps. Angles of 360 or more are first reduced by whole turns, so 450 becomes 90 and
        /// gives quadrant 1. Negative angles are not reduced and fall into quadrant 0.
        /// </summary>
        internal int GetAngleQuad(double ang)
        {
            if (ang >= 360)
            {
                int M = (int)(ang / 360);
                ang -= M * 360;
            }
            if (ang >= 270)
                return 3;
            else if (ang >= 180)
                return 2;
            else if (ang >= 90)
                return 1;
            else
                return 0;
        }

        /// <summary>
        /// Refreshes hMetaDC from GetMetaDC before asking GDI for its background colour, so the
        /// query uses the current metafile device context.
        /// </summary>
        internal uint GetBkColor()
        {
            this.hMetaDC = GetMetaDC();
            return (uint)Win32.GetBkColor(hMetaDC);
        }

        /// <summary>
        /// Follows the same pattern as GetBkColor for the background mode.
        /// </summary>
        internal uint GetBkMode()
        {
            this.hMetaDC = GetMetaDC();
            return (uint)Win32.GetBkMode(this.hMetaDC);
        }

        /// <summary>
        /// Looks up a table by tag in a TrueType image held in FontData. It reads the offset table
        /// at the start, then walks NumTables directory entries in order, converting each offset
        /// and length from big-endian. The first entry whose tag matches case-insensitively gives
        /// the return value, the table's byte offset within FontData, and its length in size. When
        /// no tag matches, the result is 0 and size is 0, which the optional-table checks test
        /// through size.
        /// </summary>
        private int GetFontTablePtr(byte[] FontData, string name, out int size)
        {
            int j = 0;
            size = 0;
            pc.ClsOffset OffsetTable = new pc.ClsOffset(FontData, ref j);
            // j is passed by ref to each reader, which is how the loop steps through consecutive
            // directory entries after the offset table.
            int li = FixShort(OffsetTable.NumTables);

            for (int i = 0; i < li; i++)
            {
                pc.ClsTableDir DirTable = new pc.ClsTableDir(FontData, ref j);
                int l = FixLong(DirTable.offset);
                int n = FixLong(DirTable.length);
                if (string.Compare(DirTable.type, name, true) == 0)
                {
                    size = n;
                    return l;
                }
            }

            return 0;
        }

        #endregion
    }
}
