/*
 * Produces the text of a PDF file through a chain of buffers. Callers append text with
 * WritePdfText, which indents each new line and collects characters in pdf.text. FlushPdfLine ends
 * each line and sends it to the content buffer, the resource buffer or PdfOut, depending on the
 * current StreamType. PdfOut writes to the open file, or to the in-memory buf when caching is on,
 * and advances BufIndex in both cases. BeginPdfObject2 records that running BufIndex as each
 * object's offset. PdfNewDoc must run first, because it opens the output and resets BufIndex.
 */
using System;
using System.Collections.Generic;


namespace QuadeDor.Export
{
    /// <summary>
    /// Pdf output routines
    /// </summary>
    internal class CPdo : COp
    {
        internal CPdo(ImPdfGenerator Pdn) : base(Pdn) { }

        /// <summary>
        /// Start new dictionary object
        /// </summary>
        internal bool BeginPdfDict()
        {
            // The "<<" line is flushed at the current indent, and then the indent grows by two, so
            // the dictionary's entries are indented under it.
            pc.ClsPdfOut pdf = e.pPdf;
            WritePdfText(pdf, "<<", true);	/* Begin dictionary object */
            pdf.indents += 2;
            return true;
        }

        /// <summary>
        /// Start a new pdf object - result is the new buffer index
        /// </summary>
        internal int BeginPdfObject()
        {
            return BeginPdfObject2(-1);
        }

        /// <summary>
        /// Start a new pdf object - result is the new buffer index
        /// 
        /// if obj < 0 then new object
        /// </summary>
        internal int BeginPdfObject2(int obj)
        {
            // Object numbers shown in the output are 1-based, while pObjectLoc is indexed from 0.
            // The method returns the 1-based number.
            pc.ClsPdfOut pdf = e.pPdf;
            if (obj < 0)
            {
                // The new object takes the next free slot. For example, with TotalObjects 0 it
                // uses slot 0, writes "1 0 obj" and returns 1.
                obj = pdf.TotalObjects;
                if (pdf.TotalObjects + 1 >= pdf.MaxObjects)	/* Time to realloc pObjectLoc array？ */
                {
                    // The array grows by a quarter, with a floor of TotalObjects + 50. Starting
                    // from MaxObjects 0, 0*5/4 is 0, so the floor sets it to 50.
                    pdf.MaxObjects = pdf.MaxObjects * 5 / 4;
                    if (pdf.MaxObjects <= pdf.TotalObjects + 1)
                        pdf.MaxObjects = pdf.TotalObjects + 50;
                    if (pdf.pObjectLoc == null)
                        pdf.pObjectLoc = new int[pdf.MaxObjects];
                    else
                    {
                        pdf.pObjectLoc = ReAlloc(pdf.pObjectLoc, pdf.MaxObjects);
                    }
                }
                // The object's offset is BufIndex before its "n 0 obj" header is written. BufIndex
                // counts every character that has gone through PdfOut.
                pdf.pObjectLoc[obj] = pdf.BufIndex;
                pdf.TotalObjects++;
            }
            else        /* Use an already existing object */
            {
                // Reusing an object overwrites its recorded offset and leaves TotalObjects
                // unchanged.
                obj--;      /* Adjust for 1 based arrays */
                pdf.pObjectLoc[obj] = pdf.BufIndex;
            }
            string text = string.Format("{0} 0 obj", obj + 1);
            WritePdfText(pdf, text, true);
            pdf.indents += 2;
            return obj + 1;
        }

        /// <summary>
        /// End dictionary object
        /// </summary>
        internal bool EndPdfDict()
        {
            pc.ClsPdfOut pdf = e.pPdf;
            // The pending line is flushed at the inner indent before the dedent, so ">>" lines up
            // with its "<<".
            FlushPdfLine(pdf);
            pdf.indents -= 2;
            WritePdfText(pdf, ">>", true);	//End of Dictionary
            return true;
        }

