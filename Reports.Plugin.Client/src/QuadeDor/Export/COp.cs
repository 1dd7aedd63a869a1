using System;
using System.Runtime.InteropServices;

namespace QuadeDor.Export
{
    /// <summary>
    /// Common base of the PDF writer's parts: the facade of CFct and the Windows GDI record layouts they read.
    /// </summary>
    public class COp : CFct
    {
        internal COp() { }

        internal COp(ImPdfGenerator Pdn) : base(Pdn) { }

        // GDI and CryptoAPI constants (wingdi.h, wincrypt.h)
        internal const int TRANSPARENT = 1;
        internal const int MM_TEXT = 1, MM_LOMETRIC = 2, MM_HIMETRIC = 3, MM_LOENGLISH = 4, MM_HIENGLISH = 5;
        internal const int ETO_OPAQUE = 0x0002, ETO_GLYPH_INDEX = 0x0010, ETO_RTLREADING = 0x0080;
        internal const int TA_UPDATECP = 1;
        internal const int SYMBOL_CHARSET = 2;
        internal const int FW_REGULAR = 400;
        internal const int TMPF_TRUETYPE = 0x04;
        internal const int GCP_CLASSIN = 0x00080000;
        internal const int PS_STYLE_MASK = 0x0000000F, PS_ENDCAP_MASK = 0x00000F00, PS_JOIN_MASK = 0x0000F000, PS_JOIN_BEVEL = 0x00001000;
        internal const int BS_SOLID = 0, BS_NULL = 1, BS_HOLLOW = 1;
        internal const int WHITE_BRUSH = 0, LTGRAY_BRUSH = 1, GRAY_BRUSH = 2, DKGRAY_BRUSH = 3, BLACK_BRUSH = 4, NULL_BRUSH = 5;
        internal const int WHITE_PEN = 6, BLACK_PEN = 7, NULL_PEN = 8, SYSTEM_FONT = 13, DC_BRUSH = 18;
        // Stock object indexes as they are stored in EMF records (high bit set)
        internal const uint IDX_WHITE_BRUSH = 0x80000000, IDX_LTGRAY_BRUSH = 0x80000001, IDX_GRAY_BRUSH = 0x80000002,
            IDX_DKGRAY_BRUSH = 0x80000003, IDX_BLACK_BRUSH = 0x80000004, IDX_NULL_BRUSH = 0x80000005, IDX_DC_BRUSH = 0x80000012;
        internal const int PT_CLOSEFIGURE = 0x01, PT_LINETO = 0x02, PT_BEZIERTO = 0x04, PT_MOVETO = 0x06;
        internal const int SRCCOPY = 0x00CC0020, SRCPAINT = 0x00EE0086, SRCAND = 0x008800C6, SRCINVERT = 0x00660046,
            MERGECOPY = 0x00C000CA, PATINVERT = 0x005A0049;
        internal const int TWIPS_PER_POINT = 20;
        internal const uint PROV_RSA_AES = 24, CRYPT_VERIFYCONTEXT = 0xF0000000;
        internal const int ALG_TYPE_STREAM = 4 << 9;
        internal const uint CALG_AES_128 = 0x0000660e;
        internal const byte PLAINTEXTKEYBLOB = 0x8, CUR_BLOB_VERSION = 2;
        internal const int KP_IV = 1;
        internal const uint NTE_BAD_KEYSET = 0x80090016;

