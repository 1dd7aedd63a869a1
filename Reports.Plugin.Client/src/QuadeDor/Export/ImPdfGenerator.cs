/*
 * Translates Windows enhanced-metafile drawing records into PDF content-stream text, and keeps the
 * font, glyph, brush-handle and clip state that this output relies on. The drawing handlers read a
 * native record with Marshal.PtrToStructure and pick up the current pen and brush. The geometric
 * handlers then append PDF path operators to pPdf through WritePdfText, negating y values for
 * PDF's upward axis. Brush creation and deletion records maintain HandleTable and CurBrushIdx. The
 * font and font-file tables grow on demand and collect the characters and glyphs in use, which
 * CompressFontFile later uses to rebuild the font data. The constructor runs CommonInit, which
 * builds the helper objects and default properties before any record is handled.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
namespace QuadeDor.Export
{
    public partial class ImPdfGenerator : COp
    {
        /// <summary>
        /// Set only by DoExtSelectClipRgn, in logical units after DPtoLP conversion.
        /// </summary>
        internal RECT ClipRect;
        internal bool CropPict;
        /// <summary>
        /// Handle-table index of the current brush; DoDeleteObject resolves IDX_DC_BRUSH to it and
        /// resets it to IDX_NULL_BRUSH when that brush is deleted.
        /// </summary>
        internal uint CurBrushIdx;
        internal int CurMapMode;
        internal float CurSx;
        internal float CurSy;
        internal float CurTx;
        internal float CurTy;
        internal XFORM CurXm;
        internal bool DoAes;
        internal int EncKeyLen;
        internal bool encrypt;
        internal int ExtBaseHeight;
        internal int ExtExpand;
        internal int ExtFontId;
        internal bool FilterHpnRecords;
        /// <summary>
        /// Only the first TotalFonts / TotalFontFiles slots are filled; the arrays are allocated
        /// with MaxFonts / MaxFontFiles plus one slots.
        /// </summary>
        internal ClsPdfFont[] font;
        internal ClsFontFile[] FontFile;
        internal bool ForceCrLf;
        /// <summary>
        /// Indexed directly by the metafile handle number; DoCreateBrushIndirect grows it so the
        /// index fits and keeps HandleTableSize equal to its length.
        /// </summary>
        internal StrHandleTable[] HandleTable;
        internal int HandleTableSize;
        IntPtr hRefDC;
        internal bool InIE;
        internal bool InServer;
        internal bool IntersectClipRect;
        internal bool InWebHpn;
        internal int LastError;
        internal string LastMsgText;
        string LinkBase;
        internal int MaxFontFiles;
        internal int MaxFonts;
        internal int MaxPdfBkms;
        int MaxPdfLnks;
        internal int MaxPicts;
        internal int MaxSysColors;
        internal float MetaDevResX;
        internal float MetaDevResY;
        Metafile metafile;
        public Graphics MetaGr;
        internal int MetaLogResX;
        internal int MetaLogResY;
        internal float MetaSx;
        internal float MetaSy;
        /// <summary>
        /// Current point for ArcTo: ArcToBezier starts from it when no path is open and moves it to
        /// the arc's end point.
        /// </summary>
        internal int MoveToX;
        internal int MoveToY;
        internal int ObjContent;
        internal int ObjEnc;
        internal int ObjInfo;
        internal int ObjPageTable;
        internal int ObjResource;
        internal int ObjRoot;
        int PageFirstLnk;
        internal int PageHeight;
        internal float PageSx;
        internal float PageSy;
        internal float PageTx;
        internal float PageTy;
        internal int PageWidth;
        internal XFORM PathBeginXm;
        internal bool PathEndWritten;
        internal int PathFlag;
        internal bool PathWritten;
        internal int PdcFlags;
        internal StrPdfBkm[] PdfBkm;
        internal StrPdfHlink[] PdfLnk;
        internal uint PermFlagsOrg;
        internal ClsPdfPict[] pict;
        internal bool PictXparent;
        internal int PictXparentColor;
        internal int PictXparentId;
        internal bool played;
        internal ClsPdfOut pPdf;
        internal bool PropAES_128;
        internal string PropAuthor;
        internal bool PropBinaryHint;
        internal bool PropBookmark;
        internal int PropCharScale;
        internal bool PropCompressText;
        internal string PropCreDate;
        internal bool PropDoCaching;
        internal bool PropEmbedFonts;
        internal bool PropExactTextPlacement;
        internal bool PropHyperlink;
        internal string PropKeywords;
        internal bool PropMacCompatible;
        internal string PropModDate;
        internal bool PropMultiDoc;
        internal bool PropOpenBookmarkPane;
        internal string PropOwnerPassword;
        internal int PropPermFlags;
        internal string PropProducer;
        internal bool PropRC4_128;
        internal string PropSubject;
        internal string PropTitle;
        internal string PropUserPassword;
        internal int PropZoomFactor;
        internal EmfPlusRecordType RecType;
        internal int ScrResX;
        internal int ScrResY;
        internal int StartX;
        internal int StartY;
        internal int SubPictId;
        internal RGBQUAD[] SysColor;
        internal int TerPictId;
        internal int TotalFontFiles;
        internal int TotalFonts;
        internal int TotalPdfBkms;
        int TotalPdfLnks;
        internal int TotalPicts;
        internal int VpExtX;
        internal int VpExtY;
        internal int VpOrgX;
        internal int VpOrgY;
        internal int WebBandLimitHeight;
        internal int WebBandWidth;
        internal int WebDestHeight;
        internal int WebDestWidth;
        internal int WebExtraWidth;
        internal int WebPageBandNo;
        internal int WebRecCount;
        internal short[] WebRecY;
        internal int WinExtX;
        internal int WinExtY;
        internal int WinOrgX;
        internal int WinOrgY;
        internal bool WriteMatrix;
        /// <summary>
        /// While true, DoArc and DoEllipse write geometry but no paint operator, and DoArc skips
        /// its early return for a null pen and brush.
        /// </summary>
        internal bool WritingPath;
        internal bool debug = false;
        internal byte[] EncKey = new byte[16];
        internal byte[] FileId = new byte[16];
        /// <summary>
        /// Starts as zero and is fetched on first use by DoArc through GetMetaDC.
        /// </summary>
        IntPtr hMetaDC = IntPtr.Zero;
        internal string LicKey = "YOUR-LICENSE-KEY";
        internal string OutFile = "";
        internal byte[] OwnerString = new byte[32];
        internal int PdcOpFlags = 0;
        internal int RecNo = 0;
        /// <summary>
        /// Fixed 50-slot array; the ClsState entries themselves are not created here.
        /// </summary>
        internal ClsState[] state = new ClsState[50];
        internal byte[] UserString = new byte[32];
        //
        public ImPdfGenerator() : base()
        {
            e = this;
            CommonInit();
        }
        //
        internal bool AddToCharTable(int idx, ushort chr)
        {
            int i;
            int j;
            i = FontFile[idx].TotalChars;
            for (j = 0; j < i; j++)
            {
                if ((FontFile[idx].chars[j] == chr))
                {
                    break;
                }
            }
            // Reached only when the scan found no match, so each character is stored once.
            if ((j >= i))
            {
                if (((i + 1) 
                            >= FontFile[idx].MaxChars))
                {
                    int pos = (FontFile[idx].TotalChars + 100);
                    if ((FontFile[idx].chars == null))
                    {
                        FontFile[idx].chars = new ushort[(pos + 1)];
                    }
                    else
                    {
                        FontFile[idx].chars = ReAlloc(FontFile[idx].chars, (pos + 1));
                    }
                    FontFile[idx].MaxChars = pos;
                }
                FontFile[idx].chars[i] = chr;
                (FontFile[idx].TotalChars)++;
            }
            return true;
        }
        //
        internal int AddToFontFileTable(byte[] FontData, int FontDataSize, LOGFONT lFont, byte[] LowGlyphs)
        {
            int i;
            i = FontFileExists(FontData, FontDataSize, lFont, true);
            if ((i < 0))
            {
                // Need to allocate more descriptors?
                if ((TotalFontFiles >= (MaxFontFiles)))
                {
                    // Growth example: MaxFontFiles 40 gives nts 50. MaxFontFiles 0 gives nts 0,
                    // which is raised to TotalFontFiles + 10, so the first allocation holds 11
                    // slots.
                    int nts = MulDiv(MaxFontFiles, 5, 4);
                    // Old size *    1.25
                    if ((nts <= TotalFontFiles))
                    {
                        nts = (TotalFontFiles + 10);
                    }
                    if ((FontFile == null))
                    {
                        FontFile = new ClsFontFile[(nts + 1)];
                    }
                    else
                    {
                        FontFile = ReAlloc(FontFile, (nts + 1));
                    }
                    if ((FontFile == null))
                    {
                        PrintError(23, "AddToFontFileTable"); // Not enough memory
                        return -1;
                    }
                    MaxFontFiles = nts;
                }
                // The new entry always goes at the old TotalFontFiles, keeping used slots
                // contiguous from index 0.
                i = TotalFontFiles;
                // Initializes new entry
                TotalFontFiles = (TotalFontFiles + 1);
                FontFile[i] = new ClsFontFile();
                FontFile[i].FontData = FontData;
                FontFile[i].FontDataSize = FontDataSize;
                FontFile[i].lFont = lFont;
                FontFile[i].LowGlyphs = new byte[256];
                for (int j = 0; (j 
                            < 256); j++)
                {
                    FontFile[i].LowGlyphs[j] = LowGlyphs[j];
                }
                FontFile[i].ObjNbr = -1;
                FontFile[i].ExtFont = new int[(500 + 1)];
                FontFile[i].TotalExtFonts = 0;
                // A non-negative ExtFontId becomes the first external font id linked to this file;
                // otherwise the list starts empty.
                if ((ExtFontId >= 0))
                {
                    FontFile[i].ExtFont[0] = ExtFontId;
                    FontFile[i].TotalExtFonts = 1;
                }
            }
            return i;
        }
        //
        internal int AddToFontTable(string typeface, LOGFONT lFont, bool IsUnicode, int FontFileIdx)
        {
            int i;
            i = FontExists(typeface, lFont, IsUnicode, FontFileIdx);
            if ((i < 0))
            {
                // Need to allocate more descriptors?
                if ((TotalFonts >= (MaxFonts)))
                {
                    int nts = MulDiv(MaxFonts, 5, 4);
                    // Old size *    1.25
                    if ((nts <= TotalFonts))
                    {
                        nts = (TotalFonts + 10);
                    }
                    if ((font == null))
                    {
                        font = new ClsPdfFont[(nts + 1)];
                    }
                    else
                    {
                        font = ReAlloc(font, (nts + 1));
                    }
                    if ((font == null))
                    {
                        PrintError(23, "AddToFontTable"); // Not enough memory
                        return -1;
                    }
                    MaxFonts = nts;
                }
                i = TotalFonts;
                // Initializes new entry
                TotalFonts = (TotalFonts + 1);
                font[i] = new ClsPdfFont();
                font[i].typeface = typeface;
                font[i].lFont = lFont;
                font[i].IsUnicode = IsUnicode;
                font[i].FontFileIdx = FontFileIdx;
            }
            return i;
        }
        //
        internal bool AddToGlyphTable(IntPtr hDC, int idx, ushort glyph, ushort chr1, ushort chr2, ushort chr3)
        {
            int i;
            int j;
            i = FontFile[idx].TotalGlyphs;
            for (j = 0; (j < i); j++)
            {
                if ((FontFile[idx].glyph[j] == glyph))
                {
                    break;
                }
            }
            if ((j >= i))
            {
                //Need to check the charmap for the current font to see if the glyph 
                //supports the specified chr. If not, save it in chr1 for future
                //use by ToUnicode
                if (((((chr1 == 65535) 
                            && (chr2 == 65535)) 
                            && (chr3 == 65535)) 
                            && (hDC != IntPtr.Zero)))
                {
                    int k = 0;
                    for (; (k < 65535); k++)
                    {
                        if ((GetGlyphIndex(hDC, (ushort)k) == glyph))
                        {
                            break;
                        }
                    }
                    if ((k < 65535))
                    {
                        chr1 = (ushort)k;
                        chr2 = 0;
                    }
                    else
                    {
                        chr1 = glyph;
                        chr2 = 0;
                    }
                }
                // Uses the same growth rule as AddToCharTable (TotalGlyphs + 100, plus a spare
                // slot), applied to all four arrays so they stay the same length.
                if (((i + 1) 
                            >= FontFile[idx].MaxGlyphs))
                {
                    int pos = (FontFile[idx].TotalGlyphs + 100);
                    if ((FontFile[idx].glyph == null))
                    {
                        FontFile[idx].glyph = new ushort[(pos + 1)];
                    }
                    else
                    {
                        FontFile[idx].glyph = ReAlloc(FontFile[idx].glyph, (pos + 1));
                    }
                    if ((FontFile[idx].MapChar1 == null))
                    {
                        FontFile[idx].MapChar1 = new ushort[(pos + 1)];
                    }
                    else
                    {
                        FontFile[idx].MapChar1 = ReAlloc(FontFile[idx].MapChar1, (pos + 1));
                    }
                    if ((FontFile[idx].MapChar2 == null))
                    {
                        FontFile[idx].MapChar2 = new ushort[(pos + 1)];
                    }
                    else
                    {
                        FontFile[idx].MapChar2 = ReAlloc(FontFile[idx].MapChar2, (pos + 1));
                    }
                    if ((FontFile[idx].MapChar3 == null))
                    {
                        FontFile[idx].MapChar3 = new ushort[(pos + 1)];
                    }
                    else
                    {
                        FontFile[idx].MapChar3 = ReAlloc(FontFile[idx].MapChar3, (pos + 1));
                    }
                    FontFile[idx].MaxGlyphs = pos;
                }
                FontFile[idx].glyph[i] = glyph;
                FontFile[idx].MapChar1[i] = chr1;
                FontFile[idx].MapChar2[i] = chr2;
                FontFile[idx].MapChar3[i] = chr3;
                (FontFile[idx].TotalGlyphs)++;
            }
            return true;
        }
        //
        internal bool ApplyMatrix(System.Drawing.Drawing2D.Matrix xm, ref OP_POINT pt)
        {
            float[] vals;
            int x;
            int y;
            vals = xm.Elements;
            x = (int)((vals[0] * pt.x) 
                        + (vals[2] * pt.y) + vals[4]);
            y = (int)((vals[1] * pt.x) 
                        + (vals[3] * pt.y) + vals[5]);
            pt.x = x;
            pt.y = y;
            return true;
        }
        //
        internal bool ArcToBezier(double ang1, double ang2, int HalfW, int HalfH, int CtrX, int CtrY, ref string str, bool IsPie, bool IsArcTo)
        {
            OP_POINT pt1;
            OP_POINT pt2;
            OP_POINT ptc1;
            OP_POINT ptc2;
            double a;
            double a1;
            double a2;
            a1 = ((GetAltAngle(ang1, HalfW, HalfH) * PI) 
                        / 180);
            a2 = ((GetAltAngle(ang2, HalfW, HalfH) * PI) 
                        / 180);
            // Point1
            pt1.x = (int)((HalfW
                        * System.Math.Cos(a1)));
            pt1.y = (int)((HalfH
                        * System.Math.Sin(a1)));
            // Point2
            pt2.x = (int)((HalfW
                        * System.Math.Cos(a2)));
            pt2.y = (int)((HalfH
                        * System.Math.Sin(a2)));
            // Calc tangent Point1
            a = ((System.Math.Sin((a2 - a1))
                        * (System.Math.Sqrt((4 + 3 * System.Math.Tan(((a2 - a1) / 2)) * System.Math.Tan(((a2 - a1) / 2)))) - 1)) / 3);
            // Control points step from each end along the tangent direction (-W sin a, H cos a);
            // the second is subtracted because it lies before pt2 along the direction of travel.
            ptc1.x = (pt1.x + (int)((a * (-HalfW * System.Math.Sin(a1)))));
            ptc1.y = (pt1.y + (int)((a * (HalfH * System.Math.Cos(a1)))));
            // Calc tangent Point2
            ptc2.x = (pt2.x - (int)((a * (-HalfW * System.Math.Sin(a2)))));
            ptc2.y = (pt2.y - (int)((a * (HalfH * System.Math.Cos(a2)))));
            // Moves the points to the centre and flips y into device y-down; the -y in each format
            // string then turns device y into PDF's upward y.
            pt1.x = (pt1.x + CtrX);
            pt1.y = (CtrY - pt1.y);
            pt2.x = (pt2.x + CtrX);
            pt2.y = (CtrY - pt2.y);
            ptc1.x = (ptc1.x + CtrX);
            ptc1.y = (CtrY - ptc1.y);
            ptc2.x = (ptc2.x + CtrX);
            ptc2.y = (CtrY - ptc2.y);
            // An empty str means this segment starts the figure. A pie draws a line from the
            // centre, which DoArc writes before this text, to the arc start. An ArcTo draws a line
            // from the current point, adding a moveto when no path is open. A plain arc moves to
            // its start. A non-empty str continues from the previous end, so only the control
            // points and end are appended.
            if ((str.Length == 0))
            {
                if (IsPie)
                {
                    str = (str + string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ", pt1.x, -pt1.y, ptc1.x, -ptc1.y, ptc2.x, -ptc2.y, pt2.x, -pt2.y));
                }
                else
                {
                    if (IsArcTo)
                    {
                        if (!WritingPath)
                        {
                            str = (str + string.Format("{0} {1} m ", MoveToX, -MoveToY));
                        }
                        str = (str + string.Format("{0} {1} l {2} {3} {4} {5} {6} {7} c ", pt1.x, -pt1.y, ptc1.x, -ptc1.y, ptc2.x, -ptc2.y, pt2.x, -pt2.y));
                    }
                    else
                    {
                        str = (str + string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ", pt1.x, -pt1.y, ptc1.x, -ptc1.y, ptc2.x, -ptc2.y, pt2.x, -pt2.y));
                    }
                }
            }
            else
            {
                str = (str + string.Format("{0} {1} {2} {3} {4} {5} c ", ptc1.x, -ptc1.y, ptc2.x, -ptc2.y, pt2.x, -pt2.y));
            }
            // ArcTo leaves the current point at the arc end, so the next ArcTo starts there.
            if (IsArcTo)
            {
                this.MoveToX = pt2.x;
                this.MoveToY = pt2.y;
            }
            return true;
        }
        //
        private void CommonInit()
        {
            dfl = new CDfl(this);
            enc = new CEnc(this);
            pdo = new CPdo(this);
            misc = new CMisc(this);
            dfl.SetRef();
            enc.SetRef();
            pdo.SetRef();
            misc.SetRef();
            this.PropMacCompatible = false;
            this.PropOwnerPassword = "";
            this.PropUserPassword = "";
            this.PropPermFlags = 0;
            this.PropZoomFactor = UNICHAR_DEF_WIDTH;
            this.PropCharScale = 100;
            this.PropBookmark = true;
            this.PropOpenBookmarkPane = true;
            this.PropHyperlink = true;
            this.PropEmbedFonts = false;
            this.PropExactTextPlacement = false;
            this.PropBinaryHint = false;
            this.PropDoCaching = true;
            this.PropMultiDoc = false;
            this.PropRC4_128 = false;
            this.PropAES_128 = false;
            this.LinkBase = "";
            //Array stuff
            MaxSysColors = 20;
            SysColor = new RGBQUAD[20];
            SetSysColor(0, 0);            // Rgb(0x00, 0x00, 0x00)
            SetSysColor(1, 0x00FFFFFF);   // Rgb(0xFF, 0xFF, 0xFF)
            SetSysColor(2, 0x000000FF);   // Rgb(0xFF, 0x00, 0x00)
            SetSysColor(3, 0x0000FF00);   // Rgb(0x00, 0xFF, 0x00)
            SetSysColor(4, 0x0000FFFF);   // Rgb(0xFF, 0xFF, 0x00)
            SetSysColor(5, 0x00FF0000);   // Rgb(0x00, 0x00, 0xFF)
            SetSysColor(6, 0x00FF00FF);   // Rgb(0xFF, 0x00, 0xFF)
            SetSysColor(7, 0x00FFFF00);   // Rgb(0x00, 0xFF, 0xFF)
            SetSysColor(8, 0x00808080);   // Rgb(0x80, 0x80, 0x80)
            SetSysColor(9, 0x00C0C0C0);   // Rgb(0xC0, 0xC0, 0xC0)
            SetSysColor(10, 0x00000080);  // Rgb(0x80, 0x00, 0x00)
            SetSysColor(11, 0x00008000);  // Rgb(0x00, 0x80, 0x00)
            SetSysColor(12, 0x00008080);  // Rgb(0x80, 0x80, 0x00)
            SetSysColor(13, 0x00800000);  // Rgb(0x00, 0x00, 0x80)
            SetSysColor(14, 0x00800080);  // Rgb(0x80, 0x00, 0x80)
            SetSysColor(15, 0x00808000);  // Rgb(0x00, 0x80, 0x80)
            SetSysColor(16, 0x00C0DCC0);  // Rgb(0xC0, 0xDC, 0xC0)
            SetSysColor(17, 0x00F0C8A4);  // Rgb(0xA4, 0xC8, 0xF0)
            SetSysColor(18, 0x00F0FBFF);  // Rgb(0xFF, 0xFB, 0xF0)
            SetSysColor(19, 0x00A4A0A0);  // Rgb(0xA0, 0xA0, 0xA4) 

        }
        //
        internal bool CompressFontFile(int idx)
        {
            int j;
            int i;
            int NewFontDataSize;
            byte[] DataPtr;
            DataPtr = FontFile[idx].FontData;
            i = FontFile[idx].FontDataSize;
            int ptr = 0;
            // maxp holds the glyph count 4 bytes in, and head holds the loca format flag 50 bytes
            // in; each raw value is converted before use.
            ptr = GetFontTablePtr(DataPtr, "maxp", out _) + 4;
            int p = MakeUshort(DataPtr, ref ptr);
            p = FixShort((ushort)p);
            ptr = GetFontTablePtr(DataPtr, "head", out _) + 50;
            uint f = MakeUshort(DataPtr, ref ptr);
            f = FixShort((ushort)f);
            // When True(f) holds, loca entries are 32-bit; otherwise they are 16-bit values
            // storing half the real offset, which is why they are doubled below. For example, a
            // decoded short entry of 16 becomes offset 32.
            bool IsLongFormat = True((int)f);
            int[] gofile = new int[(p + 1)];
            ptr = GetFontTablePtr(FontFile[idx].FontData, "loca", out _);
            // Build Original Glyph Offsets
            for (j = 0; (j
                        < (p + 1)); j++)
            {
                if (IsLongFormat)
                {
                    f = MakeUint(FontFile[idx].FontData, ref ptr);
                    gofile[j] = FixLong((int)f);
                }
                else
                {
                    ushort w = MakeUshort(FontFile[idx].FontData, ref ptr);
                    gofile[j] = (2 * FixShort(w));
                }
            }
            // Glyph 0 is added with character slots 0 and no device context, so the code-point
            // search in AddToGlyphTable is skipped. Because duplicates are checked, the call adds
            // nothing if glyph 0 is already listed.
            AddToGlyphTable(IntPtr.Zero, idx, 0, 0, 0, 0);
            UpdateInUseGlyphTable(idx, gofile, p);
            // Sort Glyph table
            int i1 = FontFile[idx].TotalGlyphs;
            ushort[] g1 = FontFile[idx].glyph;
            ushort[] mp11 = FontFile[idx].MapChar1;
            ushort[] mp21 = FontFile[idx].MapChar2;
            ushort[] mp31 = FontFile[idx].MapChar3;
            // Exchange sort by glyph number, ascending. The three MapChar arrays are swapped in
            // step so each glyph keeps its characters. It takes quadratic time in the number of
            // used glyphs.
            for (j = 0; (j < i1); j++)
            {
                for (int i2 = (j + 1); (i2 < i1); i2++)
                {
                    if ((g1[i2] < g1[j]))
                    {
                        ushort t;
                        t = g1[j];
                        g1[j] = g1[i2];
                        g1[i2] = t;
                        t = mp11[j];
                        mp11[j] = mp11[i2];
                        mp11[i2] = t;
                        t = mp21[j];
                        mp21[j] = mp21[i2];
                        mp21[i2] = t;
                        t = mp31[j];
                        mp31[j] = mp31[i2];
                        mp31[i2] = t;
                    }
                }
            }
            DataPtr = GenerateCompressedFontData(idx, gofile, p, out NewFontDataSize);
            FontFile[idx].FontData = DataPtr;
            FontFile[idx].FontDataSize = NewFontDataSize;
            return true;
        }
        //
        internal void DispMetaRecType(EmfPlusRecordType id, bool WriteToPdf)
        {
            string s = null;
            ClsPdfOut _this = pPdf;
            s = id.ToString();
            if (WriteToPdf)
            {
                WritePdfText(_this, " ", true);
                WritePdfText(_this, "%", false);
                WritePdfText(_this, (s + (" (" + (RecNo + ")"))), true);
            }
            else
            {
                OurPrintf(s);
            }
        }
        //
        protected void Dispose(bool disposing)
        {
        }
        //
        internal bool DoAlphaBlend(int DataSize, IntPtr pData)
        {
            ClsPdfOut _this = pPdf;
            int cbSize = 8;
            StrAlphaBlend ab;
            ab = new StrAlphaBlend();
            ab = (StrAlphaBlend)Marshal.PtrToStructure(pData, typeof(StrAlphaBlend));
            if ((ab.cbBitsSrc != 0)
                        && (!IsInRecord(DataSize, cbSize, ab.offBmiSrc, 1)
                        || !IsInRecord(DataSize, cbSize, ab.offBitsSrc, ab.cbBitsSrc)))
            {
                return false;
            }
            // Example: an offBmiSrc of 100 points 92 bytes into pData.
            uint offset = (ab.offBmiSrc - (uint)cbSize);
            IntPtr pSource_Bmi = IntPtr.Add(pData, (int)offset);
            offset = (ab.offBitsSrc - (uint)cbSize);
            IntPtr pSourceBits = IntPtr.Add(pData, (int)offset);
            var SourceBits = new byte[ab.cbBitsSrc];
            Marshal.Copy(IntPtr.Add(pData, (int)offset), SourceBits, 0, (int)ab.cbBitsSrc);
            return WriteImage2(ab.xSrc, ab.ySrc, ab.cxSrc, ab.cySrc, ab.xDest, ab.yDest, ab.cxDest, ab.cyDest, pSource_Bmi, pSourceBits, SourceBits, (int)ab.dwRop, (int)ab.iUsageSrc, true);
        }
        //
        internal bool DoArc(int DataSize, IntPtr pData, bool IsPie, bool IsArcTo)
        {
            bool IsNullPen;
            bool IsNullBrush;
            ClsPdfOut _this = pPdf;
            string Cad = "";
            bool ClockWise = false;
            StrArc ar;
            ar = new StrArc();
            ar = (StrArc)Marshal.PtrToStructure(pData, typeof(StrArc));
            OP_POINT pt1 = ar.ptlStart;
            OP_POINT pt2 = ar.ptlEnd;
            if (False(hMetaDC))
            {
                hMetaDC = GetMetaDC();
            }
            ClockWise = (2 == (Win32.GetArcDirection(hMetaDC)));
            LOGPEN lPen = GetLogPen(out IsNullPen);
            LOGBRUSH lBrush = GetLogBrush(out IsNullBrush);
            // With neither pen nor brush nothing would be painted, so the record is skipped
            // outside a path; inside a path the geometry is still written.
            if ((!WritingPath 
                        & (IsNullPen & IsNullBrush)))
            {
                return true;
            }
            // Set Color Pen and Brush
            if (!IsNullBrush)
            {
                WriteColor(lBrush.lbColor, false);
            }
            if (!IsNullPen)
            {
                WriteColor(lPen.lopnColor, true);
            }
            // The pen width becomes the PDF line width (w), and 1 J selects round line caps.
            Cad = string.Format("{0} w 1 J ", lPen.lopnWidthX);
            WritePdfText(_this, Cad, false);
            int x1 = ar.rclBox.left;
            int y1 = ar.rclBox.top;
            int x2 = (ar.rclBox.right 
                        - ar.rclBox.left);
            int y2 = (ar.rclBox.bottom 
                        - ar.rclBox.top);
            int w2 = x2 / 2;
            int h2 = y2 / 2;
            // The control-point offset for whole quadrants is 0.57 of each half-axis, close to the
            // usual 0.552 circle constant.
            double k = 0.57d;
            int xa = (int)((w2 * k));
            int ya = (int)((h2 * k));
            int xc = (ar.rclBox.left
                        + (x2 / 2));
            int yc = (ar.rclBox.top
                        + (y2 / 2));
            double alpha = GetAngleD(xc, yc, pt1.x, pt1.y);
            double beta = GetAngleD(xc, yc, pt2.x, pt2.y);
            if ((alpha == beta))
            {
                double a1 = GetAngleD(xc, yc, pt1.x, pt1.y);
                double a2 = GetAngleD(xc, yc, pt2.x, pt2.y);
                if ((a1 > a2))
                {
                    alpha = (alpha + 1);
                }
                else
                {
                    if ((a2 > a1))
                    {
                        beta = (beta + 1);
                    }
                }
            }
            int qn1 = GetAngleQuad(alpha);
            int qn2 = GetAngleQuad(beta);
            // One segment suffices when both angles share a quadrant and the travel direction
            // reaches the end without wrapping: clockwise needs alpha > beta, counter-clockwise
            // needs beta > alpha. Clockwise from 30 to 60 fails this test, because that arc goes
            // the long way round, so the loop handles it.
            if ((((qn1 == qn2) && (alpha != beta)) && ((ClockWise && (alpha > beta)) || (!ClockWise && (beta > alpha)))))
            {
                Cad = "";
                ArcToBezier(alpha, beta, w2, h2, xc, yc, ref Cad, IsPie, IsArcTo);
            }
            else
            {
                Cad = "";
                int Rq = qn1;
                // Trace for counter-clockwise from 30 to 200, where the switch boundaries treat
                // quadrant Rq as Rq*90 to Rq*90+90. Rq 0 emits 30→90, Rq 1 emits a whole quadrant,
                // and Rq 2 equals qn2, so it emits 180→200 and breaks. The loop ends only on
                // reaching qn2 after the first segment, so an arc whose angles share a quadrant
                // wraps through all four.
                do
                {
                    double aa;
                    double ba;
                    if (ClockWise)
                    {
                        // Clockwise travel lowers the angle. The first segment runs from alpha
                        // down to Rq*90, and the last from the quadrant's upper boundary (0 for
                        // quadrant 3) down to beta. Rq steps down and wraps from 0 to 3.
                        if ((Cad.Length == 0))
                        {
                            aa = alpha;
                            ba = 0;
                            switch (Rq)
                            {
                                case 0:
                                    ba = 0;
                                    break;
                                case 1:
                                    ba = 90;
                                    break;
                                case 2:
                                    ba = 180;
                                    break;
                                case 3:
                                    ba = 270;
                                    break;
                            }
                            ArcToBezier(aa, ba, w2, h2, xc, yc, ref Cad, IsPie, IsArcTo);
                        }
                        else
                        {
                            if ((Rq == qn2))
                            {
                                ba = beta;
                                aa = 0;
                                if ((Rq == 0))
                                {
                                    aa = 90;
                                }
                                if ((Rq == 1))
                                {
                                    aa = 180;
                                }
                                if ((Rq == 2))
                                {
                                    aa = 270;
                                }
                                if ((Rq == 3))
                                {
                                    aa = 0;
                                }
                                ArcToBezier(aa, ba, w2, h2, xc, yc, ref Cad, IsPie, IsArcTo);
                                break;
                            }
                            else
                            {
                                DrawEllipseQuad(Rq, ref Cad, x1, y1, x2, y2, xa, ya, ClockWise, IsPie);
                            }
                        }
                        Rq--;
                        if ((Rq < 0))
                        {
                            Rq = 3;
                        }
                    }
                    else
                    {
                        // Clockwise false
                        if ((Cad.Length == 0))
                        {
                            aa = alpha;
                            ba = 0;
                            switch (Rq)
                            {
                                case 0:
                                    ba = 90;
                                    break;
                                case 1:
                                    ba = 180;
                                    break;
                                case 2:
                                    ba = 270;
                                    break;
                                case 3:
                                    ba = 0;
                                    break;
                            }
                            ArcToBezier(aa, ba, w2, h2, xc, yc, ref Cad, IsPie, IsArcTo);
                        }
                        else
                        {
                            if ((Rq == qn2))
                            {
                                ba = beta;
                                aa = 0;
                                if ((Rq == 0))
                                {
                                    aa = 0;
                                }
                                if ((Rq == 1))
                                {
                                    aa = 90;
                                }
                                if ((Rq == 2))
                                {
                                    aa = 180;
                                }
                                if ((Rq == 3))
                                {
                                    aa = 270;
                                }
                                ArcToBezier(aa, ba, w2, h2, xc, yc, ref Cad, IsPie, IsArcTo);
                                break;
                            }
                            else
                            {
                                DrawEllipseQuad(Rq, ref Cad, x1, y1, x2, y2, xa, ya, ClockWise, IsPie);
                            }
                        }
                        // If Clockwise
                        Rq++;
                        if ((Rq > 3))
                        {
                            Rq = 0;
                        }
                    }
                } while (true);
            }
            // A pie first sets the centre as the start point: a lineto when a path is open,
            // otherwise a moveto. The arc text's leading line then draws one radius, and the
            // appended line back to the centre draws the other.
            if (IsPie)
            {
                string cad;
                if (WritingPath)
                {
                    cad = string.Format("{0} {1} l ", xc, -yc);
                }
                else
                {
                    cad = string.Format("{0} {1} m ", xc, -yc);
                }
                WritePdfText(_this, cad, false);
                Cad = (Cad + string.Format("{0} {1} l ", xc, -yc));
            }
            WritePdfText(_this, Cad, false);
            // An open arc is never filled, so it is treated as brushless when the paint operator
            // is chosen.
            if (!IsPie)
            {
                IsNullBrush = true;
            }
            // Paint operators: f fills, S strokes (h S closes a pie first), and B fills and
            // strokes. Inside a path none is written here.
            if (!WritingPath)
            {
                if ((IsNullPen != false 
                            & IsNullBrush == false))
                {
                    WritePdfText(_this, "f ", false);
                }
                else
                {
                    if ((IsNullPen == false 
                                & IsNullBrush))
                    {
                        WritePdfText(_this, (IsPie ? "h S " : "S "), false);
                    }
                    else
                    {
                        WritePdfText(_this, "B ", false);
                    }
                }
            }
            return true;
        }
        //
        internal bool DoBitBlt(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData)
        {
            ClsPdfOut _this = pPdf;
            int cbSize = 8;
            StrBitBlt bb;
            bb = new StrBitBlt();
            bb = (StrBitBlt)Marshal.PtrToStructure(pData, typeof(StrBitBlt));
            if ((bb.cbBitsSrc != 0)
                        && (!IsInRecord(DataSize, cbSize, bb.offBmiSrc, 1)
                        || !IsInRecord(DataSize, cbSize, bb.offBitsSrc, bb.cbBitsSrc)))
            {
                return false;
            }
            uint offset = (bb.offBmiSrc - (uint)cbSize);
            IntPtr pSource_Bmi = IntPtr.Add(pData, (int)offset);
            offset = (bb.offBitsSrc - (uint)cbSize);
            IntPtr pSourceBits = IntPtr.Add(pData, (int)offset);
            var SourceBits = new byte[bb.cbBitsSrc];
            Marshal.Copy(IntPtr.Add(pData, (int)offset), SourceBits, 0, (int)bb.cbBitsSrc);
            return WriteImage(bb.xSrc, bb.ySrc, bb.cxDest, bb.cyDest, bb.xDest, bb.yDest, bb.cxDest, bb.cyDest, pSource_Bmi, pSourceBits, SourceBits, (int)bb.dwRop, (int)bb.iUsageSrc);
        }
        //
        private static bool IsInRecord(int DataSize, int cbSize, uint off, uint len)
        {
            return (off >= cbSize) && (((long)off - cbSize + len) <= DataSize);
        }
        //
        internal bool DoCreateBrushIndirect(int DataSize, IntPtr pData)
        {
            uint hIdx = (uint)Marshal.ReadInt32(pData);
            pData = IntPtr.Add(pData, Marshal.SizeOf(hIdx));
            if (!True((hIdx & IDX_WHITE_BRUSH)))
            {
                //Store Brush in Handle Table
                if ((hIdx >= HandleTableSize))
                {
                    int prevsize = HandleTableSize;
                    HandleTable = ReAlloc(HandleTable, ((int)hIdx + 1));
                    HandleTableSize = HandleTable.Length;
                    for (int j = prevsize; j < HandleTableSize; j++)
                    {
                        HandleTable[j] = new StrHandleTable();
                    }
                }
                HandleTable[(int)hIdx].InUse = true;
                HandleTable[(int)hIdx].IsBrush = true;
                LOGBRUSH bh;
                bh = new LOGBRUSH();
                bh = (LOGBRUSH)Marshal.PtrToStructure(pData, typeof(LOGBRUSH));
                HandleTable[(int)hIdx].style = bh.lbStyle;
                HandleTable[(int)hIdx].color = bh.lbColor;
            }
            return true;
        }
        //
        internal bool DoDeleteObject(int DataSize, IntPtr pData)
        {
            uint hIdx = (uint)Marshal.ReadInt32(pData);
            if ((hIdx == IDX_DC_BRUSH))
            {
                hIdx = CurBrushIdx;
            }
            if ((hIdx == CurBrushIdx))
            {
                CurBrushIdx = IDX_NULL_BRUSH;
            }
            if ((!True(hIdx & IDX_WHITE_BRUSH) 
                        && (hIdx < HandleTableSize)))
            {
                if (HandleTable[(int)hIdx].InUse)
                {
                    HandleTable[(int)hIdx].InUse = false;
                }
            }
            return true;
        }
        //
        internal bool DoEllipse(int DataSize, IntPtr pData)
        {
            bool IsNullPen;
            bool IsNullBrush;
            ClsPdfOut _this = pPdf;
            string Cad = "";
            StrRectangle rc;
            rc = new StrRectangle();
            rc = (StrRectangle)Marshal.PtrToStructure(pData, typeof(StrRectangle));
            LOGPEN lPen = GetLogPen(out IsNullPen);
            LOGBRUSH lBrush = GetLogBrush(out IsNullBrush);
            if ((IsNullPen == false
                        || IsNullBrush == false))
            {
                // Set Color Pen and Brush
                if (!IsNullBrush)
                {
                    WriteColor(lBrush.lbColor, false);
                }
                if (!IsNullPen)
                {
                    WriteColor(lPen.lopnColor, true);
                }
                Cad = string.Format("{0} w 1 J ", lPen.lopnWidthX);
                WritePdfText(_this, Cad, false);
                // Gen the ellipse path
                var x1 = rc.BoundsLeft;
                var y1 =rc.BoundsTop;
                var x2 = (rc.BoundsRight - rc.BoundsLeft);
                var y2 = (rc.BoundsBottom - rc.BoundsTop);
                var w2 = x2 / 2;
                var h2 = y2 / 2;
                // Control points sit 0.57 of a half-axis from each midpoint along the box edge.
                // Example: the box 0,0 to 100,60 gives w2 50, h2 30, xa 28 and ya 17, so the first
                // curve is 0 -30 m 0 -13 22 0 50 0 c.
                float k = 0.57F;
                var xa = (int)(w2 * k);
                var ya = (int)(h2 * k);
                var xx1 = x1;
                var yy1 = (y1 + h2);
                var xx2 = x1;
                var yy2 = ((y1 + h2)
                            - ya);
                var xx3 = (x1
                            + (w2 - xa));
                var yy3 = y1;
                var xx4 = (x1 + w2);
                var yy4 = y1;
                Cad = (Cad + string.Format("{0} {1} m {2} {3} {4} {5} {6} {7} c ", xx1, -yy1, xx2, -yy2, xx3, -yy3, xx4, -yy4));
                xx1 = (x1 + w2);
                yy1 = y1;
                xx2 = (x1
                            + (w2 + xa));
                yy2 = y1;
                xx3 = (x1 + x2);
                yy3 = ((y1 + h2)
                            - ya);
                xx4 = (x1 + x2);
                yy4 = (y1 + h2);
                // Later curves continue from the previous end point, so only their control points
                // and end are formatted.
                Cad = (Cad + string.Format("{0} {1} {2} {3} {4} {5} c ", xx2, -yy2, xx3, -yy3, xx4, -yy4));
                xx1 = (x1 + x2);
                yy1 = (y1 + h2);
                xx2 = (x1 + x2);
                yy2 = ((y1 + h2)
                            + ya);
                xx3 = (x1
                            + (w2 + xa));
                yy3 = (y1 + y2);
                xx4 = (x1 + w2);
                yy4 = (y1 + y2);
                Cad = (Cad + string.Format("{0} {1} {2} {3} {4} {5} c ", xx2, -yy2, xx3, -yy3, xx4, -yy4));
                xx1 = (x1 + w2);
                yy1 = (y1 + y2);
                xx2 = (x1
                            + (w2 - xa));
                yy2 = (y1 + y2);
                xx3 = x1;
                yy3 = ((y1 + h2)
                            + ya);
                xx4 = x1;
                yy4 = (y1 + h2);
                Cad = (Cad + string.Format("{0} {1} {2} {3} {4} {5} c ", xx2, -yy2, xx3, -yy3, xx4, -yy4));
                WritePdfText(_this, Cad, false);
                // Same paint choice as DoArc, except that a pen-only ellipse always closes with h
                // S.
                if (!WritingPath)
                {
                    if ((IsNullPen != false 
                                & IsNullBrush == false))
                    {
                        WritePdfText(_this, "f ", false);
                    }
                    else
                    {
                        if ((IsNullPen == false 
                                    & IsNullBrush))
                        {
                            WritePdfText(_this, "h S ", false);
                        }
                        else
                        {
                            WritePdfText(_this, "B ", false);
                        }
                    }
                }
            }
            return true;
        }
        //
        internal bool DoExtSelectClipRgn(StrRectangle rect)
        {
            OP_POINT[] a1 = new OP_POINT[2];
            a1[0].x = rect.BoundsLeft;
            a1[0].y = rect.BoundsTop;
            a1[1].x = rect.BoundsRight;
            a1[1].y = rect.BoundsBottom;
            DPtoLP(a1, 2);
            ClipRect.left = a1[0].x;
            ClipRect.top = a1[0].y;
            ClipRect.right = a1[1].x;
            ClipRect.bottom = a1[1].y;
            IntersectClipRect = true;
            CropPict = false;
            return true;
        }

    }
}