        /// <summary>
        /// End pdf object - result is the TotalObjects count
        /// </summary>
        internal int EndPdfObject()
        {
            // Same order as EndPdfDict. The result is the number of objects allocated so far, not
            // the number of the object being closed.
            pc.ClsPdfOut pdf = e.pPdf;
            FlushPdfLine(pdf);
            pdf.indents -= 2;
            WritePdfText(pdf, "endobj", true);
            return pdf.TotalObjects;
        }

        internal bool FlushPdfContent(pc.ClsPdfOut pdf)
        {
            // Collected content is passed to PdfOut in one piece, then dropped, and its lengths
            // are reset so the next content stream starts empty. An empty buffer is only reset.
            if (pdf.ContentLen != 0)
            {
                PdfOut(pdf, pdf.pContent, pdf.ContentLen);
            }
            pdf.pContent = null;	/* Free content buffer */
            pdf.ContentLen = pdf.ContentMaxLen = 0;
            return true;
        }
        /// <summary>
        /// Write out current pdf line
        /// </summary>
        internal bool FlushPdfLine(pc.ClsPdfOut pdf)
        {
            // An empty line is a no-op. Otherwise the line is ended, routed by StreamType, and
            // TextLen and SpacePending are cleared.
            if (pdf.TextLen != 0)
            {
                if (False(pdf.flags & 1))
                    /* Terminate Line if rbinary PdfOut  */
                {
                    /* 换行符： \r是保留本行，回到行首，\n是保留原来的字符， 光标向下一行*/
                    if (!e.PropMacCompatible || e.ForceCrLf)
                    {
                        // A CR goes before the LF unless PropMacCompatible is set. ForceCrLf
                        // brings the CR back even in that mode. There is room for both characters
                        // because PutPdfChar grows pdf.text while more than 20 slots are still
                        // free.
                        pdf.text[pdf.TextLen++] = '\r';
                    }
                    pdf.text[pdf.TextLen++] = '\n';
                }

                if (pdf.StreamType == STREAM_CONTENT)
                {
                    /* 如果大于缓冲区，需要扩充缓冲区 */
                    if (pdf.ContentLen + pdf.TextLen > pdf.ContentMaxLen - 50)
                    {
                        // The buffer grows when fewer than 50 free slots would remain. It grows by
                        // a quarter, but at least to the exact size needed. For example,
                        // ContentMaxLen 0 with TextLen 10 gives 0, which is raised to 10, and the
                        // array is allocated with 11 slots.
                        pdf.ContentMaxLen += pdf.ContentMaxLen / 4;
                        if (pdf.ContentMaxLen < pdf.ContentLen + pdf.TextLen)
                        {
                            pdf.ContentMaxLen = pdf.ContentLen + pdf.TextLen;
                        }
                        if (pdf.pContent == null)
                        {
                            pdf.pContent = new char[pdf.ContentMaxLen + 1];
                        }
                        else
                        {
                            pdf.pContent = ReAlloc(pdf.pContent, pdf.ContentMaxLen + 1);
                        }
                        if (pdf.pContent == null)
                        {
                            return PrintError(23, "FlushPdfLine");
                        }
                    }
                    CopyArray(pdf.text, pdf.pContent, pdf.ContentLen, pdf.TextLen);
                    pdf.ContentLen += pdf.TextLen;
                }
                else if (pdf.StreamType == STREAM_RESOURCE)
                {
                    // Same growth rule as the content buffer, applied to the separate resource
                    // buffer.
                    if (pdf.ResourceLen + pdf.TextLen > pdf.ResourceMaxLen - 50)
                    {
                        pdf.ResourceMaxLen += pdf.ResourceMaxLen / 4;
                        if (pdf.ResourceMaxLen < pdf.ResourceLen + pdf.TextLen)
                        {
                            pdf.ResourceMaxLen = pdf.ResourceLen + pdf.TextLen;
                        }
                        if (pdf.pResource == null)
                        {
                            pdf.pResource = new char[pdf.ResourceMaxLen + 1];
                        }
                        else
                        {
                            pdf.pResource = ReAlloc(pdf.pResource, pdf.ResourceMaxLen + 1);
                        }
                        if (pdf.pResource == null)
                        {
                            return PrintError(23, "FlushPdfLine");
                        }
                    }
                    CopyArray(pdf.text, pdf.pResource, pdf.ResourceLen, pdf.TextLen);
                    pdf.ResourceLen += pdf.TextLen;
                }
                else	/* PDFOUT_NORMAL */
                {
                    // Any other stream type writes the line straight to PdfOut.
                    PdfOut(pdf, pdf.text, pdf.TextLen);
                }
                pdf.TextLen = 0;	/* Reset output pointer */
                pdf.SpacePending = false;
            }
            return true;
        }

