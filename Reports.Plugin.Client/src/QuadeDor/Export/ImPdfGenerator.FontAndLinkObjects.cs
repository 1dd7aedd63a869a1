/*
 * Writes the PDF objects for fonts, ToUnicode CMaps and link annotations, plus colour operators,
 * into the shared output pPdf. WriteFontObjects selects a GDI font at a 1000-unit height to read
 * metrics and widths. It then writes, as needed, a width array, the embedded font file and its
 * CMap, a descriptor, a CID descendant and the top-level font object, returning that font object's
 * number. Font file and CMap object numbers are kept on each FontFile entry, so a file shared by
 * several fonts is written once. Stream objects are buffered in p.pResource, deflated when
 * possible and encrypted, and only then wrapped in an object whose /Length reflects the final
 * size.
 */
using System;
using System.Text;
using System.Security;

#pragma warning disable 1591
namespace QuadeDor.Export
    {
    public partial class ImPdfGenerator : COp
        {
        /// <summary>
        /// Writes a ToUnicode CMap stream for the font file at FontFileIdx, returns its new object
        /// number and also stores it in CMapObjNbr. The CMap text is built up in p.pResource after
        /// ResourceLen is reset to 0, so the object header and /Length can be written afterwards
        /// from the final, possibly deflated and encrypted, size. FontName is used as the CMap name
        /// and as both Registry and Ordering. It reuses p's resource buffer, so it must run only
        /// after any earlier buffered stream has been flushed.
        /// </summary>
        int WriteCMapObject(int FontFileIdx, String FontName)
            {
            int nLength, total, i, j, k;
            int newdlen = 0;
            int m;
            string s;
            ushort w;
            // Starts true and is cleared below only when deflating yields nothing, which selects
            // the plain /Length header.
            bool bCompress = true;
            // write the CMap file to understand special encoded characters
            pc.ClsPdfOut p = pPdf;
            p.StreamType = (int)Pdf.STREAM_COMPRESS_FONTS; // tell write string to compress fonts if necessary
            p.ResourceLen = 0;
            p.indents = 8;
            WritePdfText(p, "/CIDInit /ProcSet findresource begin", true);
            WritePdfText(p, "12 dict begin", true);
            WritePdfText(p, "begincmap", true);
            WritePdfText(p, "/CIDSystemInfo", true);
            s = string.Format("<< /Registry ({0}) /Ordering ({1}) /Supplement 0 >> def", FontName, FontName);
            WritePdfText(p, s, true);
            s = string.Format("/CMapName /{0} def", FontName);
            WritePdfText(p, s, true);
            WritePdfText(p, "/CMapType 2 def", true);
            WritePdfText(p, "1 begincodespacerange", true);
            WritePdfText(p, "<0000> <FFFF>", true);
            WritePdfText(p, "endcodespacerange", true);
            // Glyph mappings go out in bfchar blocks of at most 100 entries. With TotalGlyphs 250,
            // total is 3 and the blocks cover 0-99, 100-199 and 200-249, so nLength is 100, 100
            // and then 50.
            total = FontFile[FontFileIdx].TotalGlyphs / 100 + 1;
            for (i = 0; i < total; i++)
                {
                j = i * 100;
                m = (i + 1) * 100;
                // The last block is clipped so k stops at TotalGlyphs.
                if (m > FontFile[FontFileIdx].TotalGlyphs)
                    m = FontFile[FontFileIdx].TotalGlyphs;
                nLength = m - j;
                s = string.Format("{0} beginbfchar", nLength);
                WritePdfText(p, s, true);
                for (k = j; k < m; k++)
                    {
                    // Each entry pairs a glyph code with its Unicode value, each 16-bit value sent
                    // high byte first; glyph 0x0123 goes out as byte 0x01 and then 0x23.
                    w = FontFile[FontFileIdx].glyph[k];
                    WritePdfText(p, "<", false);
                    PutPdfHexChar(p, (char)(w >> 8));
                    PutPdfHexChar(p, (char)(w & 0xFF));
                    WritePdfText(p, "> <", false);
                    w = FontFile[FontFileIdx].MapChar1[k];
                    PutPdfHexChar(p, (char)(w >> 8));
                    PutPdfHexChar(p, (char)(w & 0xFF));
                    // MapChar2 and MapChar3 extend the destination to two or three 16-bit values;
                    // a zero means the slot is unused, so single-value mappings stay one value
                    // long.
                    w = FontFile[FontFileIdx].MapChar2[k];
                    if (w != 0)
                        {
                        PutPdfHexChar(p, (char)(w >> 8));
                        PutPdfHexChar(p, (char)(w & 0xFF));
                        }
                    w = FontFile[FontFileIdx].MapChar3[k];
                    if (w != 0)
                        {
                        PutPdfHexChar(p, (char)(w >> 8));
                        PutPdfHexChar(p, (char)(w & 0xFF));
                        }
                    WritePdfText(p, ">", true);
                    }
                WritePdfText(p, "endbfchar", true);
                }
            WritePdfText(p, "endcmap", true);
            WritePdfText(p, "CMapName currentdict /CMap defineresource pop", true);
            WritePdfText(p, "end", true);
            WritePdfText(p, "end", true);
            p.StreamType = Pdf.STREAM_TYPE_DATA;
            p.indents = 0;
            int newobj = BeginPdfObject();
            FontFile[FontFileIdx].CMapObjNbr = newobj;
            s = "";
            if (bCompress)
                {
                // SsDeflate returns the compressed data with its length in newdlen; a length of 0
                // counts as failure and the uncompressed buffer is kept.
                char[] dataData = SsDeflate(p.pResource, p.ResourceLen, out newdlen, false);
                if (newdlen > 0)
                    {
                    p.pResource = dataData;
                    p.ResourceLen = newdlen;
                    // The /Length value comes from enc.AesLen of the buffered length, since the
                    // buffer is only encrypted after this header is written.
                    s = string.Format("<</Filter /FlateDecode /Length {0}>>", enc.AesLen(p.ResourceLen));
                    }
                else
                    {
                    bCompress = false;
                    }
                }
            if (!bCompress)
                {
                s = string.Format("<</Length {0}>>", enc.AesLen(p.ResourceLen));
                }
            WritePdfTextCrLf(p, s, true);
            WritePdfTextCrLf(p, "stream", true);
            p.indents = 0;
            // Encryption runs on the buffer with this object's number and generation 0; under AES
            // the buffer is grown by 33 chars first so the padded result fits.
            if (encrypt && p.ResourceLen > 0)
                {
                if (DoAes)
                    {
                    char[] ptr = ReAlloc(p.pResource, p.ResourceLen + 32 + 1); //allow room for padding
                    p.pResource = ptr;
                    }
                enc.EncryptString(p.pResource, ref p.ResourceLen, newobj, 0);
                }
            // Writes out the buffered, possibly compressed and encrypted, bytes between stream and
            // endstream.
            FlushPdfResource(p);
            WritePdfText(p, "endstream", true);
            EndPdfObject();
            return newobj;
            }
        /// <summary>
        /// Emits a PDF RGB colour operator for a colour packed with red in the low byte, green in
        /// the next and blue in the third; the top byte is ignored. IsForeground selects RG, which
        /// sets the stroking colour, otherwise rg sets the fill colour. Always returns true.
        /// </summary>
        internal bool WriteColor(uint color, bool IsForeground)
            {
            string s;
            byte red = (byte)(color & 0x000000FF);
            byte green = (byte)((color >> 8) & 0x000000FF);
            byte blue = (byte)((color >> 16) & 0x000000FF);
            string FillAndStroke = IsForeground ? "RG" : "rg";
            pc.ClsPdfOut p = pPdf;
            // Pure black and pure white take short fixed forms; any other colour writes each
            // channel on its own.
            if (red == 0x00 && green == 0x00 && blue == 0x00)   // black
                {
                s = string.Format("0 0 0 {0} ", FillAndStroke);
                WritePdfText(p, s, false);
                }
            else if (red == 0xFF && green == 0xFF && blue == 0xFF)      // white
                {
                s = string.Format("1 1 1 {0} ", FillAndStroke);
                WritePdfText(p, s, false);
                }
            else
                {
                // Channels at 0 or 255 are written directly as 0.0 or 1.0, others are scaled into
                // 0..1. For 0x00FF8000, red is 0x00 giving 0.0, green is 0x80 giving
                // FloatToStr(128/255), about 0.502, and blue is 0xFF giving 1.0, followed by the
                // operator.
                if (red == 0x00)
                    WritePdfText(p, "0.0 ", false);
                else if (red == 0xFF)
                    WritePdfText(p, "1.0 ", false);
                else
                    {
                    s = string.Format("{0} ", FloatToStr(red / 255.0f));
                    WritePdfText(p, s, false);
                    }
                if (green == 0x00)
                    WritePdfText(p, "0.0 ", false);
                else if (green == 0xFF)
                    WritePdfText(p, "1.0 ", false);
                else
                    {
                    s = string.Format("{0} ", FloatToStr(green / 255.0f));
                    WritePdfText(p, s, false);
                    }
                if (blue == 0x00)
                    WritePdfText(p, "0.0 ", false);
                else if (blue == 0xFF)
                    WritePdfText(p, "1.0 ", false);
                else
                    {
                    s = string.Format("{0} ", FloatToStr(blue / 255.0f));
                    WritePdfText(p, s, false);
                    }
                s = string.Format("{0} ", FillAndStroke);
                WritePdfText(p, s, false);
                }
            return true;
            }
        /// <summary>
        /// Writes every object a font needs and returns the top-level font object's number, or -1
        /// when the GDI font cannot be created. A negative lfHeight of -1000 asks GDI for a
        /// 1000-unit character height, matching the 1000-unit glyph space PDF widths use.
        /// Non-Unicode fonts get a width array, a descriptor and a simple font with
        /// WinAnsiEncoding; Unicode fonts get a descriptor, a CIDFontType2 descendant and a Type0
        /// font with Identity-H, plus the embedded file and CMap the first time their font file is
        /// seen. On a normal return hDC has its original font selected again.
        /// </summary>
        int WriteFontObjects(int idx, IntPtr hDC)
            {
            int i;
            int j;
            TEXTMETRIC tm;
            LOGFONT lFont;
            string s;
            int PdfObj;
            // FirstChar fixes the first code in the width array, and /FirstChar below must match
            // it.
            int CharsPerLine = 30;
            int FirstChar = 30;
            int FontDescriptorObj = 0;
            int FontWidthObj = 0;
            int MaxWidth = 0;
            int FontFileObj = 0;
            int CMapObj = 0;
            // Receives the GDI widths for codes 0 to 255 at the 1000-unit height.
            int[] buf = new int[256];
            bool bCompress = true;
            bool bFontFile = false;
            byte[] pData = null;
            int dataLen = 0;
            pc.ClsPdfOut p = pPdf;
            lFont = font[idx].lFont;
            bool IsTtfUnicode = font[idx].IsUnicode;
            lFont.lfHeight = -1000;
            lFont.lfWidth = 0;
            IntPtr hFont = CreateFontIndirect(ref lFont);
            // Nothing has been selected into hDC yet, so returning here needs no cleanup.
            if (hFont == IntPtr.Zero)
                {
                return -1;
                }
            IntPtr oldFont = SelectObject(hDC, hFont);
            Win32.GetTextMetrics(hDC, out tm);
            Win32.GetCharWidth(hDC, 0, 255, buf);
            if (!font[idx].IsUnicode)
                {
                // The widths object.
                FontWidthObj = BeginPdfObject();
                WritePdfText(p, "[ ", false);
                // Writes buf[30] through buf[255], 226 widths, ending a line whenever j reaches
                // CharsPerLine; MaxWidth keeps the widest for the non-Unicode FontBBox.
                for (i = FirstChar, j = 0; i < 256; j++)
                    {
                    s = string.Format("{0} ", buf[i]);
                    WritePdfText(p, s, (j == CharsPerLine));
                    if (j == CharsPerLine)
                        j = 0;
                    if (buf[i] > MaxWidth)
                        MaxWidth = buf[i];
                    i++;
                    }
                WritePdfText(p, "] ", true);
                EndPdfObject();
                }
            // write FontFile
            char[] pcName = new char[50];
            i = 0;
            j = 0;
            string FaceName;
            // Copies the face name while dropping space, parentheses, brackets and angle brackets,
            // which are delimiters in PDF names; j steps back for each dropped char so the kept
            // ones stay packed.
            while (i < lFont.lfFaceName.Length)
                {
                char c = lFont.lfFaceName[i];
                if ((c != ' ') && (c != '(') && (c != ')') && (c != '[') && (c != ']') && (c != '<') && (c != '>'))
                    pcName[j] = c;
                else
                    --j;
                i++;
                j++;
                }
            FaceName = new string(pcName, 0, j);
            // Unicode fonts with a font file get a six-letter tag and a plus sign before the name,
            // in PDF subset-tag form. The last three letters encode idx in base 26: idx 30 gives
            // digits 0, 1 and 4, so the tag is AAAABE and the name becomes AAAABE+ followed by the
            // face name and Unicode.
            if (IsTtfUnicode && font[idx].FontFileIdx >= 0)
                {
                StringBuilder TPrefixName = new StringBuilder();
                int EncKey;
                EncKey = idx;
                TPrefixName.Append("AAA");
                int CharOffset = EncKey / ('Z' - 'A' + 1) / ('Z' - 'A' + 1);
                TPrefixName.Append((char)('A' + CharOffset));
                EncKey -= CharOffset * ('Z' - 'A' + 1) * ('Z' - 'A' + 1);
                CharOffset = EncKey / ('Z' - 'A' + 1);
                TPrefixName.Append((char)('A' + CharOffset));
                EncKey -= CharOffset * ('Z' - 'A' + 1);
                CharOffset = EncKey;
                TPrefixName.Append((char)('A' + CharOffset));
                TPrefixName.Append('+');
                TPrefixName.Append(FaceName);
                TPrefixName.Append("Unicode");   // unique encoding for unicode vs non-unicode
                FaceName = TPrefixName.ToString();
                }
            // Style suffixes are appended after any tag, so they are also part of the CMap name
            // passed to WriteCMapObject.
            if (lFont.lfWeight > COp.FW_REGULAR)
                FaceName += ",Bold";
            if (True((int)lFont.lfItalic))
                FaceName += ",Italic";
            bFontFile = false;
            // ObjNbr below 0 marks a font file not yet written. Once it is written, ObjNbr and
            // CMapObjNbr are read back here, so later fonts sharing the file only reference them.
            if (IsTtfUnicode && font[idx].FontFileIdx >= 0)
                {
                // we really only write these dictionaries once not for each font time it is referenced
                int FontFileIdx;
                FontFileIdx = font[idx].FontFileIdx;
                FontFileObj = FontFile[FontFileIdx].ObjNbr;
                CMapObj = FontFile[FontFileIdx].CMapObjNbr;
                if (FontFileObj < 0)
                    {
                    // only need to process these once
                    if (!FontFile[FontFileIdx].IsOpenType)
                        CompressFontFile(FontFileIdx);
                    dataLen = FontFile[FontFileIdx].FontDataSize;
                    pData = FontFile[FontFileIdx].FontData;
                    bFontFile = true;
                    }
                }
            // The font file stream follows the same buffered path as the CMap: fill p.pResource,
            // deflate, encrypt, then flush inside a new object.
            if (bFontFile)
                {
                int CharsPerLine2 = 5000;
                int j2 = 0;
                String s2 = "";
                int FontFileIdx;
                FontFileIdx = font[idx].FontFileIdx;
                p.StreamType = Pdf.STREAM_COMPRESS_FONTS;
                p.ResourceLen = 0;
                p.indents = 8;
                if (bCompress)
                    {
                    int newdlen = 0;
                    byte[] dataData = SsDeflate(pData, dataLen, out newdlen, false);
                    if (newdlen > 0)
                        {
                        // The deflated bytes are widened one per char into the char-based resource
                        // buffer.
                        p.pResource = new char[newdlen];
                        for (i = 0; i < newdlen; i++)
                            p.pResource[i] = (char)dataData[i];
                        p.ResourceLen = newdlen;
                        s2 = "FlateDecode";
                        }
                    else
                        {
                        bCompress = false;
                        }
                    }
                // Used when deflating yields nothing: the raw bytes are hex-encoded, with a line
                // flush every 5000 bytes and a closing > as the end-of-data marker ASCIIHexDecode
                // expects.
                if (!bCompress)
                    {
                    for (i = 0; i < dataLen; i++)
                        {
                        if (j2 >= CharsPerLine2)
                            {
                            FlushPdfLine(p);
                            j2 = 0;
                            }
                        byte ch = pData[i];
                        PutPdfHexChar(p, (char)(ch));
                        j2++;
                        }
                    WritePdfText(p, ">", true);
                    s2 = "ASCIIHexDecode";
                    }
                p.StreamType = Pdf.STREAM_TYPE_DATA;
                p.indents = 0;
                FontFileObj = BeginPdfObject();
                FontFile[FontFileIdx].ObjNbr = FontFileObj;
                WritePdfText(p, "<<", false);
                // /Length1 records the original font size dataLen, while /Length gives the size of
                // the stored stream.
                s = string.Format("/Filter /{0} /Length {1} /Length1 {2}",
                    s2, enc.AesLen(p.ResourceLen), dataLen);
                WritePdfText(p, s, false);
                WritePdfText(p, ">>", true);
                WritePdfTextCrLf(p, "stream", true);
                p.indents = 0;
                if (encrypt && p.ResourceLen > 0)
                    {
                    if (DoAes)
                        {
                        char[] ptr = ReAlloc(p.pResource, p.ResourceLen + 32 + 1); //allow room for padding
                        p.pResource = ptr;
                        }
                    enc.EncryptString(p.pResource, ref p.ResourceLen, FontFileObj, 0);
                    }
                FlushPdfResource(p);
                WritePdfText(p, "endstream", true);
                EndPdfObject();
                // The CMap is written only with a new font file and after its stream is flushed,
                // because both reuse p's resource buffer.
                CMapObj = WriteCMapObject(FontFileIdx, FaceName);
                }
            FontDescriptorObj = BeginPdfObject();
            WritePdfText(p, "<<", true);
            p.indents += 2;
            WritePdfText(p, "/Type/FontDescriptor", true);
            WritePdfText(p, "/FontName/", false);
            WritePdfText(p, FaceName, true);
            // CapHeight reuses the ascent, and Descent is negated because GDI reports descent as a
            // positive distance below the baseline.
            s = string.Format("/Ascent {0}/CapHeight {1}/Descent {2}",
                              tm.tmAscent,
                              tm.tmAscent,     // my own guess
                              -tm.tmDescent);
            WritePdfText(p, s, true);
            int Flags = 0;
            if (lFont.lfCharSet == 2)   // symbol character set
                Flags |= 4;     // symbolic
            else
                Flags |= 32;    // nonsymbolic
            if (True((int)tm.tmItalic))
                Flags |= 64;    // italic
            if ((tm.tmPitchAndFamily & 0x0F) == 0x01)
                Flags |= 1;     // fixed pitch
            if ((tm.tmPitchAndFamily & 0xF0) == 0x40)
                Flags |= 8;     // script
            s = string.Format("/Flags {0}", Flags);
            WritePdfText(p, s, true);
            if (IsTtfUnicode)
                s = string.Format("/FontBBox [{0} {1} {2} {3}]",
                    0, -tm.tmDescent, UNICHAR_DEF_WIDTH, tm.tmAscent); // unicode provide some default widths since it is not on encodings below
            else
                s = string.Format("/FontBBox [{0} {1} {2} {3}]",
                0, -tm.tmDescent, MaxWidth, tm.tmAscent);
            WritePdfText(p, s, true);
            // Italic fonts get an ItalicAngle of -10; StemV is written as 0 in every case.
            s = string.Format("/ItalicAngle {0}/StemV {1}",
                True((int)tm.tmItalic) ? -10 : 0, 0);
            WritePdfText(p, s, true);
            // FontFileObj is positive both when the file was just written and when a stored ObjNbr
            // was picked up, so descriptors of fonts sharing a file point at the same stream.
            if (FontFileObj > 0)
                {
                s = string.Format("/FontFile2 {0} 0 R", FontFileObj);
                WritePdfText(p, s, true);
                }
            p.indents -= 2;
            WritePdfText(p, ">>", true);
            EndPdfObject();
            // Here FontWidthObj holds the CIDFontType2 descendant instead of a width array.
            // CIDToGIDMap Identity makes the codes in text equal glyph indices, which is why the
            // CMap maps glyph codes back to Unicode.
            if (IsTtfUnicode)
                {
                FontWidthObj = BeginPdfObject();
                WritePdfText(p, "<<", true);
                p.indents += 2;
                s = "/Type/Font/Subtype/CIDFontType2";
                s += "/BaseFont/" + FaceName + "/CIDToGIDMap/Identity";
                WritePdfText(p, s, true);
                WritePdfText(p, "/CIDSystemInfo <</Registry ", false);
                // Registry and Ordering go through WritePdfString with this object's number rather
                // than as plain text.
                WritePdfString("Adobe", true, FontWidthObj);
                WritePdfText(p, "/Ordering ", false);
                WritePdfString("Identity", true, FontWidthObj);
                WritePdfText(p, " /Supplement 0>> ", true);
                s = string.Format("/FontDescriptor {0} 0 R", FontDescriptorObj);
                WritePdfText(p, s, true);
                p.indents -= 2;
                WritePdfText(p, ">>", true);
                EndPdfObject();
                }
            // write font
            PdfObj = BeginPdfObject();
            WritePdfText(p, "<<", true);
            p.indents += 2;
            s = "/Type/Font/Subtype/";
            // Subtype is Type0 for Unicode fonts, TrueType when GDI flags the font as TrueType,
            // and Type1 otherwise.
            if (IsTtfUnicode)
                {
                s += "Type0";
                }
            else if (True(tm.tmPitchAndFamily & TMPF_TRUETYPE))
                {
                    s += "TrueType";
                    }
                else
                    {
                    s += "Type1";
                    }
            s = s + "/BaseFont/" + FaceName + "/Encoding" + (IsTtfUnicode ? "/Identity-H" : "/WinAnsiEncoding");
            WritePdfText(p, s, true);

            if (IsTtfUnicode)
                {
                // select font here
                s = string.Format("/DescendantFonts [{0} 0 R]", FontWidthObj);
                WritePdfText(p, s, true);
                // CMapObj stays 0 when a Unicode font has no font file entry, and /ToUnicode is
                // then left out.
                if (CMapObj > 0)
                    {
                    s = string.Format("/ToUnicode {0} 0 R", CMapObj);
                    WritePdfText(p, s, true);
                    }
                }
            else
                {
                // LastChar 255 and FirstChar 30 match the 226 widths written into the width array.
                s = string.Format("/FirstChar {0}/LastChar {1}",
                    FirstChar, 255);
                WritePdfText(p, s, true);

                s = string.Format("/Widths {0} 0 R", FontWidthObj);
                WritePdfText(p, s, true);

                s = string.Format("/FontDescriptor {0} 0 R", FontDescriptorObj);
                WritePdfText(p, s, true);
                }
            p.indents -= 2;
            WritePdfText(p, ">>", true);
            EndPdfObject();

            // Restores the device context's previous font before deleting the temporary one.
            SelectObject(hDC, oldFont);
            DeleteObject(hFont);

            return PdfObj;
            }
        /// <summary>
        /// Writes a link annotation for each hyperlink or internal link that has an object number,
        /// filling that existing number through BeginPdfObject2. Anchor entries are skipped here
        /// and serve only as jump targets. Always returns true.
        /// </summary>
        bool WriteHlinkObj()
            {
            int i;
            int j;
            string s;
            pc.ClsPdfOut p = pPdf;
            for (i = 0; i < TotalPdfLnks; i++)
                {
                if (!(PdfLnk[i].type == (int)Pdf.HLINKPDF_HYPERLINK || PdfLnk[i].type == (int)Pdf.HLINKPDF_INTERNAL)
                    || PdfLnk[i].obj < 0)
                    continue;
                BeginPdfObject2(PdfLnk[i].obj);
                WritePdfText(p, "<<", true);
                p.indents += 2;
                WritePdfText(p, "/Type /Annot /Subtype /Link /Border [0 0 0] /H /I ", true);
                // The rectangle runs down from y by height: x 72, y 700, width 100 and height 12
                // give [72 700 172 688].
                s = string.Format("/Rect [{0} {1} {2} {3}] ",
                    PdfLnk[i].x, PdfLnk[i].y, PdfLnk[i].x + PdfLnk[i].width, PdfLnk[i].y - PdfLnk[i].height);
                WritePdfText(p, s, true);
                if (PdfLnk[i].type == (int)Pdf.HLINKPDF_INTERNAL)
                    {
                    // Finds the first anchor other than this entry whose url matches ignoring
                    // case; j ends at TotalPdfLnks when none matches.
                    for (j = 0; j < TotalPdfLnks; j++)
                        {
                        if (j != i && PdfLnk[j].type == (int)Pdf.HLINKPDF_ANCHOR && string.Compare(PdfLnk[i].url, PdfLnk[j].url, true) == 0)
                            break;
                        }
                    // A matching anchor supplies page and position; without one the link points at
                    // its own page and position. The null zoom leaves the viewer's zoom unchanged.
                    if (j < TotalPdfLnks)
                        s = string.Format("/Dest [{0} /XYZ {1} {2} null ] ", PdfLnk[j].page, PdfLnk[j].x, PdfLnk[j].y);
                    else
                        s = string.Format("/Dest [{0} /XYZ {1} {2} null ] ", PdfLnk[i].page, PdfLnk[i].x, PdfLnk[i].y);
                    WritePdfText(p, s, true);
                    s = "/A <</S /GoTo >> ";
                    WritePdfText(p, s, true);
                    }
                else
                    {
                    // External links use a URI action, with the url written through WritePdfString
                    // using the document's encrypt setting and the link's object number.
                    WritePdfText(p, "/A <</S /URI /URI", false);
                    WritePdfString(PdfLnk[i].url, encrypt, PdfLnk[i].obj);
                    WritePdfText(p, " >> ", true);
                    }
                p.indents -= 2;
                WritePdfText(p, ">>", true);
                EndPdfObject();
                }
            return true;
            }
        /// <summary>
        /// Forwards every argument to WriteImage2 with its final flag set to false.
        /// </summary>
        internal bool WriteImage(
            int SrcX, int SrcY, int SrcWidth, int SrcHeight, int DestX, int DestY, int DestWidth, int DestHeight,
            IntPtr pInfoPtr, IntPtr pImagePtr, byte[] pImage, int dwRop, int iUsageSrc)
            {
            return WriteImage2(SrcX, SrcY, SrcWidth, SrcHeight, DestX, DestY, DestWidth, DestHeight,
            pInfoPtr, pImagePtr, pImage, dwRop, iUsageSrc, false);
            }
        }
#pragma warning restore 1591
    }