        [DllImport("gdi32.dll")] internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);
        [DllImport("gdi32.dll")] internal static extern bool DeleteObject(IntPtr ho);
        [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern IntPtr CreateFontIndirect(ref LOGFONT lplf);
        [DllImport("gdi32.dll")] internal static extern int GetDeviceCaps(IntPtr hdc, int index);

        [StructLayout(LayoutKind.Sequential)]
        public struct GCP_RESULTS
        {
            public int lStructSize;
            public IntPtr lpOutString;
            public IntPtr lpOrder;
            public IntPtr lpDx;
            public IntPtr lpCaretPos;
            public IntPtr lpClass;
            public IntPtr lpGlyphs;
            public int nGlyphs;
            public int nMaxFit;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFOHEADER
        {
            public int biSize;
            public int biWidth;
            public int biHeight;
            public short biPlanes;
            public short biBitCount;
            public uint biCompression;
            public uint biSizeImage;
            public int biXPelsPerMeter;
            public int biYPelsPerMeter;
            public uint biClrUsed;
            public uint biClrImportant;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct PUBLICKEYSTRUC
        {
            public byte bType;
            public byte bVersion;
            public short reserved;
            public uint aiKeyAlg;
        }

        /// <summary>
        /// A plain-text key blob for CryptImportKey: header, key length and the key bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct StrKeyData
        {
            public PUBLICKEYSTRUC pkInfo;
            public int len;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] KeyBytes;
        }

        /// <summary>
        /// The Windows GDI, window and CryptoAPI functions the writer calls; they exist only on Windows.
        /// </summary>
        internal static class Win32
        {
            internal const int LOGPIXELSX = 88, LOGPIXELSY = 90;
            internal const int GW_CHILD = 5;
            internal const int EM_SETSEL = 0x00B1, EM_SCROLLCARET = 0x00B7, EM_REPLACESEL = 0x00C2;

            [DllImport("gdi32.dll")] internal static extern IntPtr CreateBitmap(int nWidth, int nHeight, uint cPlanes, uint cBitsPerPel, byte[] lpvBits);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateCompatibleBitmap(IntPtr hdc, int cx, int cy);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateCompatibleDC(IntPtr hdc);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern IntPtr CreateFontIndirect(ref LOGFONT lplf);
            [DllImport("gdi32.dll")] internal static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);
            [DllImport("gdi32.dll")] internal static extern bool DeleteDC(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern bool DeleteObject(IntPtr ho);
            [DllImport("gdi32.dll")] internal static extern bool DPtoLP(IntPtr hdc, [In, Out] OP_POINT[] lppt, int c);
            [DllImport("gdi32.dll")] internal static extern bool LPtoDP(IntPtr hdc, [In, Out] OP_POINT[] lppt, int c);
            [DllImport("gdi32.dll")] internal static extern int GetArcDirection(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern uint GetBkColor(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern int GetBkMode(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern uint GetTextColor(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern uint GetTextAlign(IntPtr hdc);
            [DllImport("gdi32.dll")] internal static extern uint GetPixel(IntPtr hdc, int x, int y);
            [DllImport("gdi32.dll")] internal static extern bool GetCharWidth(IntPtr hdc, uint iFirst, uint iLast, [Out] int[] lpBuffer);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetCharacterPlacement(IntPtr hdc, ushort[] lpString, int nCount, int nMexExtent, ref GCP_RESULTS lpResults, int dwFlags);
            [DllImport("gdi32.dll")] internal static extern int GetClipRgn(IntPtr hdc, IntPtr hrgn);
            [DllImport("gdi32.dll")] internal static extern int GetDIBits(IntPtr hdc, IntPtr hbm, uint start, uint cLines, byte[] lpvBits, ref BITMAPINFOHEADER lpbmi, uint usage);
            [DllImport("gdi32.dll")] internal static extern int SetDIBits(IntPtr hdc, IntPtr hbm, uint start, uint cLines, IntPtr lpBits, IntPtr lpbmi, uint ColorUse);
            [DllImport("gdi32.dll")] internal static extern uint GetFontData(IntPtr hdc, uint dwTable, uint dwOffset, IntPtr pvBuffer, uint cjBuffer);
            [DllImport("gdi32.dll")] internal static extern uint GetFontData(IntPtr hdc, uint dwTable, uint dwOffset, byte[] pvBuffer, uint cjBuffer);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern uint GetGlyphIndices(IntPtr hdc, ushort[] lpstr, int c, [Out] ushort[] pgi, uint fl);
            [DllImport("gdi32.dll")] internal static extern int GetObject(IntPtr h, int c, IntPtr pv);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetObject(IntPtr h, int c, out LOGFONT pv);
            [DllImport("gdi32.dll")] internal static extern int GetObject(IntPtr h, int c, out pc.LOGBRUSH pv);
            [DllImport("gdi32.dll")] internal static extern int GetObject(IntPtr h, int c, out pc.LOGBRUSH64 pv);
            [DllImport("gdi32.dll")] internal static extern int GetObject(IntPtr h, int c, out pc.LOGPEN pv);
            [DllImport("gdi32.dll")] internal static extern int GetObject(IntPtr h, int c, out pc.EXTLOGPEN pv);
            [DllImport("gdi32.dll")] internal static extern int GetPath(IntPtr hdc, IntPtr apt, IntPtr aj, int cpt);
            [DllImport("gdi32.dll")] internal static extern int GetRegionData(IntPtr hrgn, int nCount, IntPtr lpRgnData);
            [DllImport("gdi32.dll")] internal static extern IntPtr GetStockObject(int i);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern bool GetTextExtentPoint(IntPtr hdc, ushort[] lpString, int c, out SIZE psizl);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern int GetTextFace(IntPtr hdc, int c, [Out] char[] lpName);
            [DllImport("gdi32.dll", CharSet = CharSet.Unicode)] internal static extern bool GetTextMetrics(IntPtr hdc, out TEXTMETRIC lptm);
            [DllImport("gdi32.dll")] internal static extern bool GetWorldTransform(IntPtr hdc, out XFORM lpxf);
            [DllImport("gdi32.dll")] internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr h);
            [DllImport("user32.dll")] internal static extern IntPtr GetDC(IntPtr hWnd);
            [DllImport("user32.dll")] internal static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
            [DllImport("user32.dll", CharSet = CharSet.Unicode)] internal static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
            [DllImport("user32.dll")] internal static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);
            [DllImport("user32.dll", CharSet = CharSet.Unicode)] internal static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);
            [DllImport("user32.dll", CharSet = CharSet.Unicode)] internal static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, string lParam);
            [DllImport("kernel32.dll")] internal static extern uint GetLastError();
            [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)] internal static extern bool CryptAcquireContext(out IntPtr phProv, string szContainer, IntPtr szProvider, uint dwProvType, uint dwFlags);
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptAcquireContext(out IntPtr phProv, IntPtr szContainer, IntPtr szProvider, uint dwProvType, uint dwFlags);
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptImportKey(IntPtr hProv, ref StrKeyData pbData, int dwDataLen, IntPtr hPubKey, int dwFlags, out IntPtr phKey);
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, int dwFlags, byte[] pbData, ref int pdwDataLen, int dwBufLen);
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptGetKeyParam(IntPtr hKey, int dwParam, byte[] pbData, ref int pdwDataLen, int dwFlags);
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptDestroyKey(IntPtr hKey);
            [DllImport("advapi32.dll", SetLastError = true)] internal static extern bool CryptReleaseContext(IntPtr hProv, int dwFlags);
        }
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct OP_POINT
        {
            public int x;
            public int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SIZE
        {
            public int cx;
            public int cy;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct XFORM
        {
            public float eM11;
            public float eM12;
            public float eM21;
            public float eM22;
            public float eDx;
            public float eDy;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct TEXTMETRIC
        {
            public int tmHeight;
            public int tmAscent;
            public int tmDescent;
            public int tmInternalLeading;
            public int tmExternalLeading;
            public int tmAveCharWidth;
            public int tmMaxCharWidth;
            public int tmWeight;
            public int tmOverhang;
            public int tmDigitizedAspectX;
            public int tmDigitizedAspectY;
            public char tmFirstChar;
            public char tmLastChar;
            public char tmDefaultChar;
            public char tmBreakChar;
            public byte tmItalic;
            public byte tmUnderlined;
            public byte tmStruckOut;
            public byte tmPitchAndFamily;
            public byte tmCharSet;
        }
    }
}
