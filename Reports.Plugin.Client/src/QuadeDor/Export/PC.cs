/*
 * Supplies low-level helpers shared by the PDF export code: array grow and copy routines, C-style
 * string routines on null-terminated char arrays, unit conversions among centimeters, inches,
 * millimeters, points, twips, EMUs and screen pixels, null and zero tests, and little-endian byte
 * readers and writers. The nested record classes read fixed-size records from a byte array by
 * passing one ref offset through MakeByte, MakeUshort, MakeUint and MakeString in field order, and
 * ClsOffset and ClsTableDir write them back through the matching Save helpers. The remaining
 * nested classes and structs only hold fields. The screen-pixel conversions read e.ScrResX and
 * e.ScrResY, and within this class misc, dfl, enc and pdo are assigned only by SetRef, which
 * copies them from e; so e must be set and SetRef called before these are used.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace QuadeDor.Export
{
    public class pc
    {
        /// <summary>
        /// The helper objects below start as null in both constructors. SetRef fills misc, dfl, enc
        /// and pdo from e. Nothing in this class assigns op.
        /// </summary>
        internal CDfl dfl;
        internal ImPdfGenerator e;
        internal CEnc enc;
        internal COp op;
        internal CPdo pdo;
        /// <summary>
        /// Static, so all instances share one table. It is sized with the literal 200, the same
        /// value as MAX_MSGS, and its slots start as null.
        /// </summary>
        internal static string[] MsgString = new string[200];
        internal CMisc misc;
        internal const int BOT_LEFT = 2;
        internal const int BOT_RIGHT = 3;
        internal const int ESCAPE = 27;
        /// <summary>
        /// Each FONT_FLAG_* value is a distinct single bit (1, 2, 4, 8, 32, 64, 65536, 131072,
        /// 262144), so several can be OR-ed into one int and tested with &amp;.
        /// </summary>
        internal const int FONT_FLAG_CAPS = 65536;
        internal const int FONT_FLAG_FIXED = 1;
        internal const int FONT_FLAG_FORCE_BOLD = 262144;
        internal const int FONT_FLAG_ITALIC = 64;
        internal const int FONT_FLAG_NON_SYMBOLIC = 32;
        internal const int FONT_FLAG_SCAPS = 131072;
        internal const int FONT_FLAG_SCRIPT = 8;
        internal const int FONT_FLAG_SHERIF = 2;
        internal const int FONT_FLAG_SYMBOLIC = 4;
        internal const int INDENT = 2;
        internal const int MAX_EXT_FONTS = 500;
        internal const int MAX_MSGS = 200;
        internal const int MAX_STATES = 50;
        /// <summary>
        /// 512 is a single bit, so it can be cleared with ResetFlag or ResetLongFlag without
        /// touching the other bits.
        /// </summary>
        internal const int OFLAG_MSG_SHOWN = 512;
        internal const int PARAM_DBL = 2;
        internal const int PARAM_INT = 1;
        internal const int PARAM_NONE = 0;
        internal const int PATH_BEGUN = 1;
        internal const int PATH_ENDED = 2;
        internal const int PATH_NONE = 0;
        public const int PDC_BUF = 2;
        public const int PDC_FILE = 1;
        internal const int PDFLINK_DEST = 2;
        internal const int PDFLINK_EXT = 0;
        internal const int PDFLINK_INT = 1;
        /// <summary>
        /// PERM_MOD is 40, which is 8 | 32 and so sets two bits at once. PERM_COPY, PERM_PRINT and
        /// PERM_PRINT_HI_RES each set a single bit.
        /// </summary>
        public const int PERM_COPY = 16;
        public const int PERM_MOD = 40;
        public const int PERM_PRINT = 4;
        public const int PERM_PRINT_HI_RES = 2048;
        public const int PFLAG_FIRST_MSG_ONLY = 2;
        public const int PFLAG_RETURN_MSG_ID = 1;
        internal const double PI = 3.1415926535D;
        internal const int POFLAG_NO_CR_LF = 1;
        internal const int POFLAG_NO_FLUSH = 2;
        internal const int QUOTE = 34;
        /// <summary>
        /// The RMSG_* codes are plain distinct ints. RMSG_NO_ERROR is 0, so False(code) is true
        /// only for that code.
        /// </summary>
        public const int RMSG_BAD_BMP_FILE = 1;
        public const int RMSG_CREATE_NEW_FILE = 2;
        public const int RMSG_ENH_META_REC = 31;
        public const int RMSG_ERR_DIB_CREATE = 3;
        public const int RMSG_ERR_ENH_META_HDR = 29;
        public const int RMSG_ERR_FILE_ACCESS = 28;
        public const int RMSG_ERR_FILE_LENGTH = 4;
        public const int RMSG_ERR_FILE_OPEN = 5;
        public const int RMSG_ERR_FILE_READ = 6;
        public const int RMSG_ERR_FILE_SEEK = 7;
        public const int RMSG_ERR_FILE_WRITE = 8;
        public const int RMSG_ERR_FONT_CREATE = 9;
        public const int RMSG_ERR_FONT_SELECT = 10;
        public const int RMSG_ERR_INIT_BMP = 11;
        public const int RMSG_ERR_MEM_LOCK = 12;
        public const int RMSG_ERR_META_ACCESS = 13;
        public const int RMSG_ERR_META_BAD_FILE = 14;
        public const int RMSG_ERR_META_COPY = 15;
        public const int RMSG_ERR_META_CREATE = 16;
        public const int RMSG_ERR_META_READ = 17;
        public const int RMSG_ERR_META_RECREATE = 18;
        public const int RMSG_ERR_PICT_FILE_FMT = 19;
        public const int RMSG_ERR_PICT_FILE_OPEN = 20;
        public const int RMSG_ERR_PICT_FILE_READ = 21;
        public const int RMSG_EXPIRED = 32;
        public const int RMSG_GET_ENH_META = 30;
        public const int RMSG_LINE_TOO_LONG = 22;
        public const int RMSG_NO_ERROR = 0;
        public const int RMSG_OUT_OF_MEM = 23;
        public const int RMSG_READ_ABORTED = 24;
        public const int RMSG_REPLACE_STRING = 25;
        public const int RMSG_SAVE_INCOMPL = 26;
        public const int RMSG_TEMP = 48;
        public const int RMSG_UNEXPECTED_EOF = 27;
        internal const int STREAM_CONTENT = 1;
        internal const int STREAM_NONE = 0;
        internal const int STREAM_RESOURCE = 2;
        internal const int TAB = 9;
        internal const int TOP_LEFT = 1;
        internal const int TOP_RIGHT = 0;
        internal const int UNICHAR_DEF_WIDTH = 1000;
        /// <summary>
        /// Static, so the value is shared by every instance rather than kept per object.
        /// </summary>
        internal static int PdcInitFlags = 0;

        /// <summary>
        /// Leaves e null, so PointsToScr*, ScrTo*, TwipsToScr* and SetRef throw a
        /// NullReferenceException on an instance built this way until e is assigned.
        /// </summary>
        internal pc()
        {
            this.e = null;
            this.op = null;
            this.pdo = null;
            this.misc = null;
            this.dfl = null;
            this.enc = null;
        }

        /// <summary>
        /// Stores the generator as e. The other helpers stay null until SetRef copies them from e.
        /// </summary>
        internal pc(ImPdfGenerator Pdn)
        {
            this.e = null;
            this.op = null;
            this.pdo = null;
            this.misc = null;
            this.dfl = null;
            this.enc = null;
            this.e = Pdn;
        }

        /// <summary>
        /// Returns a new array rather than extending dest in place, so callers must use the result.
        /// ReAlloc copies dest's old contents, and then len chars starting at src[idx] are placed
        /// after them. For example, dest "ab", src "xyz", idx 1 and len 2 give "abyz".
        /// </summary>
        internal char[] AppendArray(char[] src, int idx, int len, char[] dest)
        {
            int num = dest.Length;
            char[] chrArray = ReAlloc(dest, num + len);
            for (int i = 0; i < len; i++)
            {
                chrArray[num + i] = src[i + idx];
            }

            return chrArray;
        }

        internal float CmToInches(float x)
        {
            return x / 2.54f;
        }

        /// <summary>
        /// Multiplies by 1440 per inch and divides by 2.54 (written as *100/254), then truncates
        /// toward zero. For example, 2.54 cm gives 1440 twips and 1 cm gives 566.
        /// </summary>
        internal int CmToTwips(double x)
        {
            return (int)(((x * 1440) * 100) / 254);
        }

        /// <summary>
        /// Returns the tail of ar from idx to the end. An idx equal to ar.Length gives an empty
        /// array, and idx must not exceed ar.Length.
        /// </summary>
        internal char[] CopyArray(char[] ar, int idx)
        {
            int num = ar.Length;
            char[] chrArray = new char[num - idx];
            for (int i = idx; i < num; i++)
            {
                chrArray[i - idx] = ar[i];
            }

            return chrArray;
        }

        internal ushort[] CopyArray(ushort[] ar, int idx)
        {
            int num = ar.Length;
            ushort[] numArray = new ushort[num - idx];
            for (int i = idx; i < num; i++)
            {
                numArray[i - idx] = ar[i];
            }

            return numArray;
        }

        /// <summary>
        /// Copies exactly len elements starting at idx into a new array, so idx + len must not
        /// exceed ar.Length.
        /// </summary>
        internal char[] CopyArray(char[] ar, int idx, int len)
        {
            char[] chrArray = new char[len];
            for (int i = 0; i < len; i++)
            {
                chrArray[i] = ar[i + idx];
            }

            return chrArray;
        }

        internal ushort[] CopyArray(ushort[] ar, int idx, int len)
        {
            ushort[] numArray = new ushort[len];
            for (int i = 0; i < len; i++)
            {
                numArray[i] = ar[i + idx];
            }

            return numArray;
        }

        /// <summary>
        /// Writes src[0..len) into dest starting at DestIdx. It returns nothing because dest is
        /// changed in place, and dest must hold DestIdx + len elements.
        /// </summary>
        internal void CopyArray(char[] src, char[] dest, int DestIdx, int len)
        {
            for (int i = 0; i < len; i++)
            {
                dest[DestIdx + i] = src[i];
            }
        }

        internal void CopyArray(byte[] src, int SrcIdx, byte[] dest, int DestIdx, int len)
        {
            for (int i = 0; i < len; i++)
            {
                dest[DestIdx + i] = src[SrcIdx + i];
            }
        }

        /// <summary>
        /// Integer division by 635 EMUs per twip truncates toward zero, so values below 635 become
        /// 0. For example, 1000 EMU gives 1 twip.
        /// </summary>
        internal int EmuToTwips(int x)
        {
            return x / 635;
        }

        /// <summary>
        /// The False and True overloads give one spelling for null, zero and IntPtr.Zero tests
        /// across many types. False returns true when the value is null or zero, and True returns
        /// the opposite.
        /// </summary>
        internal bool False(byte[] x)
        {
            return x == null;
        }

        internal bool False(char[] x)
        {
            return x == null;
        }

        internal bool False(bool x)
        {
            return !x;
        }

        internal bool False(Bitmap x)
        {
            return x == null;
        }

        internal bool False(Brush x)
        {
            return x == null;
        }

        internal bool False(Font x)
        {
            return x == null;
        }

        internal bool False(Graphics x)
        {
            return x == null;
        }

        internal bool False(Pen x)
        {
            return x == null;
        }

        internal bool False(Region x)
        {
            return x == null;
        }

        internal bool False(int[] x)
        {
            return x == null;
        }

        internal bool False(int x)
        {
            return x == 0;
        }

        internal bool False(IntPtr x)
        {
            return x == IntPtr.Zero;
        }

        internal bool False(string x)
        {
            return x == null;
        }

        internal bool False(uint x)
        {
            return x == 0;
        }

        internal bool False(Control x)
        {
            return x == null;
        }

        internal bool False(Cursor x)
        {
            return x == null;
        }

        internal bool False(ushort[] x)
        {
            return x == null;
        }

        internal bool False(InputLanguage x)
        {
            return x == null;
        }

        /// <summary>
        /// Fills obj[start .. start+len) with val. A len of 0 or less writes nothing.
        /// </summary>
        internal void FarMemSet(ushort[] obj, ushort val, int start, int len)
        {
            for (int i = start; i < start + len; i++)
            {
                obj[i] = val;
            }
        }

        /// <summary>
        /// Copies count elements from the start of src to the start of dest. Both arrays need at
        /// least count elements.
        /// </summary>
        internal void FarMove(char[] src, char[] dest, int count)
        {
            for (int i = 0; i < count; i++)
            {
                dest[i] = src[i];
            }
        }

        internal void FarMove(int[] src, int[] dest, int count)
        {
            for (int i = 0; i < count; i++)
            {
                dest[i] = src[i];
            }
        }

        internal void FarMove(char[] src, int SrcIdx, char[] dest, int DestIdx, int count)
        {
            for (int i = 0; i < count; i++)
            {
                dest[DestIdx + i] = src[SrcIdx + i];
            }
        }

        internal void FarMove(ushort[] src, int SrcIdx, ushort[] dest, int DestIdx, int count)
        {
            for (int i = 0; i < count; i++)
            {
                dest[DestIdx + i] = src[SrcIdx + i];
            }
        }

        /// <summary>
        /// Moves count elements within one array when the source and destination ranges may
        /// overlap. When DestIdx &gt; SrcIdx it copies from the end backward, so source cells are
        /// read before they are overwritten. For example, SrcIdx 0, DestIdx 1 and count 3 turns
        /// "abcd" into "aabc".
        /// </summary>
        internal void FarMoveOl(char[] ele, int SrcIdx, int DestIdx, int count)
        {
            int num;
            // A forward loop here would copy ele[0] into every cell of the range, so the direction
            // must depend on which index is larger.
            if (DestIdx > SrcIdx)
            {
                for (num = count - 1; num >= 0; num--)
                {
                    ele[DestIdx + num] = ele[SrcIdx + num];
                }
            }
            else
            {
                for (num = 0; num < count; num++)
                {
                    ele[DestIdx + num] = ele[SrcIdx + num];
                }
            }
        }

        internal void FarMoveOl(ushort[] ele, int SrcIdx, int DestIdx, int count)
        {
            int num;
            if (DestIdx > SrcIdx)
            {
                for (num = count - 1; num >= 0; num--)
                {
                    ele[DestIdx + num] = ele[SrcIdx + num];
                }
            }
            else
            {
                for (num = 0; num < count; num++)
                {
                    ele[DestIdx + num] = ele[SrcIdx + num];
                }
            }
        }

        /// <summary>
        /// Copies through a temporary buffer, so the result is correct even when src and dest are
        /// the same array with overlapping ranges. The cost is an extra allocation of count
        /// elements.
        /// </summary>
        internal void FarMoveOl(char[] src, int SrcIdx, char[] dest, int DestIdx, int count)
        {
            int num;
            char[] buffer = new char[count];
            for (num = 0; num < count; num++)
            {
                buffer[num] = src[SrcIdx + num];
            }

            for (num = 0; num < count; num++)
            {
                dest[DestIdx + num] = buffer[num];
            }
        }

        internal void FarMoveOl(ushort[] src, int SrcIdx, ushort[] dest, int DestIdx, int count)
        {
            int num;
            ushort[] numArray = new ushort[count];
            for (num = 0; num < count; num++)
            {
                numArray[num] = src[SrcIdx + num];
            }

            for (num = 0; num < count; num++)
            {
                dest[DestIdx + num] = numArray[num];
            }
        }

        /// <summary>
        /// Converts a left/top/right/bottom rectangle into a Rectangle whose Width is right - left
        /// and whose Height is bottom - top. ToRectangle does the same.
        /// </summary>
        internal System.Drawing.Rectangle FromRect(COp.RECT OurRect)
        {
            return System.Drawing.Rectangle.FromLTRB(OurRect.left, OurRect.top, OurRect.right, OurRect.bottom);
        }

        /// <summary>
        /// Gives lowercase hexadecimal without a prefix or padding. For example, 255 gives "ff" and
        /// 16 gives "10".
        /// </summary>
        internal string hex(int val)
        {
            return $"{val:x}";
        }

        internal float InchesToCm(float x)
        {
            return x * 2.54f;
        }

        internal float InchesToMm(float x)
        {
            return x * 25.4f;
        }

        /// <summary>
        /// Multiplies by 72 points per inch and truncates. For example, 1.5 inches gives 108 points
        /// and 0.01 inch gives 0.
        /// </summary>
        internal int InchesToPoints(float x)
        {
            return (int)(x * 72f);
        }

        /// <summary>
        /// Truncates to whole twips through the int cast, even though the return type is float. For
        /// example, 0.5 inch gives 720.
        /// </summary>
        internal float InchesToTwips(double x)
        {
            return (int)(x * 1440);
        }

        /// <summary>
        /// Accepts only the ASCII letters 'a' through 'z'. Other lowercase letters, such as
        /// accented ones, return false.
        /// </summary>
        internal bool IsLcChar(char x)
        {
            if (x >= 'a')
            {
                return x <= 'z';
            }

            return false;
        }

        /// <summary>
        /// Appends the null-terminated str2 after str1's terminator and writes a new terminator.
        /// str1 must have room for both lengths plus one. If str2 is empty or null, str1 is left
        /// unchanged.
        /// </summary>
        internal void lstrcat(char[] str1, char[] str2)
        {
            int num = lstrlen(str2);
            if (num > 0)
            {
                int num2 = lstrlen(str1);
                int num3 = 0;
                while (num3 < num)
                {
                    str1[num2 + num3] = str2[num3];
                    num3++;
                }

                str1[num2 + num3] = '\0';
            }
        }

        /// <summary>
        /// Scans up to the first '\0' with no check against the array length, so InStr must contain
        /// a terminator. The terminator itself is never matched.
        /// </summary>
        internal bool lstrchr(char[] InStr, char chr)
        {
            for (int i = 0; InStr[i] != 0; i++)
            {
                if (InStr[i] == chr)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Copies the null-terminated str2 into str1 and terminates it, so str1 needs
        /// lstrlen(str2)+1 slots. A null or empty str2 turns str1 into an empty string by writing
        /// '\0' at index 0.
        /// </summary>
        internal void lstrcpy(char[] str1, char[] str2)
        {
            int num = lstrlen(str2);
            if (num > 0)
            {
                int i = 0;
                while (i < num)
                {
                    str1[i] = str2[i];
                    i++;
                }

                str1[i] = '\0';
            }
            else
            {
                str1[0] = '\0';
            }
        }

        /// <summary>
        /// Returns 0 for null. Otherwise it counts chars before the first '\0', or the whole array
        /// length when there is no terminator, so it never reads past the end.
        /// </summary>
        internal int lstrlen(char[] str)
        {
            if (False(str))
            {
                return 0;
            }
            else
            {
                int length = str.Length;
                int num2 = 0;
                while (num2 < length && (str[num2] != 0))
                {
                    num2++;
                }

                return num2;
            }
        }

        /// <summary>
        /// With null data, MakeByte returns 0 but still advances off. This lets the record classes
        /// measure their size without a buffer (see SizeOf).
        /// </summary>
        internal static byte MakeByte(byte[] data, ref int off)
        {
            byte num = (data == null) ? ((byte)0) : data[off];
            off++;
            return num;
        }

        /// <summary>
        /// Maps each byte straight to a char with the same code, so the result has exactly size
        /// chars. With null data, every char is a space and off still advances by size.
        /// </summary>
        internal static string MakeString(byte[] data, ref int off, int size)
        {
            char[] chArray = new char[size];
            for (int i = 0; i < size; i++)
            {
                chArray[i] = (char)((data == null) ? ((byte)' ') : data[off]);
                off++;
            }

            return new string(chArray, 0, size);
        }

        /// <summary>
        /// Reads two little-endian ushorts, low half first. For example, the bytes 01 02 03 04 give
        /// 0x04030201. It advances off by 4.
        /// </summary>
        internal static uint MakeUint(byte[] data, ref int off)
        {
            uint num = MakeUshort(data, ref off);
            return (uint)((MakeUshort(data, ref off) << 0x10) + ((int)num));
        }

        /// <summary>
        /// Little-endian: the first byte is the low byte. For example, the bytes 34 12 give 0x1234.
        /// Null data gives 0 and still advances off by 2.
        /// </summary>
        internal static ushort MakeUshort(byte[] data, ref int off)
        {
            ushort num = (ushort)((data == null) ? 0 : data[off]);
            off++;
            ushort num2 = (ushort)((data == null) ? 0 : data[off]);
            off++;
            return (ushort)((num2 << 8) + num);
        }

        /// <summary>
        /// Puts x in the high byte and y in the low byte, the opposite argument order to the byte
        /// order MakeUshort reads. For example, MakeWord(0x12, 0x34) gives 0x1234.
        /// </summary>
        internal ushort MakeWord(byte x, byte y)
        {
            return (ushort)((x << 8) | y);
        }

        /// <summary>
        /// Divides by 25.4 mm per inch in float. The int argument means fractions of a millimeter
        /// cannot be passed in.
        /// </summary>
        internal float MmToInches(int x)
        {
            return (x / 25.4f);
        }

        /// <summary>
        /// Computes x*y/z rounded to the nearest integer using int math. The remainder is compared
        /// with half of z to decide whether to round up. For example, MulDiv(5, 96, 72) gives
        /// 480/72 = 6 remainder 48, and 48 &gt;= 36, so the result is 7. The product x*y is formed
        /// in 32 bits, and z must not be 0.
        /// </summary>
        internal int MulDiv(int x, int y, int z)
        {
            int num3 = x * y;
            int num2 = (num3 / z);
            if ((num3 % z) >= (z >> 1))
            {
                num2++;
            }

            return num2;
        }

        internal float PointsToInches(int x)
        {
            return (x / 72f);
        }

        /// <summary>
        /// 0x48 is 72 points per inch, so this scales points by e.ScrResX/72 with MulDiv rounding.
        /// For example, a ScrResX of 96 turns 9 points into 12.
        /// </summary>
        internal int PointsToScrX(int x)
        {
            return MulDiv(x, e.ScrResX, 0x48);
        }

        internal int PointsToScrY(int x)
        {
            return MulDiv(x, e.ScrResY, 0x48);
        }

        /// <summary>
        /// Uses 20 twips per point and truncates the fraction. For example, 10.5 points gives 210
        /// twips.
        /// </summary>
        internal int PointsToTwips(float x)
        {
            return (int)(x * 20);
        }

        /// <summary>
        /// Every ReAlloc overload returns a fresh array of count elements. It copies the first
        /// min(count, OldObj.Length) elements and leaves the rest at their default, so it can grow
        /// or shrink. OldObj must not be null because its Length is read.
        /// </summary>
        internal COp.LOGFONT[] ReAlloc(COp.LOGFONT[] OldObj, int count)
        {
            COp.LOGFONT[] logfontArray = new COp.LOGFONT[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                logfontArray[i] = OldObj[i];
            }

            return logfontArray;
        }

        /// <summary>
        /// For class elements, only references are copied, so the old and new arrays share the same
        /// objects.
        /// </summary>
        internal pc.ClsFontFile[] ReAlloc(pc.ClsFontFile[] OldObj, int count)
        {
            pc.ClsFontFile[] fileArray = new pc.ClsFontFile[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                fileArray[i] = OldObj[i];
            }

            return fileArray;
        }

        internal pc.ClsPdfFont[] ReAlloc(pc.ClsPdfFont[] OldObj, int count)
        {
            pc.ClsPdfFont[] fontArray = new pc.ClsPdfFont[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                fontArray[i] = OldObj[i];
            }

            return fontArray;
        }

        internal pc.ClsPdfPict[] ReAlloc(pc.ClsPdfPict[] OldObj, int count)
        {
            pc.ClsPdfPict[] pictArray = new pc.ClsPdfPict[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                pictArray[i] = OldObj[i];
            }

            return pictArray;
        }

        internal pc.StrHandleTable[] ReAlloc(pc.StrHandleTable[] OldObj, int count)
        {
            pc.StrHandleTable[] tableArray = new pc.StrHandleTable[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                tableArray[i] = OldObj[i];
            }

            return tableArray;
        }

        internal pc.StrPdfBkm[] ReAlloc(pc.StrPdfBkm[] OldObj, int count)
        {
            pc.StrPdfBkm[] bkmArray = new pc.StrPdfBkm[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                bkmArray[i] = OldObj[i];
            }

            return bkmArray;
        }

        internal pc.StrPdfHlink[] ReAlloc(pc.StrPdfHlink[] OldObj, int count)
        {
            pc.StrPdfHlink[] hlinkArray = new pc.StrPdfHlink[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                hlinkArray[i] = OldObj[i];
            }

            return hlinkArray;
        }

        internal byte[] ReAlloc(byte[] OldObj, int count)
        {
            byte[] buffer = new byte[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                buffer[i] = OldObj[i];
            }

            return buffer;
        }

        /// <summary>
        /// Same as the int overload, but takes a uint count. The loop compares the int index
        /// against count, so it stops at the smaller of count and OldObj.Length.
        /// </summary>
        internal byte[] ReAlloc(byte[] OldObj, uint count)
        {
            byte[] buffer = new byte[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                buffer[i] = OldObj[i];
            }

            return buffer;
        }

        internal char[] ReAlloc(char[] OldObj, int count)
        {
            char[] chrArray = new char[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                chrArray[i] = OldObj[i];
            }

            return chrArray;
        }

        internal int[] ReAlloc(int[] OldObj, int count)
        {
            int[] numArray = new int[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                numArray[i] = OldObj[i];
            }

            return numArray;
        }

        internal ushort[] ReAlloc(ushort[] OldObj, int count)
        {
            ushort[] numArray = new ushort[count];
            for (int i = 0; (i < count) && (i < OldObj.Length); i++)
            {
                numArray[i] = OldObj[i];
            }

            return numArray;
        }

        /// <summary>
        /// flags is passed by value, so the assignment inside has no effect on the caller and only
        /// the returned value carries the result. For example, flags 518 and flag 512 return 6.
        /// </summary>
        internal static int ResetFlag(int flags, int flag)
        {
            return flags = flags & ~flag;
        }

        /// <summary>
        /// Unlike ResetFlag, this clears the bit in the caller's variable through ref and also
        /// returns the new value.
        /// </summary>
        internal static int ResetLongFlag(ref int flags, int flag)
        {
            return flags = flags & ~flag;
        }

        internal static int ResetUintFlag(ref int flags, int flag)
        {
            return flags = flags & ~flag;
        }

        /// <summary>
        /// Rounds val to the nearest multiple of step, with halves rounding away from zero. It
        /// works on the absolute value and restores the sign at the end. For example, RoundInt(8,
        /// 5) gives 10, RoundInt(7, 5) gives 5 and RoundInt(-17, 5) gives -15. step must not be 0.
        /// </summary>
        internal int RoundInt(int val, int step)
        {
            bool flag = false;
            if (val < 0)
            {
                val = -val;
                flag = true;
            }
            int num = step * ((val + (step / 2)) / step);
            if (flag)
            {
                return -num;
            }

            return num;
        }

        /// <summary>
        /// Writes exactly size bytes: the low 8 bits of each char, cut off after size chars, then
        /// zero padding. For example, "ab" with size 4 writes 'a', 'b', 0, 0. The buffer must have
        /// size bytes free from off.
        /// </summary>
        internal static void SaveString(string str, byte[] data, ref int off, int size)
        {
            int length = str.Length;
            int num = 0;
            while ((num < length) && (num < size))
            {
                data[off] = (byte)str[num];
                num++;
                off++;
            }

            // Starts at length, so no padding is written when the string fills or exceeds size.
            for (num = length; num < size; num++)
            {
                data[off] = 0;
                off++;
            }
        }

        /// <summary>
        /// Writes the value as two ushorts, low half first, which is the inverse of MakeUint. For
        /// example, 0x04030201 is written as the bytes 01 02 03 04.
        /// </summary>
        internal static void SaveUint(uint val, byte[] data, ref int off)
        {
            SaveUshort((ushort)(val & 0xffff), data, ref off);
            SaveUshort((ushort)(val >> 0x10), data, ref off);
        }

        /// <summary>
        /// Little-endian order, the inverse of MakeUshort. For example, 0x1234 is written as 34
        /// then 12.
        /// </summary>
        internal static void SaveUshort(ushort val, byte[] data, ref int off)
        {
            data[off] = (byte)(val & 0xff);
            off++;
            data[off] = (byte)(val >> 8);
            off++;
        }

        /// <summary>
        /// The inverse of PointsToScrX: it multiplies by 72 and divides by e.ScrResX with rounding.
        /// For example, 12 pixels at 96 gives 9 points.
        /// </summary>
        internal int ScrToPointsX(int x)
        {
            return MulDiv(x, 0x48, e.ScrResX);
        }

        internal int ScrToPointsY(int x)
        {
            return MulDiv(x, 0x48, e.ScrResY);
        }

        /// <summary>
        /// 1440 twips per inch divided by the screen resolution. For example, 96 pixels at a
        /// ScrResX of 96 gives 1440 twips.
        /// </summary>
        internal int ScrToTwipsX(int x)
        {
            return MulDiv(x, 1440, e.ScrResX);
        }

        internal int ScrToTwipsY(int x)
        {
            return MulDiv(x, 1440, e.ScrResY);
        }

        /// <summary>
        /// Takes right and bottom as coordinates, not as a width and height. Because OurRect is an
        /// out parameter, all four fields must be assigned here.
        /// </summary>
        internal void SetRect(out COp.RECT OurRect, int x, int y, int right, int bottom)
        {
            OurRect.left = x;
            OurRect.top = y;
            OurRect.right = right;
            OurRect.bottom = bottom;
        }

        /// <summary>
        /// Copies misc, dfl, enc and pdo from e so that later calls, such as TraceStack through
        /// misc, can reach them. It must run after e is set, and it always returns true. op is not
        /// copied.
        /// </summary>
        internal bool SetRef()
        {
            this.misc = e.misc;
            this.dfl = e.dfl;
            this.enc = e.enc;
            this.pdo = e.pdo;
            return true;
        }

        internal bool SwapInts(ref int pVal1, ref int pVal2)
        {
            int num = pVal1;
            pVal1 = pVal2;
            pVal2 = num;
            return true;
        }

        /// <summary>
        /// Converts Width and Height back into right and bottom coordinates by adding them to X and
        /// Y. This is the inverse of ToRectangle.
        /// </summary>
        internal COp.RECT ToRect(System.Drawing.Rectangle rect)
        {
            return new COp.RECT()
            {
                left = rect.X,
                top = rect.Y,
                right = rect.X + rect.Width,
                bottom = rect.Y + rect.Height
            };
        }

        internal System.Drawing.Rectangle ToRectangle(COp.RECT OurRect)
        {
            return System.Drawing.Rectangle.FromLTRB(OurRect.left, OurRect.top, OurRect.right, OurRect.bottom);
        }

        /// <summary>
        /// Builds a one-character string from a character code. Values above 0xFFFF are cut to 16
        /// bits by the char cast.
        /// </summary>
        internal string ToStr(int val)
        {
            return new string((char)val, 1);
        }

        /// <summary>
        /// Frame 0 is TraceStack itself, so the printed count and the loop both skip it and list
        /// only the callers, innermost first. It needs misc, which SetRef assigns.
        /// </summary>
        internal void TraceStack()
        {
            StackTrace trace = new StackTrace();
            int frameCount = trace.FrameCount;
            misc.OurPrintf("***************************");
            misc.OurPrintf("Frame Count:", frameCount - 1);
            for (int i = 1; i < frameCount; i++)
            {
                System.Reflection.MethodBase method = trace.GetFrame(i).GetMethod();
                misc.OurPrintf("  Method:", method.Name);
            }
        }

        internal bool True(int[] x)
        {
            return x != null;
        }

        internal bool True(ushort[] x)
        {
            return x != null;
        }

        internal bool True(bool x)
        {
            return x;
        }

        internal bool True(byte[] x)
        {
            return x != null;
        }

        internal bool True(char[] x)
        {
            return x != null;
        }

        internal bool True(Bitmap x)
        {
            return x != null;
        }

        internal bool True(Brush x)
        {
            return x != null;
        }

        internal bool True(Font x)
        {
            return x != null;
        }

        internal bool True(Graphics x)
        {
            return x != null;
        }

        internal bool True(Pen x)
        {
            return x != null;
        }

        internal bool True(Region x)
        {
            return x != null;
        }

        internal bool True(int x)
        {
            return x != 0;
        }

        internal bool True(IntPtr x)
        {
            return x != IntPtr.Zero;
        }

        internal bool True(string x)
        {
            return x != null;
        }

        internal bool True(uint x)
        {
            return x != 0;
        }

        internal bool True(Control x)
        {
            return x != null;
        }

        internal bool True(Cursor x)
        {
            return x != null;
        }

        internal bool True(InputLanguage x)
        {
            return x != null;
        }

        /// <summary>
        /// 1440 twips per inch and 2.54 cm per inch give x*2.54/1440, written as x*254/144000. For
        /// example, 1440 twips gives 2.54 cm.
        /// </summary>
        internal float TwipsToCm(int x)
        {
            return (x * 254f) / 144000f;
        }

        /// <summary>
        /// Multiplies by 635 EMUs per twip. It overflows int once x exceeds about 3.38 million
        /// twips.
        /// </summary>
        internal int TwipsToEmu(int x)
        {
            return x * 635;
        }

        internal float TwipsToInches(int x)
        {
            return (x / 1440f);
        }

        internal float TwipsToPoints(int x)
        {
            return (x / 20f);
        }

        /// <summary>
        /// 0x5a0 is 1440, so this scales twips by e.ScrResX/1440 with MulDiv rounding. For example,
        /// 1440 twips at 96 gives 96 pixels.
        /// </summary>
        internal int TwipsToScrX(int x)
        {
            return MulDiv(x, e.ScrResX, 0x5a0);
        }

        internal int TwipsToScrY(int x)
        {
            return MulDiv(x, e.ScrResY, 0x5a0);
        }

        /// <summary>
        /// Reads three ushorts (fmt, length, language) and then 256 single-byte entries, which
        /// advances off by 262 bytes in total.
        /// </summary>
        internal class ClsCmapFmt
        {
            internal ushort fmt;
            internal byte[] glyphs;
            internal ushort language;
            internal ushort length;

            internal ClsCmapFmt(byte[] data, ref int off)
            {
                this.fmt = pc.MakeUshort(data, ref off);
                this.length = pc.MakeUshort(data, ref off);
                this.language = pc.MakeUshort(data, ref off);
                this.glyphs = new byte[0x100];
                for (int i = 0; i < 0x100; i++)
                {
                    this.glyphs[i] = pc.MakeByte(data, ref off);
                }
            }
        }

        /// <summary>
        /// Reads only the seven ushort header fields, advancing off by 14 bytes. No per-segment
        /// arrays are read here.
        /// </summary>
        internal class ClsCmapFmt4
        {
            internal ushort EntrySelector;
            internal ushort fmt;
            internal ushort language;
            internal ushort length;
            internal ushort RangeShift;
            internal ushort SearchRange;
            internal ushort SegCount;

            internal ClsCmapFmt4(byte[] data, ref int off)
            {
                this.fmt = pc.MakeUshort(data, ref off);
                this.length = pc.MakeUshort(data, ref off);
                this.language = pc.MakeUshort(data, ref off);
                this.SegCount = pc.MakeUshort(data, ref off);
                this.SearchRange = pc.MakeUshort(data, ref off);
                this.EntrySelector = pc.MakeUshort(data, ref off);
                this.RangeShift = pc.MakeUshort(data, ref off);
            }
        }

        /// <summary>
        /// Reads two ushorts, advancing off by 4 bytes.
        /// </summary>
        internal class ClsCmapHdr
        {
            internal ushort NumSubtables;
            internal ushort version;

            internal ClsCmapHdr(byte[] data, ref int off)
            {
                this.version = pc.MakeUshort(data, ref off);
                this.NumSubtables = pc.MakeUshort(data, ref off);
            }
        }

        /// <summary>
        /// Reads two ushorts and one uint, advancing off by 8 bytes.
        /// </summary>
        internal class ClsCmapSubTable
        {
            internal uint offset;
            internal ushort PlatformId;
            internal ushort PlatformSpecId;

            internal ClsCmapSubTable(byte[] data, ref int off)
            {
                this.PlatformId = pc.MakeUshort(data, ref off);
                this.PlatformSpecId = pc.MakeUshort(data, ref off);
                this.offset = pc.MakeUint(data, ref off);
            }
        }

        /// <summary>
        /// Reads flags and then the glyph index, advancing off by 4 bytes.
        /// </summary>
        internal class ClsCompoundGlyph
        {
            internal ushort flags;
            internal ushort GlyphIdx;

            internal ClsCompoundGlyph(byte[] data, ref int off)
            {
                this.flags = pc.MakeUshort(data, ref off);
                this.GlyphIdx = pc.MakeUshort(data, ref off);
            }
        }

        /// <summary>
        /// Holds a LOGFONT array together with its allocated capacity and its filled count. The
        /// array can be grown with the LOGFONT ReAlloc overload.
        /// </summary>
        internal class ClsEnumFonts
        {
            internal int MaxLogFonts;
            internal COp.LOGFONT[] pLogFont;
            internal int TotalLogFonts;
        }

        /// <summary>
        /// Plain field holder. Its array fields can be resized with the matching ReAlloc overloads.
        /// </summary>
        internal class ClsFontFile
        {
            internal ushort[] chars;
            internal int CMapObjNbr;
            internal int[] ExtFont;
            internal byte[] FontData;
            internal int FontDataSize;
            internal ushort[] glyph;
            internal bool IsOpenType;
            internal COp.LOGFONT lFont;
            internal byte[] LowGlyphs;
            internal ushort[] MapChar1;
            internal ushort[] MapChar2;
            internal ushort[] MapChar3;
            internal int MaxChars;
            internal int MaxGlyphs;
            internal int ObjNbr;
            internal int TotalChars;
            internal int TotalExtFonts;
            internal int TotalGlyphs;
        }

        /// <summary>
        /// Each field is read as an unsigned 16-bit value and cast to short, so 0xFFFF becomes -1.
        /// The record takes 10 bytes.
        /// </summary>
        internal class ClsGlyph
        {
            internal short NumContours;
            internal short xMax;
            internal short xMin;
            internal short yMax;
            internal short yMin;

            internal ClsGlyph(byte[] data, ref int off)
            {
                this.NumContours = (short)pc.MakeUshort(data, ref off);
                this.xMin = (short)pc.MakeUshort(data, ref off);
                this.yMin = (short)pc.MakeUshort(data, ref off);
                this.xMax = (short)pc.MakeUshort(data, ref off);
                this.yMax = (short)pc.MakeUshort(data, ref off);
            }
        }

        /// <summary>
        /// Reads and writes a uint and four ushorts in the same order, 12 bytes in all, so
        /// Save(data, ref off) writes back exactly what the constructor read.
        /// </summary>
        internal class ClsOffset
        {
            internal ushort EntrySelector;
            internal ushort NumTables;
            internal ushort RangeShift;
            internal uint ScalerType;
            internal ushort SearchRange;

            internal ClsOffset(byte[] data, ref int off)
            {
                this.ScalerType = pc.MakeUint(data, ref off);
                this.NumTables = pc.MakeUshort(data, ref off);
                this.SearchRange = pc.MakeUshort(data, ref off);
                this.EntrySelector = pc.MakeUshort(data, ref off);
                this.RangeShift = pc.MakeUshort(data, ref off);
            }

            internal void Save(byte[] data, ref int off)
            {
                pc.SaveUint(this.ScalerType, data, ref off);
                pc.SaveUshort(this.NumTables, data, ref off);
                pc.SaveUshort(this.SearchRange, data, ref off);
                pc.SaveUshort(this.EntrySelector, data, ref off);
                pc.SaveUshort(this.RangeShift, data, ref off);
            }

            /// <summary>
            /// Runs the reading constructor on null data, which advances off without reading, so
            /// the returned byte count is always 12 and stays in step with the fields the
            /// constructor reads.
            /// </summary>
            internal static int SizeOf()
            {
                int off = 0;
                new pc.ClsOffset(null, ref off);
                return off;
            }
        }

        /// <summary>
        /// Plain field holder. FontFileIdx and obj are plain ints with no range checks in this
        /// class.
        /// </summary>
        internal class ClsPdfFont
        {
            internal int FontFileIdx;
            internal bool IsUnicode;
            internal COp.LOGFONT lFont;
            internal int obj;
            internal string typeface;
        }

        /// <summary>
        /// Plain field holder for output state. Its char and int arrays can be grown with ReAlloc,
        /// and StreamType takes the STREAM_* values by its name.
        /// </summary>
        internal class ClsPdfOut
        {
            internal char[] buf;
            internal int BufIndex;
            internal int BufLen;
            internal int ContentLen;
            internal int ContentMaxLen;
            internal int flags;
            internal int indents;
            internal int MaxObjects;
            internal int MaxPages;
            internal int MaxTextLen;
            internal BinaryWriter oFile;
            internal char[] pContent;
            internal int[] pObjectLoc;
            internal int[] pPageObj;
            internal char[] pResource;
            internal int ResourceLen;
            internal int ResourceMaxLen;
            internal bool SpacePending;
            internal int StateCount;
            internal int StreamType;
            internal char[] text;
            internal int TextLen;
            internal int TotalObjects;
            internal int TotalPages;
            internal bool WritingControl;
        }

        /// <summary>
        /// Plain field holder for picture data. Its pColor entries use the RGBQUAD layout below.
        /// </summary>
        internal class ClsPdfPict
        {
            internal int AlphaPictId;
            internal int BitCount;
            internal bool encrypted;
            internal bool HasAlphaChannel;
            internal int height;
            internal bool IsAlphaChannel;
            internal bool IsXparent;
            internal int len;
            internal int obj;
            internal pc.RGBQUAD[] pColor;
            internal byte[] pMem;
            internal int pMemSize;
            internal byte[] pStream;
            internal int SubPict;
            internal int TerPict;
            internal int width;
            internal int XparentColor;
        }

        /// <summary>
        /// Plain field holder. MAX_STATES (50) caps how many of these states a caller may keep.
        /// </summary>
        internal class ClsState
        {
            internal bool PathEndWritten;
            internal int PathFlag;
            internal bool PathWritten;
            internal COp.RECT StClipRect;
            internal uint StCurBrushIdx;
            internal bool StIntersectClipRect;
            internal int StMapMode;
            internal float sx;
            internal float sy;
            internal float tx;
            internal float ty;
            internal bool WritingPath;
            internal COp.XFORM xm;
        }

        /// <summary>
        /// Reads a 4-char tag with MakeString and then three uints, 16 bytes in all. offset and
        /// length are cast to int, so uint values above int.MaxValue become negative.
        /// </summary>
        internal class ClsTableDir
        {
            internal uint CheckSum;
            internal int length;
            internal int offset;
            internal string type;

            internal ClsTableDir(byte[] data, ref int off)
            {
                this.type = pc.MakeString(data, ref off, 4);
                this.CheckSum = pc.MakeUint(data, ref off);
                this.offset = (int)pc.MakeUint(data, ref off);
                this.length = (int)pc.MakeUint(data, ref off);
            }

            /// <summary>
            /// Writes fields in the same order and widths the constructor reads. SaveString writes
            /// exactly 4 bytes for the tag, cutting off or zero-padding it as needed.
            /// </summary>
            internal void Save(byte[] data, ref int off)
            {
                pc.SaveString(this.type, data, ref off, 4);
                pc.SaveUint(this.CheckSum, data, ref off);
                pc.SaveUint((uint)this.offset, data, ref off);
                pc.SaveUint((uint)this.length, data, ref off);
            }

            /// <summary>
            /// Measures the record by running the constructor over null data. The result is always
            /// 16 bytes.
            /// </summary>
            internal static int SizeOf()
            {
                int off = 0;
                new pc.ClsTableDir(null, ref off);
                return off;
            }
        }

        /// <summary>
        /// Sequential layout with fixed-size marshalling: sign is marshalled as 2 bytes and name as
        /// a 100-character buffer. The 100 characters include the terminator, so longer names are
        /// cut off when marshalled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfBkm
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int level;
            internal int page;
            internal int y;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 100)]
            internal string name;

            /// <summary>
            /// Allocates a fresh 2-byte sign on the variable it is called on and returns a copy of
            /// the struct.
            /// </summary>
            internal pc.StrPdfBkm init()
            {
                this.SetSize();
                return this;
            }

            internal void SetSize()
            {
                this.sign = new byte[2];
            }

            /// <summary>
            /// MemberwiseClone copies the fields, and SetSize then gives the copy its own sign
            /// array before the bytes are copied. Without SetSize, both values would share one
            /// array. name is a string and is shared.
            /// </summary>
            internal pc.StrPdfBkm Copy()
            {
                pc.StrPdfBkm bkm = (pc.StrPdfBkm)base.MemberwiseClone();
                bkm.SetSize();
                if ((this.sign != null) && (this.sign.Length > 0))
                {
                    for (int i = 0; i < this.sign.Length; i++)
                    {
                        bkm.sign[i] = this.sign[i];
                    }
                }

                return bkm;
            }
        }

        /// <summary>
        /// Marshalled as 2 sign bytes, the int and bool fields, and 40 reserved bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfFontId
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int FontId;
            internal int expand;
            internal bool IsXparent;
            internal int XparentColor;
            internal int BaseHeight;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] reserved;
            /// <summary>
            /// Allocates sign and a 40-byte reserved array set to zero, then returns a copy of the
            /// struct.
            /// </summary>
            internal pc.StrPdfFontId init()
            {
                this.SetSize();
                this.reserved = new byte[40];
                for (int i = 0; i < 40; i++)
                {
                    this.reserved[i] = 0;
                }

                return this;
            }

            internal void SetSize()
            {
                this.sign = new byte[2];
            }

            /// <summary>
            /// Gives the copy its own sign array. reserved is not reallocated, so the copy and the
            /// original refer to the same reserved array.
            /// </summary>
            internal pc.StrPdfFontId Copy()
            {
                pc.StrPdfFontId id = (pc.StrPdfFontId)base.MemberwiseClone();
                id.SetSize();
                if ((this.sign != null) && (this.sign.Length > 0))
                {
                    for (int i = 0; i < this.sign.Length; i++)
                    {
                        id.sign[i] = this.sign[i];
                    }
                }

                return id;
            }
        }

        /// <summary>
        /// url is marshalled as a fixed 0x3e9 (1001) character buffer, terminator included.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct StrPdfHlink
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            internal byte[] sign;
            internal int page;
            internal int x;
            internal int y;
            internal int width;
            internal int height;
            internal int type;
            internal int obj;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x3e9)]
            internal string url;

            internal pc.StrPdfHlink init()
            {
                this.SetSize();
                return this;
            }

            internal void SetSize()
            {
                this.sign = new byte[2];
            }

            /// <summary>
            /// Like StrPdfBkm.Copy: the copy gets its own sign array, while url is a shared string.
            /// </summary>
            internal pc.StrPdfHlink Copy()
            {
                pc.StrPdfHlink hlink = (pc.StrPdfHlink)base.MemberwiseClone();
                hlink.SetSize();
                if ((this.sign != null) && (this.sign.Length > 0))
                {
                    for (int i = 0; i < this.sign.Length; i++)
                    {
                        hlink.sign[i] = this.sign[i];
                    }
                }

                return hlink;
            }
        }

        /// <summary>
        /// Uses the same field names as the Windows GDI EXTLOGPEN structure, with elpHatch held as
        /// an IntPtr so its width follows the process.
        /// </summary>
        internal struct EXTLOGPEN
        {
            internal uint elpPenStyle;
            internal uint elpWidth;
            internal uint elpBrushStyle;
            internal uint elpColor;
            internal IntPtr elpHatch;
            internal uint elpNumEntries;
        }

        /// <summary>
        /// Holds lbHatch as a 32-bit int. LOGBRUSH64 below holds it as a 64-bit long, so the two
        /// structs differ in size.
        /// </summary>
        internal struct LOGBRUSH
        {
            internal uint lbStyle;
            internal uint lbColor;
            internal int lbHatch;
        }

        internal struct LOGBRUSH64
        {
            internal uint lbStyle;
            internal uint lbColor;
            internal long lbHatch;
        }

        internal struct LOGPEN
        {
            internal uint lopnStyle;
            internal int lopnWidthX;
            internal int lopnWidthY;
            internal uint lopnColor;
        }

        /// <summary>
        /// The channel order is blue, green, red, reserved, as in a Windows RGBQUAD color-table
        /// entry.
        /// </summary>
        internal struct RGBQUAD
        {
            internal byte rgbBlue;
            internal byte rgbGreen;
            internal byte rgbRed;
            internal byte rgbReserved;
        }

        /// <summary>
        /// The struct starts with a bounds rectangle and the destination extent. eM11 through eDy
        /// form a 2x3 transform. The offset and byte-count pairs follow, with cxSrc and cySrc at
        /// the end.
        /// </summary>
        internal struct StrAlphaBlend
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint BkColor;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal int cxSrc;
            internal int cySrc;
        }

        /// <summary>
        /// Holds a bounding box and two points of the COp types.
        /// </summary>
        internal struct StrArc
        {
            internal COp.RECT rclBox;
            internal COp.OP_POINT ptlStart;
            internal COp.OP_POINT ptlEnd;
        }

        /// <summary>
        /// Has the same layout as StrStretchBlt without the trailing cxSrc and cySrc, so it carries
        /// no source size of its own.
        /// </summary>
        internal struct StrBitBlt
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint crBkColorSrc;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
        }

        internal struct StrExtEx
        {
            internal uint cx;
            internal uint cy;
        }

        /// <summary>
        /// Holds the bounds, scale, reference point, character count and string offset, followed by
        /// the clip rectangle and the offDx offset.
        /// </summary>
        internal struct StrExtTextOut
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal uint iGraphicsMode;
            internal float exScale;
            internal float eyScale;
            internal int RefPointX;
            internal int RefPointY;
            internal uint nChars;
            internal uint offString;
            internal uint fOptions;
            internal int ClipRectLeft;
            internal int ClipRectTop;
            internal int ClipRectRight;
            internal int ClipRectBottom;
            internal uint offDx;
        }

        internal struct StrFillRgn
        {
            internal COp.RECT rclBounds;
            internal int cbRgnData;
            internal int ihBrush;
        }

        /// <summary>
        /// One entry of a handle table. InUse tells whether the slot is occupied, and IsBrush tells
        /// whether style and color describe a brush. Arrays of entries can be grown with ReAlloc.
        /// </summary>
        internal struct StrHandleTable
        {
            internal bool InUse;
            internal bool IsBrush;
            internal uint style;
            internal uint color;
        }

        /// <summary>
        /// Extends the StrBitBlt field layout with a second set of position, usage, offset and size
        /// fields for a mask.
        /// </summary>
        internal struct StrMaskBlt
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop4;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint BkColorSrc;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal int xMask;
            internal int yMask;
            internal uint iUsageMask;
            internal uint offBmiMask;
            internal uint cbBmiMask;
            internal uint offBitsMask;
            internal uint cbBitsMask;
        }

        internal struct StrOrgEx
        {
            internal uint x;
            internal uint y;
        }

        internal struct StrPointRec
        {
            internal uint x;
            internal uint y;
        }

        /// <summary>
        /// Holds a bounds rectangle followed by a point count.
        /// </summary>
        internal struct StrPolyBezier16
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int count;
        }

        /// <summary>
        /// Holds separate polygon and total point counts after the bounds.
        /// </summary>
        internal struct StrPolyPolygon16
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int PolyCount;
            internal int PointCount;
        }

        internal struct StrPolygon16
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int count;
        }

        internal struct StrRectangle
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
        }

        /// <summary>
        /// Holds the header sizes, entry count and bounding rectangle.
        /// </summary>
        internal struct StrRgnDataHeader
        {
            internal int dwSize;
            internal int iType;
            internal int nCount;
            internal int nRgnSize;
            internal COp.RECT rcBound;
        }

        internal struct StrStretchBlt
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int cxDest;
            internal int cyDest;
            internal uint dwRop;
            internal int xSrc;
            internal int ySrc;
            internal float eM11;
            internal float eM12;
            internal float eM21;
            internal float eM22;
            internal float eDx;
            internal float eDy;
            internal uint BkColor;
            internal uint iUsageSrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal int cxSrc;
            internal int cySrc;
        }

        /// <summary>
        /// The field order differs from StrStretchBlt: the source fields come before the offsets,
        /// and dwRop, cxDest and cyDest come last.
        /// </summary>
        internal struct StrStretchDiBits
        {
            internal int BoundsLeft;
            internal int BoundsTop;
            internal int BoundsRight;
            internal int BoundsBottom;
            internal int xDest;
            internal int yDest;
            internal int xSrc;
            internal int ySrc;
            internal int cxSrc;
            internal int cySrc;
            internal uint offBmiSrc;
            internal uint cbBmiSrc;
            internal uint offBitsSrc;
            internal uint cbBitsSrc;
            internal uint iUsageSrc;
            internal uint dwRop;
            internal int cxDest;
            internal int cyDest;
        }
    }
}
