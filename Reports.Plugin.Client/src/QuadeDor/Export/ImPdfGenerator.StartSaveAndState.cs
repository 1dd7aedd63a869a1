/*
 * Turns drawing recorded on a Windows metafile device context into PDF content and hands the
 * finished output to a file or back to the caller. PdcStartDoc creates a fresh ClsPdfOut buffer,
 * sets up encryption and writes the Info object. PdcStartPage then writes each page's base
 * transform. PreProcess and PostProcess wrap each drawn element in a q/Q pair, writing the clip
 * region and current GDI path in between. PushState and PopState keep a fixed array of saved
 * drawing state in step with that q/Q nesting through the shared pPdf.StateCount. PdcSave,
 * PdcSaveFile, PdcGetData and PdcGetBytes write out the buffered text, and the font helpers decide
 * whether a device font's data can be embedded for a given set of characters.
 */
using System;
using System.IO;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace QuadeDor.Export
{
    using static pc;

    public partial class ImPdfGenerator : Export.COp
    {
#region PDF Generation.
        /// <summary>
        /// Narrows each UTF-16 char of the PDF text to its low 8 bits, one byte per char, so the
        /// array length equals the string length; an empty result from PdcGetData gives an empty
        /// array.
        /// </summary>
        internal byte[] PdcGetBytes()
        {
            string s = PdcGetData();
            int size = s.Length;
            byte[] b = new byte[size];
            for (int i = 0; i < size; ++i)
            {
                b[i] = (byte)s[i];
            }
            return b;
        }

        internal string PdcGetData()
        {
            string OutData = "";
            // The && short-circuits, so PdcSave runs only when DrawEval passes; a null file name
            // selects PdcSave's in-memory mode, which fills OutData instead of writing a file.
            if (DrawEval() && PdcSave(null, out OutData))
            {
                return OutData;
            }
            return "";
        }

        /// <summary>
        /// Queries the font's total size with a null buffer and then fetches the bytes through
        /// GenerateFontData. If IsGlyphIndex is set the data is accepted at once. Otherwise every
        /// distinct character of str must appear in the character list of a matching cached
        /// FontFile entry, or else ValidateFontData must accept the raw data. When neither check
        /// passes, the method returns null and sets FontDataSize to 0, so callers can test either
        /// value.
        /// </summary>
        internal byte[] PdcGetFontData(IntPtr hDC, ushort[] str, int StrSize,
            out int FontDataSize, Export.COp.LOGFONT lFont, byte[] LowGlyphs, bool IsGlyphIndex)
        {
            int i, idx;
            byte[] pFontData = null;
            bool Valid = false;

            FontDataSize = 0;
            FontDataSize = (int)Export.COp.Win32.GetFontData(hDC, 0, 0, IntPtr.Zero, 0);

            // GetFontData returns a uint whose error value is all ones; cast to int that becomes
            // -1, so this test also rejects a failed query, not only an empty font.
            if (FontDataSize > 0)
            {
                // GenerateFontData overwrites FontDataSize with the size of the bytes it actually
                // returns, which is the size used from here on.
                pFontData = GenerateFontData(hDC, out FontDataSize);
                if (pFontData == null)
                {
                    return null;
                }

                if (IsGlyphIndex)
                {
                    Valid = true;
                }
                else
                {
                    Valid = false;

                    // The cached check runs only for a non-empty string and when FontFileExists
                    // returns an index of 0 or more, which is then used to index FontFile.
                    if (str != null && StrSize > 0 && (idx = FontFileExists(pFontData, FontDataSize, lFont, false)) >= 0)
                    {
                        ushort[] pChars = FontFile[idx].chars;
                        int CharsCount = FontFile[idx].TotalChars;

                        for (i = 0; i < StrSize; ++i)
                        {
                            //Check duplicate
                            int j;
                            // A character that already occurred earlier in str was checked at that
                            // earlier position, so the inner scan finds it and the outer loop
                            // moves on without searching pChars again.
                            for (j = 0; j < i; ++j)
                            {
                                if (str[j] == str[i])
                                {
                                    break;
                                }
                            }

                            if (j < i)
                            {
                                continue;
                            }

                            for (j = 0; j < CharsCount; ++j)
                            {
                                if (pChars[j] == str[i])
                                {
                                    break;
                                }
                            }

                            // A character missing from the cached list ends the outer loop early,
                            // leaving i below StrSize so Valid stays false. For str "aba" with
                            // cached chars {a, b}, the loop reaches i == 3 and the data is
                            // accepted.
                            if (j == CharsCount)
                            {
                                break;
                            }
                        }

                        if (i == StrSize)
                        {
                            Valid = true;
                        }
                    }

                    // Reached when the cached list lacks a character or no cached entry matches;
                    // the font's own cmap table and the device context then decide.
                    if (!Valid && pFontData != null && FontDataSize > 0)
                    {
                        Valid = ValidateFontData(hDC, pFontData, FontDataSize, str, StrSize, LowGlyphs);
                    }
                }
            }

            if (!Valid)
            {
                FontDataSize = 0;
                pFontData = null;
            }

            return pFontData;
        }

        /// <summary>
        /// Returns the stored error code and message text; DebugMsg is always the same fixed text.
        /// </summary>
        public int PdcGetLastMessage(out string message, out string DebugMsg)
        {
            message = LastMsgText;
            DebugMsg = "PDF Generation Error";
            return LastError;
        }

        /// <summary>
        /// Clears per-document ids on the cached font files (ExtFont to -1) and pictures (TerPict
        /// and SubPict to 0). TotalFontFiles and TotalPicts are left unchanged, so the cached
        /// entries themselves remain.
        /// </summary>
        public bool PdcNewTEDoc()
        {
            int i;

            for (i = 0; i < TotalFontFiles; ++i)
            {
                for (int j = 0; j < FontFile[i].TotalExtFonts; ++j)
                {
                    FontFile[i].ExtFont[j] = -1;
                }
            }

            for (i = 0; i < TotalPicts; ++i)
            {
                pict[i].TerPict = pict[i].SubPict = 0;
            }

            return true;
        }

        /// <summary>
        /// Clears the values later returned by PdcGetLastMessage; it always returns true.
        /// </summary>
        public bool PdcResetLastMessage()
        {
            LastError = 0;
            LastMsgText = "";
            return true;
        }

        /// <summary>
        /// Has three outcomes. A null OutFile builds OutData in memory, a non-empty path writes a
        /// file, and an empty string writes nothing and returns true. When PropDoCaching is off,
        /// output has been going to pPdf.oFile all along, so the method only flushes the last line
        /// and closes that stream. Otherwise it writes the first BufIndex chars of pPdf.buf and
        /// then the first TextLen chars of pPdf.text. It returns false when the file cannot be
        /// created or PdcFarWrite fails, closing the stream first.
        /// </summary>
        internal bool PdcSave(string OutFile, out string OutData)
        {
            int iLen = 0;
            BinaryWriter OutStream = null;
            char[] pTxt = null;
            bool GetData = (OutFile == null);
            int AllocSize = 0;
            ClsPdfOut pPdf = this.pPdf;
            OutData = "";

            if (!PropDoCaching)
            {
                if (pPdf.oFile != null)
                {
                    FlushPdfLine(pPdf);
                    pPdf.oFile.Close();
                    pPdf.oFile = null;
                }
                return true;
            }

            if (GetData || (OutFile != null && OutFile.Length > 0))
            {
                string NLine = new string((char)0x0d, 1) + new string((char)0x0a, 1);

                if (GetData)
                {
                    // The in-memory buffer is sized to exactly the two parts written below.
                    // PdcFarWrite appends at iLen and is given AllocSize as the limit.
                    AllocSize = pPdf.TextLen + pPdf.BufIndex;
                    pTxt = new char[AllocSize];
                }
                else
                {
                    // The old file is removed first because FileMode.CreateNew throws if the file
                    // still exists. Any exception while opening is caught and reported as false.
                    if (File.Exists(OutFile))
                    {
                        File.Delete(OutFile);
                    }
                    try
                    {
                        FileStream fa;
                        fa = new FileStream(OutFile, FileMode.CreateNew);
                        OutStream = new BinaryWriter(fa);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                // Writing pPdf.buf before pPdf.text fixes the order of the two parts in the
                // output; swapping these blocks would swap them in the result.
                if (pPdf.BufIndex > 0)
                {
                    if (!PdcFarWrite(GetData, OutStream, pTxt, ref iLen, AllocSize, new string(pPdf.buf, 0, pPdf.BufIndex)))
                    {
                        if (OutStream != null)
                            OutStream.Close();
                        return false;
                    }
                }

                if (pPdf.TextLen > 0)
                {
                    if (!PdcFarWrite(GetData, OutStream, pTxt, ref iLen, AllocSize, new string(pPdf.text, 0, pPdf.TextLen)))
                    {
                        if (OutStream != null)
                            OutStream.Close();
                        return false;
                    }
                }

                if (GetData)
                {
                    // OutData is cut to iLen, the count PdcFarWrite actually wrote, rather than to
                    // the allocated size.
                    AllocSize = iLen;
                    OutData = new string(pTxt, 0, AllocSize);
                }
                else
                {
                    OutStream.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Fails without writing anything when DrawEval does not pass. The string PdcSave fills is
        /// discarded, because a file name selects file mode.
        /// </summary>
        public bool PdcSaveFile(string OutFile)
        {
            if (!DrawEval())
            {
                return false;
            }
            string OutData;
            return PdcSave(OutFile, out OutData);
        }

        /// <summary>
        /// Sets or clears the given bits in PdcFlags and returns the resulting mask; for example,
        /// set with flags 0x5 ORs in bits 0 and 2 and keeps all other bits.
        /// </summary>
        public int PdcSetFlags(bool set, int flags)
        {
            if (set)
            {
                PdcFlags |= flags;
            }
            else
            {
                ResetUintFlag(ref PdcFlags, flags);
            }
            return PdcFlags;
        }

        public bool PdcSetHlinkBase(string BaseUrl)
        {
            int i, j;
            ClsPdfOut pPdf = this.pPdf;
            int skip = 0;

            LinkBase = BaseUrl;

            // The three prefix tests run in turn and a later match overwrites skip, but the
            // prefixes cannot all match one string, so at most one applies.
            if (LinkBase.IndexOf("http://") == 0)
            {
                skip = 7;
            }
            if (LinkBase.IndexOf("https://") == 0)
            {
                skip = 8;
            }
            if (LinkBase.IndexOf("www.") == 0)
            {
                skip = 4;
            }

            if (skip > 0)
            {
                j = LinkBase.Length;
                // If no separator follows the prefix, the loop ends with i equal to the length and
                // Substring keeps the whole string.
                for (i = skip; i < j; ++i)
                {
                    if (LinkBase[i] == '/')
                    {
                        break;
                    }
                }
                LinkBase = LinkBase.Substring(0, i);
            }

            skip = 0;
            if (LinkBase.IndexOf("file://") == 0)
            {
                skip = 7;
            }
            if (skip > 0)
            {
                j = LinkBase.Length;
                for (i = skip; i < j; ++i)
                {
                    if (LinkBase[i] == '\\')
                    {
                        break;
                    }
                }
                LinkBase = LinkBase.Substring(0, i);
            }

            return true;
        }

        /// <summary>
        /// Returns false at once when DrawEval fails. Each call replaces this.pPdf with a new
        /// ClsPdfOut, so any output buffered from a previous document is dropped. A password of
        /// either kind turns on encryption: AES with a 16-byte key when PropAES_128 is set, which
        /// takes priority over PropRC4_128, then RC4 with a 16-byte key, and otherwise the default
        /// 5-byte key. The method then reads screen resolution, starts the document and writes the
        /// Info dictionary.
        /// </summary>
        public bool PdcStartDoc(string OutputFile)
        {
            if (!DrawEval())
                return false;

            OutFile = OutputFile;
            ClsPdfOut pPdf = new ClsPdfOut();
            this.pPdf = pPdf;
            PermFlagsOrg = (uint)(PropPermFlags & 0x3C);

            // The file id is set before the password strings are handed to enc, and both happen
            // before any object is written.
            enc.SetFileId();
            if (PropOwnerPassword.Length > 0 || PropUserPassword.Length > 0)
            {
                DoAes = false;
                EncKeyLen = 5;
                if (PropAES_128)
                {
                    DoAes = true;
                    EncKeyLen = 16;
                    if (True(PropPermFlags & 4))
                    {
                        PermFlagsOrg |= ALG_TYPE_STREAM;
                    }
                }
                else if (PropRC4_128)
                {
                    DoAes = false;
                    EncKeyLen = 16;
                }
                enc.SetPasswordStrings(PropOwnerPassword, PropUserPassword);
                encrypt = true;
            }
            else
            {
                encrypt = false;
            }

            // The screen resolution read here is reused by every page: PdcStartPage scales by 72
            // divided by these values to turn device pixels into PDF points.
            IntPtr hDC = Export.COp.Win32.GetDC(IntPtr.Zero);
            ScrResX = GetDeviceCaps(hDC, Export.COp.Win32.LOGPIXELSX);
            ScrResY = GetDeviceCaps(hDC, Export.COp.Win32.LOGPIXELSY);
            Export.COp.Win32.ReleaseDC(IntPtr.Zero, hDC);

            // Each document starts from PdcInitFlags, dropping bits set earlier through
            // PdcSetFlags, and from cleared external-font settings.
            PdcFlags = PdcInitFlags;
            ExtFontId = -1;
            ExtExpand = 0;
            ExtBaseHeight = 0;

            if (!PdfNewDoc())
            {
                return false;
            }

            // Writes author, title, subject, producer, creationdate, etc.

            ObjInfo = BeginPdfObject();
            BeginPdfDict(); /* The Author, Title, Subject and Producer */

            // Each property is written only when it is non-null and non-empty, so unset properties
            // produce no key at all.
            if (PropAuthor != null && PropAuthor.Length > 0)
                WritePdfDict("Author", PropAuthor, 0, true, ObjInfo);

            if (PropTitle != null && PropTitle.Length > 0)
                WritePdfDict("Title", PropTitle, 0, true, ObjInfo);

            if (PropSubject != null && PropSubject.Length > 0)
                WritePdfDict("Subject", PropSubject, 0, true, ObjInfo);

            if (PropProducer != null && PropProducer.Length > 0)
                WritePdfDict("Producer", PropProducer, 0, true, ObjInfo);

            if (PropKeywords != null && PropKeywords.Length > 0)
                WritePdfDict("Keywords", PropKeywords, 0, true, ObjInfo);

            if (PropCreDate != null && PropCreDate.Length > 0)
                WritePdfDict("CreationDate", PropCreDate, 0, true, ObjInfo);

            if (PropModDate != null && PropModDate.Length > 0)
                WritePdfDict("ModDate", PropModDate, 0, true, ObjInfo);

            // Creator is always written with a fixed value, so the Info dictionary always has at
            // least one entry.
            WritePdfDict("Creator", "Northwind Labs", 0, true, ObjInfo);

            EndPdfDict(); /* Info */
            EndPdfObject();

            // After the Info object the counter is advanced, ObjResource takes the next object
            // number, and ObjPageTable takes the one after it. These numbers are only reserved
            // here, not written.
            pPdf.TotalObjects++;

            ObjResource = pPdf.TotalObjects;
            pPdf.TotalObjects++;

            ObjPageTable = pPdf.TotalObjects;

            return true;
        }

        /// <summary>
        /// Both page dimensions are scaled by ZoomFactor over UNICHAR_DEF_WIDTH with MulDiv, which
        /// rounds its result. The method resets the per-page drawing state and writes two nested
        /// "q" save operators, one around the base matrix and one after it, each mirrored by
        /// PushState. Every call gets a new screen DC into hRefDC, and this method does not release
        /// it.
        /// </summary>
        public bool PdcStartPage(int width, int height)
        {
            ClsPdfOut pPdf = this.pPdf;
            PageWidth = MulDiv(width, ZoomFactor, UNICHAR_DEF_WIDTH);
            PageHeight = MulDiv(height, ZoomFactor, UNICHAR_DEF_WIDTH);

            hRefDC = Export.COp.Win32.GetDC(IntPtr.Zero);

            pPdf.StreamType = STREAM_CONTENT;
            WriteMatrix = false;

            // Resetting StateCount before the two pushes puts the page's own saved states in slots
            // 0 and 1, whatever the previous page left behind.
            pPdf.StateCount = 0;
            pPdf.indents = 8;
            ObjContent = 0;

            CurSx = CurSy = 1.0f;
            CurTx = CurTy = 0.0f;

            CurBrushIdx = IDX_NULL_BRUSH;

            CurMapMode = MM_TEXT;

            CurXm = new XFORM();
            CurXm.eM11 = CurXm.eM22 = 1.0f;

            PathWritten = false;
            WritingPath = false;
            PathEndWritten = false;

            WritePdfText(pPdf, "q ", false);
            PushState();

            WinOrgX = VpOrgX = WinOrgY = VpOrgY = 0;
            WinExtX = VpExtX = ScrResX;
            WinExtY = VpExtY = ScrResY;

            PageTx = 0.0f;
            // The y translation moves the origin to the top edge; drawing code writes y values
            // negated, so device y, which grows downward, lands inside the page. PageSx at 96 DPI
            // is 72 / 96 = 0.75.
            PageTy = PageHeight / 20.0f;
            PageSx = 72.0f / ScrResX;
            PageSy = 72.0f / ScrResY;

            // Resetting new page co-ordinates transformation matrix to PDF points.

            string buf = string.Format("{0} 0 0 {1} {2} {3} cm ", FloatToStr(PageSx), FloatToStr(PageSy), FloatToStr(PageTx), FloatToStr(PageTy));
            WritePdfText(pPdf, buf, true);

            // Writing coordinate transformation matrix to from Windows Co-ordinate system
            // to PDF specification pints

            WritePdfText(pPdf, "q ", false);
            PushState();

            // Each page starts with a handle table of exactly one fresh entry.
            HandleTableSize = 1;
            HandleTable = new StrHandleTable[HandleTableSize];
            HandleTable[0] = new StrHandleTable();

            return true;
        }

        /// <summary>
        /// Decrements first, then restores from the slot now indexed, but only for slots 0 to 49.
        /// Because PushState increments even when it cannot save, the count stays balanced. After
        /// 51 pushes, the first pop reaches slot 50 and restores nothing, and the next one restores
        /// slot 49.
        /// </summary>
        internal bool PopState()
        {
            ClsPdfOut pPdf = this.pPdf;

            pPdf.StateCount--;

            if (pPdf.StateCount >= 0 && pPdf.StateCount < 50)
            {
                CurSx = state[pPdf.StateCount].sx;
                CurSy = state[pPdf.StateCount].sy;
                CurTx = state[pPdf.StateCount].tx;
                CurTy = state[pPdf.StateCount].ty;

                PathFlag = state[pPdf.StateCount].PathFlag;
                PathWritten = state[pPdf.StateCount].PathWritten;
                WritingPath = state[pPdf.StateCount].WritingPath;
                PathEndWritten = state[pPdf.StateCount].PathEndWritten;

                CurXm = state[pPdf.StateCount].xm;
                CurMapMode = state[pPdf.StateCount].StMapMode;
                IntersectClipRect = state[pPdf.StateCount].StIntersectClipRect;
                ClipRect = state[pPdf.StateCount].StClipRect;
                CurBrushIdx = state[pPdf.StateCount].StCurBrushIdx;
            }
            return true;
        }

        /// <summary>
        /// Closes the "q" opened by PreProcess and restores the matching saved state. Both methods
        /// skip their half while WritingPath is true, so they stay paired only if WritingPath is
        /// the same at both calls.
        /// </summary>
        internal bool PostProcess()
        {
            ClsPdfOut pPdf = this.pPdf;

            if (!WritingPath)
            {
                WritePdfText(pPdf, "Q", true);
                PopState();
            }
            return true;
        }

        /// <summary>
        /// Opens a graphics-state save unless a path is being recorded, then writes the current
        /// world transform. Outside a path it also turns the clip region of hMetaDC into a PDF clip
        /// path and replays the current GDI path of the metafile DC as PDF path operators. It
        /// always returns true; each sub-step is skipped when its Win32 query yields nothing.
        /// </summary>
        internal bool PreProcess(bool UsableInPath)
        {
            string buf;
            ClsPdfOut pPdf = this.pPdf;
            int ic;

            if (!WritingPath)
            {
                WritePdfText(pPdf, "q ", false);
                PushState();
            }

            WriteWorldTransform();

            if (!WritingPath)
            {
                OP_POINT pt;
                pt = new OP_POINT();

                IntPtr hRgn = Export.COp.Win32.CreateRectRgn(0, 0, 1, 1);

                // GetClipRgn returns 1 only when the DC has a clip region, so a DC without one, or
                // a failed call, writes no clip.
                if (Export.COp.Win32.GetClipRgn(hMetaDC, hRgn) == 1)
                {
                    // Calling GetRegionData with a zero size and null buffer returns the byte
                    // count needed; the second call fills a buffer of that size.
                    int sz = Export.COp.Win32.GetRegionData(hRgn, 0, IntPtr.Zero);

                    if (sz > 0)
                    {
                        IntPtr pData = Marshal.AllocCoTaskMem(sz);

                        if (Export.COp.Win32.GetRegionData(hRgn, sz, pData) > 0)
                        {
                            // In the RGNDATA header the rectangle count follows the 4-byte header
                            // size and 4-byte region type fields, hence offset 8.
                            int offset = 8;
                            IntPtr pPtr = IntPtr.Add(pData, offset);
                            int   NbRect = Marshal.ReadInt32(pPtr); ;

                            //Changing co-ordinate system of matrix from device region to pdf specification points i.e.; device point * 72/Resolution = Inch point * 20 = pdf specification point.
                            Matrix m1 = new Matrix(CurXm.eM11, CurXm.eM12, CurXm.eM21, CurXm.eM22, CurXm.eDx, CurXm.eDy);

                            // The region is in device units while the current PDF matrix already
                            // includes CurXm, so each corner is mapped through the inverse of
                            // CurXm first. If CurXm cannot be inverted, no clip is written at all.
                            if (m1.IsInvertible)
                            {
                                m1.Invert();

                                if (NbRect > 1)
                                {
                                    // The RGNDATA header is 32 bytes, so the rectangle array
                                    // starts there, and each rectangle is four 4-byte values,
                                    // hence the 16-byte step at the end of each pass.
                                    int Offset2 = 32;

                                    for (ic = 0; ic < NbRect; ++ic)
                                    {
                                        IntPtr pPtrSub;
                                        StrRectangle rect;

                                        pPtrSub = IntPtr.Add(pData, Offset2);

                                        rect = new StrRectangle();
                                        rect = (StrRectangle)Marshal.PtrToStructure(pPtrSub, typeof(StrRectangle));

                                        buf = "";
                                        pt.x = rect.BoundsLeft;
                                        pt.y = rect.BoundsTop;
                                        ApplyMatrix(m1, ref pt);
                                        // Each rectangle becomes a closed subpath: move to
                                        // top-left, lines round the four corners back to the
                                        // start, then "h". The y values are negated to match the
                                        // flipped page axis.
                                        buf += string.Format("{0} {1} m ", pt.x, -pt.y);

                                        pt.x = rect.BoundsRight;
                                        pt.y = rect.BoundsTop;
                                        ApplyMatrix(m1, ref pt);
                                        buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                        pt.x = rect.BoundsRight;
                                        pt.y = rect.BoundsBottom;
                                        ApplyMatrix(m1, ref pt);
                                        buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                        pt.x = rect.BoundsLeft;
                                        pt.y = rect.BoundsBottom;
                                        ApplyMatrix(m1, ref pt);
                                        buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                        pt.x = rect.BoundsLeft;
                                        pt.y = rect.BoundsTop;
                                        ApplyMatrix(m1, ref pt);
                                        buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                        buf += "h ";

                                        WritePdfText(pPdf, buf, false);

                                        Offset2 += 16;
                                    }

                                    // "W* n" makes the subpaths written above the clip using the
                                    // even-odd rule and ends the path without painting it.
                                    WritePdfText(pPdf, "W* n ", true);
                                }
                                else
                                {
                                    // For a region of one rectangle, the bounding rectangle stored
                                    // at offset 16 of the header equals that rectangle, so it is
                                    // read from there.
                                    int Offset3 = 16;
                                    IntPtr pPtrSub;
                                    StrRectangle rect;

                                    pPtrSub = IntPtr.Add(pData, Offset3);

                                    rect = new StrRectangle();
                                    rect = (StrRectangle)Marshal.PtrToStructure(pPtrSub, typeof(StrRectangle));

                                    buf = "";

                                    pt.x = rect.BoundsLeft;
                                    pt.y = rect.BoundsTop;
                                    ApplyMatrix(m1, ref pt);
                                    buf += string.Format("{0} {1} m ", pt.x, -pt.y);

                                    pt.x = rect.BoundsRight;
                                    pt.y = rect.BoundsTop;
                                    ApplyMatrix(m1, ref pt);
                                    buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                    pt.x = rect.BoundsRight;
                                    pt.y = rect.BoundsBottom;
                                    ApplyMatrix(m1, ref pt);
                                    buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                    pt.x = rect.BoundsLeft;
                                    pt.y = rect.BoundsBottom;
                                    ApplyMatrix(m1, ref pt);
                                    buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                    pt.x = rect.BoundsLeft;
                                    pt.y = rect.BoundsTop;
                                    ApplyMatrix(m1, ref pt);
                                    buf += string.Format("{0} {1} l ", pt.x, -pt.y);

                                    WritePdfText(pPdf, buf, false);

                                    WritePdfText(pPdf, "W* n ", true);
                                }
                            }
                        }
                        // The buffer is freed whether or not the second GetRegionData call
                        // succeeded, and the region handle is deleted even when no clip region was
                        // found.
                        Marshal.FreeCoTaskMem(pData);
                    }
                }

                Export.COp.Win32.DeleteObject(hRgn);
            }

            if (!WritingPath)
            {
                // The clip step above used hMetaDC as it stood before this call; it is refreshed
                // here before the path is read.
                hMetaDC = GetMetaDC();

                // With null buffers GetPath returns the number of points in the current path; a
                // path of zero or one point is not written.
                int count = Export.COp.Win32.GetPath(hMetaDC, IntPtr.Zero, IntPtr.Zero, 0);

                if (count > 1)
                {
                    // Each POINT takes 8 bytes, two 4-byte coordinates, and each point type takes
                    // one byte; one extra slot is allocated in both buffers.
                    IntPtr pp = Marshal.AllocCoTaskMem((count + 1) * 8);
                    IntPtr pt = Marshal.AllocCoTaskMem((count + 1) * 1);

                    // The start addresses are kept because pp and pt are advanced while reading
                    // and the original pointers are needed for FreeCoTaskMem.
                    IntPtr tppp = pp;
                    IntPtr tppt = pt;

                    Export.COp.Win32.GetPath(hMetaDC, pp, pt, count);

                    int[] x1 = new int[count + 1];
                    int[] y1 = new int[count + 1];
                    byte[] t1 = new byte[count + 1];

                    for (ic = 0; ic < count; ++ic)
                    {
                        x1[ic] = Marshal.ReadInt32(pp);
                        pp = IntPtr.Add(pp, 4);

                        y1[ic] = Marshal.ReadInt32(pp);
                        pp = IntPtr.Add(pp, 4);

                        t1[ic] = Marshal.ReadByte(pt);
                        pt = IntPtr.Add(pt, 1);
                    }

                    // When a path operation is pending, "n" ends the current PDF path without
                    // painting it before the new path is written.
                    if (PathFlag != PATH_NONE)
                    {
                        WritePdfText(pPdf, "n ", true);
                    }

                    // Path points are written as they come, integers with y negated; unlike the
                    // clip rectangles, no inverse matrix is applied to them.
                    for (ic = 0; ic < count; ++ic)
                    {
                        buf = "";

                        if (t1[ic] == PT_MOVETO)
                        {
                            buf += string.Format("{0} {1} m ", x1[ic], -y1[ic]);
                        }
                        else if (t1[ic] == PT_LINETO)
                        {
                            buf += string.Format("{0} {1} l ", x1[ic], -y1[ic]);
                        }
                        else if (t1[ic] == PT_BEZIERTO && (ic + 2) < count)
                        {
                            // A Bézier segment uses this point and the next two, and runs only
                            // when both exist. ic then skips ahead by 2, so the close-figure test
                            // below reads the third point's type. For types MOVETO, BEZIERTO,
                            // BEZIERTO, BEZIERTO with the close flag on the last, the output is
                            // "m", one "c", then "h".
                            buf += string.Format("{0} {1} {2} {3} {4} {5} c ",
                                x1[ic], -y1[ic],
                                x1[ic + 1], -y1[ic + 1],
                                x1[ic + 2], -y1[ic + 2]);
                            ic += 2;
                        }
                        if (True(t1[ic] & PT_CLOSEFIGURE))
                        {
                            buf += "h ";
                        }
                        if (buf.Length > 0)
                        {
                            // Only the write of the final point passes true as the second
                            // argument; all earlier segments pass false.
                            WritePdfText(pPdf, buf, (ic + 1) >= count);
                        }
                    }
                    Marshal.FreeCoTaskMem(tppp);
                    Marshal.FreeCoTaskMem(tppt);
                }
            }

            return true;
        }

        /// <summary>
        /// Saves the current transform, path flags, map mode, clip and brush into a new ClsState at
        /// index StateCount when that index is 0 to 49, then always increments the count. Pushes
        /// beyond 50 are only counted, so the matching pops restore nothing until the count falls
        /// back below 50.
        /// </summary>
        internal bool PushState()
        {
            ClsPdfOut pPdf = this.pPdf;

            if (pPdf.StateCount >= 0 && pPdf.StateCount < 50)
            {
                state[pPdf.StateCount] = new ClsState();

                state[pPdf.StateCount].sx = CurSx;
                state[pPdf.StateCount].sy = CurSy;
                state[pPdf.StateCount].tx = CurTx;
                state[pPdf.StateCount].ty = CurTy;

                state[pPdf.StateCount].PathFlag = PathFlag;
                state[pPdf.StateCount].PathWritten = PathWritten;
                state[pPdf.StateCount].WritingPath = WritingPath;
                state[pPdf.StateCount].PathEndWritten = PathEndWritten;

                state[pPdf.StateCount].xm = CurXm;
                state[pPdf.StateCount].StMapMode = CurMapMode;
                state[pPdf.StateCount].StIntersectClipRect = IntersectClipRect;
                state[pPdf.StateCount].StClipRect = ClipRect;
                state[pPdf.StateCount].StCurBrushIdx = CurBrushIdx;
            }
            pPdf.StateCount++;
            return true;
        }

        /// <summary>
        /// Changes the world transform only when no path is being recorded or the path end has been
        /// written. PDF "cm" concatenates, so the inverse of CurXm is written first to cancel it,
        /// then xm, leaving xm as the net transform. Both dy values are negated for the flipped
        /// axis. If CurXm cannot be inverted, xm is applied on top of it. When the guard fails,
        /// nothing is written and CurXm stays as it was.
        /// </summary>
        internal bool ResetWorldTransform(XFORM xm)
        {
            ClsPdfOut pPdf = this.pPdf;

            if (!WritingPath || PathEndWritten)
            {
                string buf2;
                Matrix m1 = new Matrix(CurXm.eM11, CurXm.eM12, CurXm.eM21, CurXm.eM22, CurXm.eDx, CurXm.eDy);

                if (m1.IsInvertible)
                {
                    m1.Invert();

                    // Matrix.Elements returns m11, m12, m21, m22, dx, dy in that order, matching
                    // the six operands of "cm".
                    float[] em = m1.Elements;

                    buf2 = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                        FloatToStr(em[0]), FloatToStr(em[1]), FloatToStr(em[2]), FloatToStr(em[3]), FloatToStr(em[4]), FloatToStr(-em[5]));

                    WritePdfText(pPdf, buf2, true);
                }

                buf2 = string.Format("{0} {1} {2} {3} {4} {5} cm ",
                    FloatToStr(xm.eM11), FloatToStr(xm.eM12), FloatToStr(xm.eM21), FloatToStr(xm.eM22), FloatToStr(xm.eDx), FloatToStr(-xm.eDy));
                WritePdfText(pPdf, buf2, true);

                CurXm = xm;
            }

            return true;
        }

        /// <summary>
        /// Combines the colour already at (x, y) on hMetaDC with the given source colour according
        /// to dwRop. It writes red, green and blue bytes at off and returns the offset just past
        /// them. The raster ops it handles are SRCPAINT, SRCAND, SRCINVERT, PATINVERT and
        /// MERGECOPY; for any other dwRop it writes no bytes and off does not advance.
        /// </summary>
        internal int SetBitmapPixel(byte[] pMem, int off, int x, int y, byte red, byte green, byte blue, uint PatColor, int dwRop)
        {
            uint pixel = Export.COp.Win32.GetPixel(hMetaDC, x, y);
            byte mred, mgreen, mblue, mred2, mgreen2, mblue2;
            int Diff = 8, Diff2 = 4;

            // GetPixel returns a COLORREF laid out as 0x00BBGGRR, so red is the lowest byte;
            // PatColor is unpacked the same way.
            mred2 = (byte)(pixel & 0xFF);
            mgreen2 = (byte)((pixel >> 8) & 0xFF);
            mblue2 = (byte)((pixel >> 16) & 0xFF);

            if (dwRop == SRCPAINT)
            {
                pMem[off++] = (byte)(mred2 | red);
                pMem[off++] = (byte)(mgreen2 | green);
                pMem[off++] = (byte)(mblue2 | blue);
            }
            else if (dwRop == SRCAND)
            {
                pMem[off++] = (byte)(mred2 & red);
                pMem[off++] = (byte)(mgreen2 & green);
                pMem[off++] = (byte)(mblue2 & blue);

            }
            else if (dwRop == SRCINVERT)
            {
                pMem[off++] = (byte)(mred2 ^ red);
                pMem[off++] = (byte)(mgreen2 ^ green);
                pMem[off++] = (byte)(mblue2 ^ blue);
            }
            else if (dwRop == PATINVERT)
            {
                mred = (byte)(PatColor & 0xFF);
                mgreen = (byte)((PatColor >> 8) & 0xFF);
                mblue = (byte)((PatColor >> 16) & 0xFF);

                pMem[off++] = (byte)(mred2 ^ mred);
                pMem[off++] = (byte)(mgreen2 ^ mgreen);
                pMem[off++] = (byte)(mblue2 ^ mblue);
            }
            else if (dwRop == MERGECOPY)
            {
                // In this branch the source colour is XORed with PatColor and the destination
                // pixel is not used.
                mred = (byte)(PatColor & 0xFF);
                mgreen = (byte)((PatColor >> 8) & 0xFF);
                mblue = (byte)((PatColor >> 16) & 0xFF);


                pMem[off++] = (byte)(red ^ mred);
                pMem[off++] = (byte)(green ^ mgreen);
                pMem[off++] = (byte)(blue ^ mblue);
            }

            // Each of the three bytes just written is rounded to the nearest multiple of 8, with
            // values of 251 and above set to 255. For example, 100 becomes (104 / 8) * 8 = 104, 99
            // becomes 96, and 252 becomes 255.
            for (int ic = 0; ic < 3; ic++)
            {
                byte res = pMem[off - ic - 1];

                if ((res < (255 - Diff2)))
                {
                    pMem[off - ic - 1] = (byte)(((res + Diff2) / Diff) * Diff);
                }
                else
                {
                    pMem[off - ic - 1] = 255;
                }
            }

            return off;
        }

        /// <summary>
        /// Joins LinkBase onto relative hyperlink URLs and always returns true. It leaves an entry
        /// untouched when there is no base, the entry is not a hyperlink, or the URL is empty. It
        /// also leaves URLs that start with a web or file prefix or a backslash, or that contain a
        /// colon anywhere, such as "C:\a". Web bases use '/' as the separator and all others '\'.
        /// With base "D:\out" and link "a\b.pdf" the result is "D:\out\a\b.pdf"; no separator is
        /// added when either side already supplies one.
        /// </summary>
        private bool SetLinkBase(int idx)
        {
            string HyperLink = "";
            char DirSep = '\\';

            if (LinkBase.Length > 0)
            {
                if (PdfLnk[idx].type != Pdf.HLINKPDF_HYPERLINK)
                    return true;

                HyperLink = PdfLnk[idx].url;
                int length = HyperLink.Length;

                if (length == 0)
                    return true;

                if (HyperLink.IndexOf("http://") == 0)
                    return true;

                if (HyperLink.IndexOf("https://") == 0)
                    return true;

                if (HyperLink.IndexOf("www.") == 0)
                    return true;

                if (HyperLink.IndexOf("file://") == 0)
                    return true;

                if (HyperLink[0] == '\\')
                    return true;

                for (int i = 0; i < length; ++i)
                {
                    if (HyperLink[i] == ':')
                        return true;
                }

                if (LinkBase.IndexOf("http://") == 0)
                    DirSep = '/';
                if (LinkBase.IndexOf("https://") == 0)
                    DirSep = '/';

                if (LinkBase.IndexOf("www.") == 0)
                    DirSep = '/';

                PdfLnk[idx].url = LinkBase;

                length = PdfLnk[idx].url.Length;

                if (length == 0)
                    return true;

                if (PdfLnk[idx].url[length - 1] != DirSep && HyperLink[0] != DirSep)
                {
                    PdfLnk[idx].url = PdfLnk[idx].url + DirSep;
                    length = PdfLnk[idx].url.Length;
                }

                PdfLnk[idx].url = PdfLnk[idx].url + HyperLink;
            }

            return true;
        }

        /// <summary>
        /// The colour is in COLORREF order 0x00BBGGRR, so 0x0000FF gives red 255 with green and
        /// blue 0. A new RGBQUAD replaces whatever was stored at idx.
        /// </summary>
        internal void SetSysColor(int idx, int clr)
        {
            SysColor[idx] = new RGBQUAD();
            SysColor[idx].rgbRed = (byte)(clr & 0xFF);
            SysColor[idx].rgbGreen = (byte)((clr >> 8) & 0xFF);
            SysColor[idx].rgbBlue = (byte)((clr >> 16) & 0xFF);
        }

        /// <summary>
        /// Forwards the arguments to CMisc.StcPrintf and returns its result.
        /// </summary>
        public static bool StcPrintf(params object[] msg)
        {
            return CMisc.StcPrintf(msg);
        }

        /// <summary>
        /// Sums count bytes as 4-byte words, rounding the word count up, so count 10 reads 3 words,
        /// 12 bytes, starting at off. The caller's data must extend to that rounded length. uint
        /// addition wraps modulo 2^32 in the default unchecked context, which such table checksums
        /// rely on.
        /// </summary>
        internal uint TableCheckSum(byte[] pData, int off, int count)
        {
            uint sum = 0;
            int count2 = (count + 3) / 4;

            for (int i = 0; i < count2; ++i)
            {
                uint val = MakeUint(pData, ref off);
                sum += val;
            }

            return sum;
        }

        /// <summary>
        /// For each glyph already listed for font idx, locates its glyf data through pGlyphOff and,
        /// when it is a compound glyph, adds every component glyph to the in-use table through
        /// AddToGlyphTable. pGlyphOff needs an entry at glyphIdx + 1 because that entry marks where
        /// the glyph ends. The loop bound TotalGlyphs is read again on every pass. If no glyf table
        /// is found, nothing is added.
        /// </summary>
        internal bool UpdateInUseGlyphTable(int idx, int[] pGlyphOff, int GlyphCount)
        {
            int PosGlyf;
            byte[] pFont = FontFile[idx].FontData;
            // These are the TrueType compound-glyph flag bits that decide the size of each
            // component record.
            int ARG_1_AND_2_ARE_WORDS = 0x0001;
            int WE_HAVE_A_SCALE = 0x0008;
            int MORE_COMPONENTS = 0x0020;
            int WE_HAVE_AN_X_AND_Y_SCALE = 0x0040;
            int WE_HAVE_A_TWO_BY_TWO = 0x0080;

            // Glyphs Loading

            int GlyphsOffset = GetFontTablePtr(pFont, "glyf", out PosGlyf);

            if (GlyphsOffset != 0)
            {
                for (int i = 0; i < FontFile[idx].TotalGlyphs; ++i)
                {
                    ushort glyphIdx = FontFile[idx].glyph[i];
                    int offset = pGlyphOff[glyphIdx];
                    int length = pGlyphOff[glyphIdx + 1] - offset;

                    // The offset becomes absolute within pFont. It is passed by ref, so after
                    // construction it points past what ClsGlyph read, and the component walk
                    // starts there.
                    offset += GlyphsOffset;
                    ClsGlyph glyph = new ClsGlyph(pFont, ref offset);

                    // A negative contour count marks a compound glyph in TrueType; simple glyphs
                    // add nothing further.
                    if (FixShort(glyph.NumContours) < 0)
                    {
                        int Offset2 = offset;

                        // Components are read until the walk passes this glyph's end offset, taken
                        // relative to the start of the glyf table.
                        while ((Offset2 - GlyphsOffset) < pGlyphOff[glyphIdx + 1])
                        {
                            ClsCompoundGlyph pGlyph2 = new ClsCompoundGlyph(pFont, ref Offset2);
                            ushort CompGlyphIdx = FixShort(pGlyph2.GlyphIdx);

                            // An out-of-range component index ends the walk for this glyph rather
                            // than being added.
                            if (CompGlyphIdx >= GlyphCount)
                                break;

                            AddToGlyphTable(IntPtr.Zero, idx, CompGlyphIdx, 0, 0, 0);

                            ushort flags = FixShort(pGlyph2.flags);

                            if (False(flags & MORE_COMPONENTS))
                                break;

                            // Skips the component's two arguments, two bytes each when
                            // ARG_1_AND_2_ARE_WORDS is set, otherwise one byte each. Then it skips
                            // the optional transform: a 2x2 matrix of four values, separate x and
                            // y scales, or a single scale, each value 2 bytes.
                            if (True(flags & ARG_1_AND_2_ARE_WORDS))
                            {
                                Offset2 += 2 * 2;
                            }
                            else
                            {
                                Offset2 += 2;
                            }
                            if (True(flags & WE_HAVE_A_TWO_BY_TWO))
                            {
                                Offset2 += 4 * 2;
                            }
                            else if (True(flags & WE_HAVE_AN_X_AND_Y_SCALE))
                            {
                                Offset2 += 2 * 2;
                            }
                            else if (True(flags & WE_HAVE_A_SCALE))
                            {
                                Offset2 += 2;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Returns true when every character of str at or above 32 can be mapped in the font. The
        /// check uses the first cmap table in the font data and, for characters the cmap check does
        /// not mark, the glyph index the device context reports. When pGlyphs is given it must hold
        /// at least 256 entries; it is cleared and then filled with single-byte glyph ids.
        /// Characters below 32 never fail the check.
        /// </summary>
        internal bool ValidateFontData(IntPtr hDC, byte[] FontData, int FontDataSize, ushort[] str, int StrSize, byte[] pGlyphs)
        {
            int i;
            // One extra slot is allocated, so a zero StrSize still yields a usable array.
            bool[] pStrValid = new bool[StrSize + 1];

            if (pGlyphs != null)
            {
                for (i = 0; i < 0x100; ++i)
                {
                    pGlyphs[i] = 0;
                }
            }

            for (i = 0; i < StrSize; ++i)
            {
                pStrValid[i] = false;
            }

            int offset = 0;
            ClsOffset pOff = new ClsOffset(FontData, ref offset);

            // The table directory entries follow the header and are read one after another, each
            // constructor advancing offset.
            int NumTables = FixShort(pOff.NumTables);

            for (i = 0; i < NumTables; ++i)
            {
                ClsTableDir pTab = new ClsTableDir(FontData, ref offset);
                string tag = pTab.type;
                int pos2 = FixLong(pTab.offset);
                int pos = pos2;
                int length = FixLong(pTab.length);

                // A table that would reach past the font data stops the directory scan, and the
                // method falls through to the device-context check.
                if ((pos + length) > FontDataSize)
                    break;

                if (tag == "cmap")
                {
                    ClsCmapHdr pMap = new ClsCmapHdr(FontData, ref pos);
                    int TableCnt = FixShort(pMap.NumSubtables);

                    // Only cmap version 0 with between 0 and 100 subtables is parsed; anything
                    // else ends the scan.
                    if (FixShort(pMap.version) != 0 || TableCnt < 0 || TableCnt > 100)
                        break;

                    for (int j = 0; j < TableCnt; ++j)
                    {
                        ClsCmapSubTable pSub = new ClsCmapSubTable(FontData, ref pos);
                        // Subtable offsets are relative to the start of the cmap table, so pos2 is
                        // added to make them absolute.
                        int sub_off = pos2 + (int)FixLong(pSub.offset);

                        if (sub_off >= FontDataSize)
                            break;

                        ushort tp = MakeUshort(FontData, ref sub_off);
                        int format = FixShort(tp);
                        int PlatformId = FixShort(pSub.PlatformId);
                        int PlatformSpecId = FixShort(pSub.PlatformSpecId);

                        // With an empty str, finding the Windows Unicode (platform 3, encoding 1)
                        // format 4 subtable stops the subtable loop.
                        if (PlatformId == 3 && PlatformSpecId == 1 && format == 4 && StrSize == 0)
                        {
                            break;
                        }

                        // Format 0 maps all 256 single-byte codes directly, so its glyph ids are
                        // copied into pGlyphs and every character below 256 counts as mapped.
                        if (format == 0)
                        {
                            sub_off = pos2 + (int)FixLong(pSub.offset);
                            ClsCmapFmt pFmt = new ClsCmapFmt(FontData, ref sub_off);

                            if (pGlyphs != null)
                            {
                                for (int k = 0; k < 256; ++k)
                                {
                                    pGlyphs[k] = pFmt.glyphs[k];
                                }
                            }

                            for (int k = 0; k < StrSize; ++k)
                            {
                                if (str[k] < 256)
                                    pStrValid[k] = true;
                            }
                        }
                        else if (format == 4)
                        {
                            ushort temp;
                            sub_off = pos2 + (int)FixLong(pSub.offset);

                            ClsCmapFmt4 pF4 = new ClsCmapFmt4(FontData, ref sub_off);

                            // The format 4 header stores twice the segment count, so a stored 20
                            // means 10 segments.
                            int segCount = FixShort(pF4.SegCount) / 2;

                            // Reading starts where ClsCmapFmt4 left sub_off, taken here as the
                            // start of the endCode array.
                            int tp3 = sub_off;
                            ushort[] endCode = new ushort[segCount + 1];

                            for (int k3 = 0; k3 < segCount; ++k3)
                            {
                                temp = MakeUshort(FontData, ref tp3);
                                endCode[k3] = FixShort(temp);
                            }

                            // The 2-byte reserved pad between the endCode and startCode arrays is
                            // read and discarded.
                            MakeUshort(FontData, ref tp3);

                            ushort[] startCode = new ushort[segCount + 1];
                            for (int k4 = 0; k4 < segCount; ++k4)
                            {
                                temp = MakeUshort(FontData, ref tp3);
                                startCode[k4] = FixShort(temp);
                            }

                            for (int k = 0; k < StrSize; ++k)
                            {
                                // Control characters below 32 are skipped and never need a
                                // mapping.
                                if (str[k] < 32)
                                    continue;

                                int i2;
                                for (i2 = 0; i2 < k; ++i2)
                                {
                                    if (str[i2] == str[k])
                                        break;
                                }

                                // A repeat of an earlier character is marked valid without
                                // searching the segments again.
                                if (i2 < k)
                                {
                                    pStrValid[k] = true;
                                    continue;
                                }

                                int j4;
                                for (j4 = 0; j4 < segCount; ++j4)
                                {
                                    if (startCode[j4] <= str[k] && endCode[j4] >= str[k])
                                    {
                                        pStrValid[k] = true;
                                        break;
                                    }
                                }

                                // The first character outside every segment stops this subtable's
                                // check. Later characters stay unmarked and are left to the
                                // device-context pass below.
                                if (j4 == segCount)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // Only the first cmap table is examined; the directory scan stops after it.
                    break;
                }
            }

            // Unmarked characters at or above 32 are checked on the device context. The check
            // fails when hDC is zero, when the glyph index is 0xFFFF, or, for characters below
            // 256, when the index does not fit in one byte; a fitting index is stored in pGlyphs.
            for (i = 0; i < StrSize; ++i)
            {
                if (str[i] >= 32 && !(pStrValid[i]))
                {
                    if (hDC == IntPtr.Zero)
                        break;

                    ushort idx = GetGlyphIndex(hDC, str[i]);

                    if (idx == 0xFFFF)
                        break;

                    if (str[i] < 0x100)
                    {
                        if (idx >= 0x100)
                            break;

                        if (pGlyphs != null)
                            pGlyphs[str[i]] = (byte)idx;
                    }
                }
            }

            // The loop reaches StrSize only when no character failed, so any break above makes the
            // result false.
            return i == StrSize;
        }
#endregion
    }
}