        internal bool FlushPdfResource(pc.ClsPdfOut pdf)
        {
            // Mirrors FlushPdfContent for the resource buffer: it writes what has collected, drops
            // the buffer and zeroes its lengths.
            if (pdf.ResourceLen != 0)
            {
                PdfOut(pdf, pdf.pResource, pdf.ResourceLen);
            }
            pdf.pResource = null;	/* Free resource buffer */
            pdf.ResourceLen = pdf.ResourceMaxLen = 0;
            return true;
        }

        /// <summary>
        /// Start a new pdf document
        /// </summary>
        internal bool PdfNewDoc()
        {
            pc.ClsPdfOut pdf = e.pPdf;

            // A comment line of four characters above 127, written right after the version header.
            string banner = string.Format("%{0}{1}{2}{3}", (char)226, (char)227, (char)207, (char)211);

            if (!e.PropDoCaching)
            {
                // Any existing output file is deleted first, because FileMode.CreateNew throws if
                // the file exists.
                if (System.IO.File.Exists(e.OutFile))
                    System.IO.File.Delete(e.OutFile);
                try
                {
                    System.IO.FileStream ndir = new System.IO.FileStream(e.OutFile, System.IO.FileMode.CreateNew);
                    pdf.oFile = new System.IO.BinaryWriter(ndir);
                }
                catch (Exception)
                {
                    // If opening the file fails for any reason, output falls back to caching in
                    // memory instead of failing.
                    e.PropDoCaching = true;		/* Something went wrong */
                }
            }
            if (e.PropDoCaching)	/* Alloc buffer */
            {
                // The in-memory buffer starts at UNICHAR_DEF_WIDTH characters, and PdfOut grows it
                // as needed.
                pdf.BufLen = UNICHAR_DEF_WIDTH;
                pdf.buf = new char[pdf.BufLen];
            }
            pdf.BufIndex = 0;
            /* PDF 1.6 allows for AES 128bit encryption on streams. This is needed for software from Adobe 9 */
            if (e.DoAes)
                WritePdfText(pdf, "%PDF-1.6", true);
            else
                WritePdfText(pdf, "%PDF-1.4", true);

            WritePdfText(pdf, banner, true);
            /* 因此建议： 在文件头上随便加点字节：0x80 Ｆｆ(Hex) */
            if (True(e.PropBinaryHint))
            {
                // Each character is 128 + ct % 128, so the codes run through 128–255 and repeat if
                // MAX_EXT_FONTS exceeds 128.
                string sOut = "";
                for (int ct = 0; ct < MAX_EXT_FONTS; ct++)
                {
                    sOut = sOut + (char)(128 + (ct % 128));
                }
                WritePdfText(pdf, sOut, true);
            }
            return true;
        }

        internal bool PdfOut(pc.ClsPdfOut pdf, char[] InBuf, int len)
        {
            // In file mode each char is cast to a byte, so only its low 8 bits reach the file. If
            // the write fails, the method returns false without advancing BufIndex.
            if (!e.PropDoCaching && pdf.oFile != null)
            {
                try
                {
                    for (int i = 0; i < len; i++)
                    {
                        pdf.oFile.Write((byte)InBuf[i]);
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                // When caching, buf grows by a quarter, or to the needed size plus 100 if a
                // quarter is not enough.
                if (pdf.BufIndex + len >= pdf.BufLen)	/* Increase size of pdf.buf */
                {
                    pdf.BufLen += pdf.BufLen / 4;	/* 扩充 */
                    if (pdf.BufLen <= pdf.BufIndex + len)
                    {
                        pdf.BufLen = pdf.BufIndex + len + 100;
                    }

                    pdf.buf = ReAlloc(pdf.buf, pdf.BufLen + 1);
                    if (pdf.buf == null)
                    {
                        return PrintError(23, "PdfOut");
                    }
                }
                CopyArray(InBuf, pdf.buf, pdf.BufIndex, len);
            }
            // BufIndex advances in both modes, so it always equals the output offset that
            // BeginPdfObject2 records.
            pdf.BufIndex += len;
            return true;
        }

        internal bool PutPdfChar(pc.ClsPdfOut pdf, char CurChar)
        {
            // The buffer grows while more than 20 slots are still free, to MaxTextLen*1.5 + 100.
            // From 0 this gives 100. When TextLen reaches 79 it grows to 250.
            if (pdf.TextLen + 1 >= pdf.MaxTextLen - 20)
            {
                pdf.MaxTextLen = pdf.MaxTextLen + 100 + (pdf.MaxTextLen / 2);
                if (pdf.text == null)
                    pdf.text = new char[pdf.MaxTextLen];
                else
                {
                    pdf.text = ReAlloc(pdf.text, pdf.MaxTextLen);
                }
            }
            pdf.text[pdf.TextLen] = CurChar;
            pdf.TextLen++;
            return true;
        }

        internal bool PutPdfHexChar(pc.ClsPdfOut pdf, char ChrCurChar)
        {
            char cur_char = '\0';

            byte hi_char;
            byte lo_char;

            // Only the low byte of the char is converted. It becomes two lowercase hex digits,
            // high nibble first. For example, 0xA7 gives 'a' then '7'.
            byte CurChar = (byte)ChrCurChar;
            
            hi_char = (byte)((CurChar & 0xf0) >> 4);
            lo_char = (byte)((CurChar) & 0x0f);

            if (hi_char <= 9)
                cur_char = (char)(48 + hi_char);
            else
                cur_char = (char)(97 + hi_char - 10);
                
            if (!PutPdfChar(pdf, cur_char))
                return false;

            if (lo_char <= 9)
                cur_char = (char)(48 + lo_char);
            else
                cur_char = (char)(97 + lo_char - 10);

            {
                // WritingControl is set to true only while the second digit is written, then
                // restored.
                bool hold = pdf.WritingControl;
                pdf.WritingControl = true;
                if (!PutPdfChar(pdf, cur_char))
                    return false;
                pdf.WritingControl = hold;
            }
            return true;
        }
      
        internal bool PutPdfSpecChar(pc.ClsPdfOut pdf, char CurChar)
        {
            // Writes a backslash, a quote and two hex digits. For example, char 0x41 gives \'41.
            if (!PutPdfChar(pdf, '\\'))	/* \ */
                return false;
            // Flag bit 2 is set while the quote and hex digits are written, and cleared again by
            // ResetUintFlag.
            pdf.flags |= 2;
            if (!PutPdfChar(pdf, '\''))	/* ' */
                return false;
            if (!PutPdfHexChar(pdf, CurChar))/* xx */
                return false;
            pdf.flags = pc.ResetUintFlag(ref pdf.flags, 2);	/* Reset flag */	/* 前面已经加了  \  */
            return true;
        }

        /// <summary>
        /// Escape backslash and parentheses for a pdf string
        /// </summary>
        internal string StrToPdfStr(string pIn)
        {
            int in_length;
            int i;
            char[] escapes = new char[] { '\\', '(', ')' };

            char[] buf = null;
            in_length = pIn.Length;
            int length = 0;

            // The first pass counts the output length: one extra slot for each backslash or
            // parenthesis.
            for (i = 0; i < in_length; i++)
            {
                if (pIn[i] == escapes[0] || pIn[i] == escapes[1] ||
                  pIn[i] == escapes[2])
                    length++;
                length++;
            }

            buf = new char[length];
            i = 0;
            int pos = 0;
            // The second pass copies each character and puts a backslash before the escaped ones.
            // For example, "a(b" becomes "a\(b" with length 4. An empty input gives an empty
            // string.
            while (i < in_length)
            {
                if (pIn[i] == escapes[0] || pIn[i] == escapes[1] ||
                  pIn[i] == escapes[2])
                {
                    buf[pos] = '\\';
                    pos++;
                }
                buf[pos] = pIn[i];
                i++;
                pos++;
            }

            return new string(buf, 0, length);
        }

        /// <summary>
        /// WritePdfDict 
        /// </summary>
        internal bool WritePdfDict(string name, string pVal, int val, bool DoEncrypt, int obj)
        {
            return WritePdfDict2(name, pVal, val, DoEncrypt, obj, false);
        }

        internal bool WritePdfDict2(string name, string pValIn, int val, bool DoEncrypt, int obj, bool IsUnicode)
        {
            pc.ClsPdfOut pdf = e.pPdf;
            // Escaping happens before any branch, so the encrypted and hex forms also carry the
            // added backslashes.
            string pVal = StrToPdfStr(pValIn);

            // The key is written as "/name" without flushing, so the value follows on the same
            // line.
            WritePdfText(pdf, "/", false);
            WritePdfText(pdf, name, false);

            if (!e.encrypt)
                DoEncrypt = false;

            int slen = pVal.Length;
            
            if (pVal != null)
            {
                if (DoEncrypt)
                {
                    int len = pVal.Length;

                    byte[] tbuf;
                    if (IsUnicode)
                    {
                        // In Unicode mode each char becomes two bytes, high byte first. The extra
                        // 32 bytes give EncryptString room to lengthen the data, since len is
                        // passed by ref and then used as the hex length.
                        tbuf = new byte[len * 2 + 16 + 16];

                        for (int i = 0; i < slen; i++)
                        {
                            tbuf[2 * i] = (byte)((pVal[i] >> 8) & (0x00ff));
                            tbuf[2 * i + 1] = (byte)((pVal[i]) & (0x00ff));
                        }
                        len = len * 2;
                    }
                    else
                    {
                        tbuf = new byte[len + 16 + 16];

                        for (int i = 0; i < len; i++)
                        {
                            tbuf[i] = (byte)pVal[i];
                        }
                    }

                    enc.EncryptString(tbuf, ref len, obj, 0);
                    WritePdfHexString(tbuf, len);
                }
                else
                {
                    // An unencrypted Unicode value is written as a hex string of its big-endian
                    // bytes. An unencrypted byte value is written inside parentheses.
                    if (IsUnicode)	/* Unicode */
                    {
                        int len = slen * 2;
                        byte[] tbuf = new byte[len];
                        for (int i = 0; i < slen; i++)
                        {
                            tbuf[2 * i] = (byte)((pVal[i] >> 8) & (0x00ff));
                            tbuf[2 * i + 1] = (byte)((pVal[i]) & (0x00ff));
                        }
                        WritePdfHexString(tbuf, len);
                    }
                    else
                    {
                        WritePdfText(pdf, "(", false);
                        WritePdfText(pdf, pVal, false);	/* Not Encrypted String */
                        WritePdfText(pdf, ")", false);
                    }
                }
            }
            else
            {
                // The numeric form writes a space and then val in decimal. For example, val 12
                // gives "/Name 12".
                WritePdfText(pdf, " ", false);
                string tp = string.Format("{0}", val);
                WritePdfText(pdf, tp, false);
            }
            return true;
        }

        internal bool WritePdfDictU(string name, string pValInW, int val, bool DoEncrypt, int obj)
        {
            int i;
            int size = 0;
            bool IsUnicode = false;
            string pVal = pValInW;
            size = pVal.Length;

            // A single char above 255 switches the whole value to Unicode mode.
            for (i = 0; i < size; i++)
            {
                if (pVal[i] > 255)
                    IsUnicode = true;
            }

            if (IsUnicode)
            {
                char[] wbuf = new char[size + 1];
                // U+FEFF is put first, so the Unicode path emits the bytes FE FF before the
                // big-endian characters.
                wbuf[0] = '\uFEFF';

                for (i = 0; i < size; i++)
                {
                    wbuf[i + 1] = pVal[i];
                }
                WritePdfDict2(name, new string(wbuf), val, DoEncrypt, obj, IsUnicode);
            }
            else
            {
                WritePdfDict(name, pVal, val, DoEncrypt, obj);
            }
            return true;
        }

        internal bool WritePdfFont(int FontId, int PointSize, uint style, bool set)
        {
            pc.ClsPdfOut pdf = e.pPdf;

            return true;
        }

        /// <summary>
        /// Write out a string of hex characters
        /// </summary>
        internal bool WritePdfHexString(byte[] ptr, int len)
        {
            pc.ClsPdfOut pdf = e.pPdf;

            // Each byte becomes two lowercase hex digits between "<" and "> ". For example, bytes
            // 0x0F, 0xA0 give "<0fa0> ".
            WritePdfText(pdf, "<", false);

            for (int i = 0; i < len; i++)
            {
                PutPdfHexChar(pdf, (char)ptr[i]);
            }

            WritePdfText(pdf, "> ", false);
            return true;
        }

        internal bool WritePdfString(string str, bool DoEncrypt, int obj)
        {

            pc.ClsPdfOut pdf = e.pPdf;

            // Encryption applies only when e.encrypt is set. Unlike WritePdfDict2, no escaping or
            // Unicode handling is done here, and each char is cast to a single byte.
            if (!e.encrypt)
                DoEncrypt = false;

            int len = str.Length;

            if (DoEncrypt)
            {
                int clen = str.Length;

                byte[] chrTemp;

                chrTemp = new byte[clen + 16 + 16];

                for (int i = 0; i < clen; i++)
                {
                    chrTemp[i] = (byte)str[i];
                }

                enc.EncryptString(chrTemp, ref clen, obj, 0);
                WritePdfHexString(chrTemp, clen);
                return true;
            }
            else
            {
                WritePdfText(pdf, "(", false);
                WritePdfText(pdf, str, false);
                WritePdfText(pdf, ")", false);
            }
            return true;
        }

        internal bool WritePdfText(pc.ClsPdfOut pdf, string text, bool flush)
        {
            return WritePdfText2(pdf, text, flush, pdf.StreamType);
        }

        internal bool WritePdfText(pc.ClsPdfOut pdf, byte[] bytes, int len, bool flush)
        {
            // Each byte is widened to a char with the same code 0–255, so the text passes
            // unchanged through PdfOut's byte cast.
            char[] chars = new char[len];
            for (int i = 0; i < len; i++)
            {
                chars[i] = (char)bytes[i];
            }
            return WritePdfText(pdf, new string(chars, 0, len), flush);
        }

        internal bool WritePdfText2(pc.ClsPdfOut pdf, string text, bool flush, int StreamType)
        {
            /* content和normal类型状态分别写入不同的缓冲区 */
            if (!(StreamType == pdf.StreamType))
                FlushPdfLine(pdf);
            pdf.StreamType = StreamType;

            int TextLen = text.Length;
            // Empty text returns here, but only after any flush and the stream-type switch.
            if (TextLen == 0)
                return true;

            int i;

            // Indentation is added only at the start of a line: pdf.indents spaces.
            if (pdf.TextLen == 0)	/* Indent New Line */
            {
                for (i = 0; i < pdf.indents; i++)
                {
                    PutPdfChar(pdf, ' ');
                }
            }

            for (i = 0; i < TextLen; i++)
            {
                PutPdfChar(pdf, text[i]);
            }

            if (flush)
                FlushPdfLine(pdf);

            // While a path is being built, any text written marks the path segment as having
            // output.
            if (e.PathFlag == PATH_BEGUN)	/* Indicate that we have text for this path segment */
                e.PathWritten = true;
            return true;
        }

        internal bool WritePdfTextCrLf(pc.ClsPdfOut pdf, string text, bool flush)
        {
            // Only lines flushed during this call (by flush or a stream switch) get the forced CR.
            // The flag is then cleared.
            e.ForceCrLf = true;
            bool retval = WritePdfText(pdf, text, flush);
            e.ForceCrLf = false;
            return retval;
        }
    }
}
