/*
 * Turns recorded drawing into PDF objects by replaying a metafile on an off-screen GDI device
 * context and reading the selected brush, pen, font, text settings and transform back from that
 * context (hMetaDC). PdcDrawMetafile and PdcDrawWebHpnMetafile build the off-screen context and
 * enumerate the metafile records. PdcEndPage turns the accumulated content into a stream object
 * and a page object. PdcEndDoc then writes fonts, images, the resource dictionary, the page tree,
 * optional encryption, the catalog, the cross-reference table and the trailer. Fonts, pictures,
 * pages and object offsets live in growable tables that are shared across these calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;


namespace QuadeDor.Export{

	public partial class ImPdfGenerator:COp {

		/// <summary>
		/// Returns the glyph index of one UTF-16 code unit in the font selected into hDC. Flag 1
		/// (GGI_MARK_NONEXISTING_GLYPHS) makes GDI write 0xFFFF for a missing glyph. The slot is
		/// also preset to 0xFFFF, so an exception or a call that writes nothing gives the same "not
		/// found" value.
		/// </summary>
		private ushort GetGlyphIndex(IntPtr hDC,ushort chr) {
			ushort[] glyphidx = new ushort[1];
			ushort[] pStr={chr};
			
			glyphidx[0]=0xFFFF;
			try {
				Win32.GetGlyphIndices(hDC,pStr,1,glyphidx,1);
			}
			catch(Exception ) {
				return glyphidx[0];
			}
			return glyphidx[0];
		}			

		/// <summary>
		/// Fills a LOGBRUSH for the current brush and sets IsNullBrush when the brush paints
		/// nothing. Known stock indices map straight to fixed colours. An index that is in use in
		/// HandleTable takes its stored style and colour. Any other index is read back from the
		/// metafile DC.
		/// </summary>
		internal pc.LOGBRUSH GetLogBrush(out bool IsNullBrush) {
			// Returns corresponding settings for the current brush object.
			
			pc.LOGBRUSH Br = new pc.LOGBRUSH();
			pc.LOGBRUSH64 Br64 = new pc.LOGBRUSH64();
			int w;
			IntPtr hPrevBr;
			
			IsNullBrush = false;
			// Solid is the default so that each stock-colour branch only has to set lbColor. The
			// grey values are equal in all three bytes, so COLORREF byte order does not matter for
			// them.
			Br.lbStyle = BS_SOLID;
			if (CurBrushIdx == IDX_WHITE_BRUSH) 
				Br.lbColor = 0xFFFFFF;
			else if (CurBrushIdx == IDX_LTGRAY_BRUSH) 
				Br.lbColor = 0xC0C0C0;
			else if (CurBrushIdx == IDX_GRAY_BRUSH) 
				Br.lbColor = 0x808080;
			else if (CurBrushIdx == IDX_DKGRAY_BRUSH) 
				Br.lbColor = 0x404040;
			else if (CurBrushIdx == IDX_BLACK_BRUSH) 
				Br.lbColor = 0;
			else if (CurBrushIdx == IDX_NULL_BRUSH) 
				Br.lbStyle = BS_NULL;
			else if (CurBrushIdx < HandleTableSize && HandleTable[CurBrushIdx].InUse) {
				Br.lbStyle = HandleTable[CurBrushIdx].style;
				Br.lbColor = HandleTable[CurBrushIdx].color;
			}
			else {

				// The handle of the brush currently selected into the DC is obtained by selecting
				// the stock black brush, which returns the previous brush. That brush is put back
				// at the end, so the DC state is unchanged afterwards.
				hMetaDC = GetMetaDC();
				hPrevBr = SelectObject(hMetaDC,Win32.GetStockObject(BLACK_BRUSH));
				IsNullBrush = (hPrevBr == Win32.GetStockObject(NULL_BRUSH));

				// Get the Brush 
				if (Win32.GetObject(hPrevBr,Marshal.SizeOf(Br64),out Br64) == Marshal.SizeOf(Br64)) {					
					// The 64-bit layout is tried first because lbHatch is pointer-sized. If
					// GetObject does not return exactly that size, the call is repeated with the
					// 32-bit LOGBRUSH.
					Br.lbStyle = Br64.lbStyle;
					Br.lbColor = Br64.lbColor;
					Br.lbHatch = (int)Br64.lbHatch;
				}
				else
					w = Win32.GetObject(hPrevBr,Marshal.SizeOf(Br),out Br);
				// Reset the original select object.
				SelectObject(hMetaDC,hPrevBr);
			}
			// Hollow and null brush styles are reported as null even when they came from the
			// handle table or from GetObject rather than from the stock null brush.
			if (Br.lbStyle == BS_NULL || Br.lbStyle == BS_HOLLOW)
				IsNullBrush = true;
			return Br;
		}

		/// <summary>
		/// Reads the LOGFONT of the font selected into the metafile DC. It swaps in the stock
		/// system font to obtain the current font handle, calls GetObject on that handle, then
		/// reselects the original font.
		/// </summary>
		internal LOGFONT GetLogFont() {

			// Returns corresponding settings for the current font object.
			LOGFONT Fn = new LOGFONT();
			IntPtr hPrevFn;

			hMetaDC = GetMetaDC();			
			hPrevFn = SelectObject(hMetaDC,Win32.GetStockObject(SYSTEM_FONT));
			
			// Get the Font 
			Win32.GetObject(hPrevFn,Marshal.SizeOf(Fn),out Fn);
			// Reset the original select object.
			SelectObject(hMetaDC,hPrevFn);
			return Fn;
		}

		internal pc.LOGPEN GetLogPen(out bool IsNullPen) {
			int EndCapStyle=0,JoinStyle=0;
			return GetLogPen2(out IsNullPen,out EndCapStyle,out JoinStyle);
		}
		/// <summary>
		/// Reads the current pen from the metafile DC and also returns its end-cap and join bits,
		/// which are 0 for a plain pen. A probe call to GetObject with no buffer returns the object
		/// size. A result equal to sizeof(LOGPEN) means a plain pen. Any other size is read as an
		/// EXTLOGPEN and converted into the LOGPEN fields.
		/// </summary>
		internal pc.LOGPEN GetLogPen2(out bool IsNullPen,out int EndCapStyle,out int JoinStyle) {
			// Returns corresponding settings for the current Pen object.
			
			pc.LOGPEN Pen = new pc.LOGPEN();
			pc.EXTLOGPEN ExtPen = new pc.EXTLOGPEN();
			IntPtr hPrevPen;
			int cb;
			
			hMetaDC = GetMetaDC();
			// Selecting the stock black pen returns the pen that was selected before. It is
			// compared with the stock null pen and restored before returning.
			hPrevPen = SelectObject(hMetaDC,Win32.GetStockObject(BLACK_PEN));
			IsNullPen = (hPrevPen == Win32.GetStockObject(NULL_PEN));

			// Get the pen
			cb = Win32.GetObject(hPrevPen,Marshal.SizeOf(Pen),IntPtr.Zero);
			EndCapStyle = JoinStyle = 0;
			if (cb == Marshal.SizeOf(Pen))
				Win32.GetObject(hPrevPen,Marshal.SizeOf(Pen),out Pen);
			else {
				// An extended pen has a single width, so the same value is copied to X and Y.
				// elpPenStyle packs the line style, end cap and join into one value; the three
				// masks below separate them.
				cb = Win32.GetObject(hPrevPen,Marshal.SizeOf(ExtPen),out ExtPen);
				uint width = ExtPen.elpWidth;	// This shall be limited to 16 bits.	
				Pen.lopnWidthY = (int)width;
				Pen.lopnWidthX = (int)width;
				Pen.lopnColor = ExtPen.elpColor;
				Pen.lopnStyle = (uint)(ExtPen.elpPenStyle & PS_STYLE_MASK);
				EndCapStyle = ((int)ExtPen.elpPenStyle & PS_ENDCAP_MASK);
				JoinStyle = ((int)ExtPen.elpPenStyle & PS_JOIN_MASK);
			}
			// Verify that the pen width(X) is reasonable, as some programs use the
			// 1 pixel width convention rather than using 0 for a single width pen.
			if (Pen.lopnWidthX == 0 || Pen.lopnWidthX == 1) {
				// Maps the device points (0,0) and (100,100) to logical units to get a per-pixel
				// scale. After this block, a width of 0 or 1 always leaves with lopnWidthX equal
				// to 1.
				OP_POINT[] pPoints=new OP_POINT[2];
				pPoints[0].y=pPoints[0].x=0;
				pPoints[1].y=pPoints[1].x=100;
				DPtoLP(pPoints,2);
				int dx=Math.Abs(pPoints[1].x - pPoints[0].x);
				Pen.lopnWidthX=MulDiv(dx,1,100);
				Pen.lopnWidthX = 1;
			}
			// Reset the original select object.
			SelectObject(hMetaDC,hPrevPen);
			return Pen;
		}
		
		/// <summary>
		/// Returns hMetaDC and fetches the HDC from MetaGr only when False reports the field as
		/// unset. Each getter below goes through this method, so they all act on the same context.
		/// </summary>
		internal IntPtr GetMetaDC() {
			if (False(hMetaDC))
				hMetaDC = MetaGr.GetHdc();
			return hMetaDC;
		}
		
		internal int GetTextAlign() {
			hMetaDC = GetMetaDC();
			return (int)Win32.GetTextAlign(hMetaDC);
		}
		
		internal uint GetTextColor() {
			hMetaDC = GetMetaDC();
			return (uint)Win32.GetTextColor(hMetaDC);
		}
		
		internal void GetTextExtentPoint(ushort[] ptr,int len,out SIZE size) {
			hMetaDC = GetMetaDC();
			Win32.GetTextExtentPoint(hMetaDC,ptr,len,out size);
		}

		internal string GetTextFace() {
			char[] FontFace = new char[33];

			hMetaDC = GetMetaDC();				
			// The buffer holds 33 characters, and the count returned by GetTextFace sets the
			// string length, so the name is cut to whatever fits in that buffer.
			return new string(FontFace,0,Win32.GetTextFace(hMetaDC,33,FontFace));
		}

		internal TEXTMETRIC GetTextMetric() {

			TEXTMETRIC Metric = new TEXTMETRIC();

			hMetaDC = GetMetaDC();				
			Win32.GetTextMetrics(hMetaDC,out Metric);
			return Metric;
		}

		/// <summary>
		/// Returns the index in FontFile of a font file whose glyphs can render str, or -1. The
		/// search runs in order. First it tries files already tied to ExtFontId. Then it tries the
		/// current font's own data, which also sets IsCurFont. Then any file already loaded. Last,
		/// it scans every installed font family. A match found in the scan also gets each character
		/// of str added to its char table.
		/// </summary>
		internal int GetUnicodeFontFile(ushort[] str,int StrSize,out bool IsCurFont,bool IsAllLower,bool IsGlyphIndex) {
			int Found,NewId,j,i;
			pc.ClsEnumFonts EnumFont = new pc.ClsEnumFonts();
			int  FileSize = 0;
			IntPtr hDC = hMetaDC;
			byte[] FontData = new byte[256];
			LOGFONT pFont;

			IsCurFont = false;
	
			// Check the already tested Exact font file
			if (!PropMultiDoc && ExtFontId >= 0) {
				// This cache is used only for single-document output and only when an external
				// font id has been set. A file qualifies when it is linked to that id and
				// ValidateFontData accepts str against its low-glyph map.
				for (i=0 ; i<TotalFontFiles ; ++i) {
					for (j=0 ; j<FontFile[i].TotalExtFonts ; ++j) {
						if (FontFile[i].ExtFont[j] == ExtFontId) {
							if (ValidateFontData(hDC,FontFile[i].FontData,FontFile[i].FontDataSize,str,StrSize,FontFile[i].LowGlyphs))
								return i;
						}
					}
				}
			}

			// The LOGFONT of the current font is read before the data request because both
			// PdcGetFontData and AddToFontFileTable need it. Its charset also seeds the
			// system-wide search below.
			pFont = GetLogFont();
			// Determine whether the font is OTF or TTF
			bool IsOTF = this.IsOTF(hDC);
			byte[] data = PdcGetFontData(hDC,str,StrSize,out FileSize,pFont,FontData,IsGlyphIndex);
			// When the current font supplies data, a new table entry is created and flagged with
			// whether it is OpenType. A font without a glyf table that fails here ends the search
			// with -1, unless IsAllLower is set.
			if (data != null) {
				NewId = AddToFontFileTable(data,FileSize,pFont,FontData);
				FontFile[NewId].IsOpenType = IsOTF;
				IsCurFont = true;
				return NewId;
			}
			else if (IsOTF && !IsAllLower)
				return -1;
			
			// Check the font file which is already added..
			if (!IsAllLower) {
				// Any loaded file that validates str is reused before searching the system.
				// IsAllLower skips this step.
				for (i=0; i < TotalFontFiles ; ++i) {
					if (ValidateFontData(hDC,FontFile[i].FontData,FontFile[i].FontDataSize,str,StrSize,FontFile[i].LowGlyphs))
						return i;
				}
			}

			//  Font file not specified in the registry or found in the system directory.  Look through
			//  all of the fonts on the system for one which will map the strings appropriately for the
			//  text export.

			FileSize=0;

			// The scan uses a screen DC, not the metafile DC, so each candidate font can be
			// selected without disturbing the metafile's selection. The DC is released just before
			// returning.
			hDC = Win32.GetDC(IntPtr.Zero);
			NewId = -1;

			OurEnumFonts(EnumFont);
			int InFamily = 0;
			// The loop makes at most two passes. Pass 0 matches the current charset. Pass 1 runs
			// only when pass 0 found nothing and not (charset <= 2 with IsAllLower). Pass 1
			// matches charset 0 and treats charset 1 as 0.
			byte wCharSet = pFont.lfCharSet;
			for (;;) {
				for (i=0 ; i<EnumFont.TotalLogFonts ; ++i) {
					byte CharSet = EnumFont.pLogFont[i].lfCharSet;
					if (InFamily > 0 && CharSet == 1)
						CharSet = 0;		// Default

					// A candidate is skipped only when both its charset and its face name differ
					// from the current font. A match on either one is enough to try it.
					if (CharSet != wCharSet && pFont.lfFaceName != EnumFont.pLogFont[i].lfFaceName)
						continue;		// Wrong type or never mind typeface
					IntPtr hFont;
					if ((hFont=Win32.CreateFontIndirect(ref EnumFont.pLogFont[i])) != IntPtr.Zero) {
						IntPtr hSrcFont = Win32.SelectObject(hDC,hFont);
						// Obtain the font name and prepare table for converting unicode to PDF encodings.
						data = PdcGetFontData(hDC,str,StrSize,out FileSize,EnumFont.pLogFont[i],FontData,false);
						Win32.SelectObject(hDC,hSrcFont);
						Win32.DeleteObject(hFont);
						if (data != null) {
							NewId = AddToFontFileTable(data,FileSize,EnumFont.pLogFont[i],FontData);
							break;
						}
					}
				}
	
				// After pass 0, the loop stops if a font was found, or if the charset is 0 to 2
				// and the text is all lower. For example, if charset 0 finds nothing and
				// IsAllLower is false, pass 1 runs with wCharSet 0. After pass 1, InFamily is 1,
				// so the first test always stops the loop.
				if (!(NewId < 0 && InFamily == 0) || (wCharSet <= 2 && IsAllLower))
					break;
				wCharSet = 0;
				InFamily++;
			}
	
			if (NewId >= 0) {
				for (i=0 ; i<StrSize ; ++i)
					AddToCharTable(NewId,str[i]);
			}
	
			Win32.ReleaseDC(IntPtr.Zero,hDC);
			return NewId;
		}
		
		internal XFORM GetWorldTransform() {
			XFORM Xm = new XFORM();
			hMetaDC = GetMetaDC();
			Win32.GetWorldTransform(hMetaDC,out Xm);
			return Xm;
		}

		/// <summary>
		/// Treats every index from IDX_WHITE_BRUSH to IDX_NULL_BRUSH as a stock brush. Any other
		/// index that shares a bit with IDX_WHITE_BRUSH is rejected. Otherwise, the index counts
		/// only if it is within the table, in use and marked as a brush.
		/// </summary>
		internal bool IsBrushHandleIdx(uint idx) {
			if (((idx >= IDX_WHITE_BRUSH) && (idx <= IDX_NULL_BRUSH)))
				return true;
			if ((idx & IDX_WHITE_BRUSH)!=0)
				return false;
			if (idx < HandleTableSize && HandleTable[idx].InUse && HandleTable[idx].IsBrush)
				return true;
			return false;
		}

		/// <summary>
		/// Only SRCCOPY, SRCAND and the SRCPAINT constant count as supported raster operations. The
		/// last one is compared against the field value rather than listed as a case label.
		/// </summary>
		internal bool IsImplementedRop(int rop) {
			// This function checks ROP is supported or not
			switch(rop) {
				case 0x00CC0020:	// SRCCOPY
				case 0x008800C6:	// SRCAND
				// If Rop is recognized, return TRUE
					return true;
			}
			return rop == SRCPAINT;
		}
		
		/// <summary>
		/// Asks GetFontData for the size of the glyf table. GDI_ERROR (uint.MaxValue) means the
		/// font has no TrueType glyf outlines, and that result is what this method reports as
		/// OpenType.
		/// </summary>
		internal bool IsOTF(IntPtr hDC) {
			// We only need to check the table name is "glyf" or not

			uint retVal = Win32.GetFontData(hDC,MakeTableName("glyf"),0,IntPtr.Zero,0);

			return (retVal == uint.MaxValue);
		}

		public bool LogPrintf(params object[] msg) {
			return misc.LogPrintf(msg);
		}

		internal bool LPtoDP(OP_POINT[] pt,int count) {

			hMetaDC = GetMetaDC();			
			return Win32.LPtoDP(hMetaDC,pt,count);
		}

		/// <summary>
		/// Returns a picture-table id for an 8-bit alpha mask. An existing alpha entry with the
		/// same size, no colour table and byte-identical pMem is reused. Otherwise the data is
		/// deflated and appended as a new entry. The result is -1 only when growing the table
		/// fails.
		/// </summary>
		internal int MakeAlphaPictId(byte[] pMem,int count,int width,int height) {
			int Len=0,Id=-1;
			int i,j;
			byte[] pStream;

			// Search the specified emf file data entry
			for (i = 0 ; i<TotalPicts ; ++i) {
				if (pict[i].pMemSize != count || pict[i].pMem == null || pict[i].pColor != null ||
					!pict[i].IsAlphaChannel)
					continue;
				for (j=0; j<count ; ++j)
					if (pict[i].pMem[j] != pMem[j])
						break;
				if (j == count)
					return i;
			}
	
			// Compression is done before the table is grown. On a growth failure, the deflated
			// stream is discarded along with the -1 result.
			pStream = SsDeflate(pMem,count,out Len,true);

			if (TotalPicts >= MaxPicts) {
				// The table grows by a quarter, with at least 10 more entries, and one extra slot
				// is allocated past MaxPicts. For example, MaxPicts 40 gives 50. MaxPicts 0 gives
				// 0, which is raised to TotalPicts + 10.
				int ReqMax = MulDiv(MaxPicts,5,4);

				if (ReqMax <= TotalPicts)
					ReqMax = TotalPicts + 10;
				if (pict == null)  
					pict = new pc.ClsPdfPict[ReqMax+1];
				else 
					pict = ReAlloc(pict,ReqMax+1); 
				if (pict == null) {
					PrintError(Eef.ER_PdcMakeEmfPictId, "MakeAlphaPictId");
					return -1;
				}
				MaxPicts = ReqMax;
			}
			// Assign it in the table
			pict[TotalPicts] = new pc.ClsPdfPict();
			// pMem is kept as given, not copied. The duplicate search above compares against it,
			// so the caller should not change the buffer afterwards.
			pict[TotalPicts].pStream = pStream;
			pict[TotalPicts].len = Len;
			pict[TotalPicts].pMem = pMem;
			pict[TotalPicts].pMemSize = count;
			pict[TotalPicts].width = width;
			pict[TotalPicts].height = height;
			pict[TotalPicts].BitCount = 8;
			pict[TotalPicts].TerPict = -1;
			pict[TotalPicts].SubPict = -1;
			pict[TotalPicts].IsXparent = false;
			pict[TotalPicts].XparentColor = 0;
			pict[TotalPicts].HasAlphaChannel = false;
			pict[TotalPicts].AlphaPictId = -1;
			pict[TotalPicts].IsAlphaChannel = true;
			pict[TotalPicts].pColor = null;	// Full Color
			pict[TotalPicts].obj = -1;

			// Remember the ID
			Id = TotalPicts;
			++TotalPicts;
			return Id;
		}

		internal uint MakeTableName(string x) {
			// Packs a four-character table tag with the first character in the lowest byte, which
			// is the tag order GetFontData expects. For "glyf", 'g' ends up in bits 0 to 7 and 'f'
			// in bits 24 to 31.
			return (((uint)x[3]) << 24) + (((uint)x[2]) << 16) + (((uint)x[1]) << 8) + x[0];
		}

		/// <summary>
		/// Divides by the world-transform scale, read fresh on each call. For example, 300 with
		/// eM11 = 2.0 gives 150. The result is truncated toward zero when cast to int.
		/// </summary>
		internal int MetaLogToWorldX(int val) {
			// Converts metafile logical to world X value
			// metafile x <=> Returns  World x (Inch unit)
			
			XFORM Xm = GetWorldTransform();
			val = (int)(val / Xm.eM11);
			return val;
		}

		internal int  MetaLogToWorldY(int val) {

			XFORM Xm=GetWorldTransform();
			val = (int)(val / Xm.eM22);
			return val;
		}

		/// <summary>
		/// Builds a LOGFONT list from all installed font families. Each family is instantiated at
		/// 12 points and converted to a GDI font handle, and GetObject reads its LOGFONT. The list
		/// grows 50 entries at a time, plus one spare slot. The method returns true in every case.
		/// </summary>
		internal bool OurEnumFonts(pc.ClsEnumFonts pFont) {
			// Use System.Drawing.Font to get the Font contents
			
			FontFamily[] fa=FontFamily.Families;

			for(int i=0;i<fa.Length;i++){
				Font fnt;
				string s=fa[i].Name;
				// A family that cannot be constructed in the default style throws here and is
				// skipped.
				try {
					fnt=new Font(new FontFamily(s),12);
				}
				catch(Exception ){
					continue;
				}
				IntPtr hFont=fnt.ToHfont();
				if (hFont != IntPtr.Zero) {
					LOGFONT LogFont;
					// The first GetObject call, with no buffer, returns the structure size. A zero
					// size, or a second call that fills nothing, leaves the font out of the list.
					int size = Win32.GetObject(hFont,0,IntPtr.Zero);
					if (size != 0 && Win32.GetObject(hFont,size,out LogFont) != 0 ){
						if (pFont.TotalLogFonts >= pFont.MaxLogFonts) {
							int ReqMaxLogFonts = pFont.TotalLogFonts + 50;
							if (pFont.pLogFont == null || 
								pFont.MaxLogFonts == 0)  
								pFont.pLogFont = new LOGFONT[ReqMaxLogFonts+1]; 
							else
								pFont.pLogFont = ReAlloc(pFont.pLogFont,ReqMaxLogFonts+1);
							pFont.MaxLogFonts = ReqMaxLogFonts;
						}
						pFont.pLogFont[pFont.TotalLogFonts] = new LOGFONT();
						pFont.pLogFont[pFont.TotalLogFonts] = LogFont;	// Copy the LOGFONT
						++(pFont.TotalLogFonts);
					}
				}
				// The GDI handle from ToHfont and the managed Font are both freed for every
				// family, whether or not its LOGFONT was added.
				DeleteObject(hFont);
				fnt.Dispose();
			}
			return true;
		}
	
		public bool OurPrintf(params object[] msg) {
			return misc.OurPrintf(msg);
		}

		/// <summary>
		/// Replays a metafile into PDF content. It records the metafile DPI and the window extents,
		/// forces the current matrix to be written, then saves the current scale into MetaSx/MetaSy
		/// and resets it to 1. It opens a graphics state with "q". It then enumerates every record
		/// through EnhMetafileProc onto a white off-screen bitmap.
		/// </summary>
		public bool PdcDrawMetafile(Metafile mfile,int ResX,int ResY) {

			pc.ClsPdfOut OutFile=pPdf;
			metafile=mfile;

			MetafileHeader pmh=metafile.GetMetafileHeader();
			MetaDevResX = pmh.DpiX;
			MetaDevResY = pmh.DpiY;
			WinExtX = ResX;
			WinExtY = ResY;

			// Setting WriteMatrix before DoWriteMatrix makes the matrix write now. As the existing
			// comment says, DoWriteMatrix clears the flag for the next call.
			WriteMatrix = true;		// DoWriteMatrix will initialize next one to FALSE.
			DoWriteMatrix();
			MetaSx = CurSx;
			MetaSy = CurSy;
			CurSx = CurSy = 1.0f;

			WritePdfText(OutFile,"q ",true);
	
			PushState();

			MetaLogResX = ResX;
			MetaLogResY = ResY;

			// Prepare Off-Screen
			int w = (int)(PageWidth * pmh.DpiX / 1440.0f);
			// Page sizes are in twips (1440 per inch), so the bitmap matches the page at the
			// metafile DPI. For example, 12240 twips at 96 DPI gives 816 pixels. In web mode, the
			// destination size in screen pixels is rescaled to the metafile DPI instead.
			int h = (int)(PageHeight * pmh.DpiY / 1440.0f);
			if (InWebHpn) {
				h = (int)(WebDestHeight * pmh.DpiY / ScrResY); 
				w = (int)(WebDestWidth * pmh.DpiX / ScrResX); 
			}
			// hMetaDC is assigned directly here, so GetMetaDC returns this memory DC. The brush,
			// pen, font and transform getters therefore read state from this context.
			hMetaDC = Win32.CreateCompatibleDC(hRefDC);
			Metafile clone = metafile.Clone() as Metafile;
			IntPtr hmp = Win32.CreateCompatibleBitmap(hRefDC,w,h);
			IntPtr ohmp = Win32.SelectObject(hMetaDC,hmp);
			MetaGr = Graphics.FromHdc(hMetaDC);
			MetaGr.FillRectangle(Brushes.White,new Rectangle(0,0,w,h));
			RecNo = 0;
			// Enumeration runs synchronously, so the Graphics, bitmap and DC can be torn down
			// right after it. The original bitmap is reselected before the new one is deleted.
			Graphics.EnumerateMetafileProc proc = new Graphics.EnumerateMetafileProc(EnhMetafileProc);
			MetaGr.EnumerateMetafile(metafile,new Rectangle(0,0,w,h),proc);
			MetaGr.Dispose();
			Win32.SelectObject(hMetaDC,ohmp);
			Win32.DeleteObject(hmp);
			Win32.DeleteDC(hMetaDC);
			// If any state is still open, one "Q" is written and the saved state is popped.
			if (OutFile.StateCount > 0) {
				WritePdfText(OutFile,"Q ",true);
				PopState();
			}
			return true;
		}

		/// <summary>
		/// Places a web-page metafile band on the PDF page. In web mode it resets the drawing state
		/// and the handle table first. It then writes a "cm" matrix that converts screen pixels to
		/// points at the destination position, each step wrapped in q/PushState. After
		/// PdcDrawMetafile, it closes every open state with "Q" and clears InWebHpn.
		/// </summary>
		public bool PdcDrawWebHpnMetafile(Metafile mfile,int ResX,int ResY,
			bool InWeb,bool FilterRecords,int PageBandNo,short[] RecY,
			int RecCount,int DestX,int DestY,int DestWidth,int DestHeight,
			int BandWidth,int BandHeight,int HExtra) {
			pc.ClsPdfOut OutFile= pPdf;

			InWebHpn = InWeb;
			FilterHpnRecords = FilterRecords;
			if (InWebHpn) {
				WebRecY = RecY;
				WebRecCount = RecCount;
				WebBandWidth = BandWidth;
				WebBandLimitHeight = BandHeight;

				WebExtraWidth = HExtra;	// Average char width * ClipHoriSpaces
				WebDestWidth = DestWidth;
				WebDestHeight  = DestHeight ;
				WebPageBandNo = PageBandNo;

				// This will not be the Form, although there is a similarity
				OutFile.StreamType = STREAM_CONTENT;

				WriteMatrix = false;
				OutFile.StateCount = 0;
				OutFile.indents = 8;
				ObjContent = 0;
				CurSx = CurSy = 1.0f;
				CurTx = CurTy = 0.0f;
				CurBrushIdx = IDX_NULL_BRUSH;

				// Set Default mapping mode to MM_TEXT Variable
				CurMapMode = MM_TEXT;
				CurXm = new XFORM();
				CurXm.eM11 = CurXm.eM22 = 1;
				PathWritten = false;
				WritingPath = PathEndWritten = false;
				WritePdfText(OutFile,"q ",false);
				PushState();

				// Cange the VIEWPORT and WINDOW to the Actual page
				// Coordinate  -->  In the coordinate W400H300

				VpOrgX = VpOrgY = 0;
				WinOrgX = WinOrgY = 0;
				VpExtX = ScrResX;
				VpExtY = ScrResY;

				// Change the scale so that the external metafile is inserted in the right
				// sizing.
				WinExtX = ScrResX;
				WinExtY = ScrResY;

				// Compute the web hardcopy position on the PDF page.
				// TWIPS --> PDF page : 1 INCH = 72 PT.
				PageTx = DestX * 72.0f / ScrResX;
				// PDF's origin is at the bottom left and PageHeight is in twips, so PageHeight /
				// 20 is the page height in points. The destination Y is subtracted from it after
				// converting pixels to points. For example, with ScrResX 96 and DestX 192, PageTx
				// is 144 points.
				PageTy = PageHeight / 20.0f - DestY * 72.0f / ScrResY;
				PageSx = 72.0f / ScrResX;
				PageSy = 72.0f / ScrResY;

				String  text = String.Format("{0} 0 0 {1} {2} {3} cm ",
					FloatToStr(PageSx),FloatToStr(PageSy),FloatToStr(PageTx),FloatToStr(PageTy)); 
				WritePdfText(OutFile,text,true);
				WritePdfText(OutFile,"q ",false);
				PushState();

				// Manage the Brush and Pen Stock objects...
				HandleTableSize = 1;
				// The handle table is reset to one entry, so indices left over from an earlier
				// metafile are no longer treated as in use.
				HandleTable = new pc.StrHandleTable[HandleTableSize];
				HandleTable[0] = new pc.StrHandleTable();	// Fix an initial null brush/Pen
			}
			bool retCd = PdcDrawMetafile(mfile,ResX,ResY);
			int i;
			// One "Q" is emitted for each state still counted, which balances every "q" written on
			// both the web and the plain paths.
			for (i=0 ; i<OutFile.StateCount ; ++i)
				WritePdfText(OutFile,"Q",true);
			OutFile.StateCount = 0;
			InWebHpn = false;
			return retCd;

		}

		/// <summary>
		/// Finishes the document and saves it to the file named by OutFile.
		/// </summary>
		public bool PdcEndDoc() {
			byte[] Buf;
			string OutStr;

			return PdcEndDoc(false, out Buf,false,out OutStr);
		}

		/// <summary>
		/// Finishes the document and returns it as a string, without saving a file.
		/// </summary>
		public bool PdcEndDoc(out string buffer) {
			byte[] Buf;

			return PdcEndDoc(false, out Buf,true,out buffer);
		}

		/// <summary>
		/// Finishes the document and returns it as bytes, without saving a file.
		/// </summary>
		public bool PdcEndDoc(out byte[] buffer) {
			string OutStr;

			return PdcEndDoc(true,out buffer, false,out OutStr);
		}

		/// <summary>
		/// Writes every object left after the pages, in this order: font objects, picture objects,
		/// the shared resource dictionary, the page tree, outlines, links, optional encryption and
		/// the catalog. Then it writes the xref table and the trailer. It needs at least one
		/// finished page, because OpenAction reads pPageObj[0]. A file is saved only when neither
		/// output buffer is requested.
		/// </summary>
		internal bool PdcEndDoc(bool DoOutBytes,out byte[] OutBytes,bool DoOutStr,out string OutStr) {
			string WorkStr;
			int i;

			pc.ClsPdfOut OutFile = pPdf;
			int ObjOutlines=-1;
	
			OutBytes = null;
			OutStr = null;
			// Insert the All Font File contents.
			IntPtr hDC=Win32.GetDC(IntPtr.Zero);
			// Font objects are written through a temporary screen DC because the metafile DC may
			// already be gone. Their object numbers are stored for the /F references below.
			for (i=0 ; i<TotalFonts ; ++i) {
				font[i].obj = WriteFontObjects(i,hDC);
			}
			Win32.ReleaseDC(IntPtr.Zero,hDC);
			
			// Insert the bitmap, JPEG objects
			for (i=0 ; i<TotalPicts ; ++i) {
				pict[i].obj = WritePictObject(i);
			}
			// Write the resource table
			BeginPdfObject2(ObjResource);
			// All pages point to this one resource object. Fonts are named /F<index> and images
			// /img<index>, matching the table positions used when the content was written.
			WritePdfText(OutFile,"<<",true);
			OutFile.indents = OutFile.indents + 2;
			WritePdfText(OutFile,"/ProcSet [/PDF/Text/ImageC/ImageB]",true);
			// Insert the Font
			WritePdfText(OutFile,"/Font << ",false);
			OutFile.indents = OutFile.indents + 2;
			for (i=0 ; i<TotalFonts ; ++i) {
				WorkStr=String.Format("/F{0} {1} 0 R",i,font[i].obj);
				WritePdfText(OutFile,WorkStr,i != TotalFonts - 1);
			}
			OutFile.indents = OutFile.indents - 2;
			WritePdfText(OutFile,">>",true);
			// Insert the bitmap image resource table
			WritePdfText(OutFile,"/XObject << ",false);
			OutFile.indents = OutFile.indents + 2;
			for (i=0 ; i<TotalPicts ; ++i) {
				WorkStr=String.Format("/img{0} {1} 0 R",i,pict[i].obj);
				WritePdfText(OutFile,WorkStr,i != TotalPicts - 1);
			}
			
			OutFile.indents = OutFile.indents - 2;
			WritePdfText(OutFile,">>",true);

			// Insert the Extended graphics state so that we can use
			// AND, INVERT and MERGECOPY ROP 
			WritePdfText(OutFile,"/ExtGState <</SRCAND  <</Type /ExtGState/BM/Darken>> ",false);
			// These named graphics states map raster operations to PDF blend modes, for example
			// SRCAND to Darken and SRCPAINT to Lighten.
			WritePdfText(OutFile,"/SSMULT  <</Type /ExtGState/BM/Multiply>> ",false);
			WritePdfText(OutFile,"/SSDIFF  <</Type /ExtGState/BM/Difference>> ",false);
			WritePdfText(OutFile,"/SRCPAINT <</Type /ExtGState/BM/Lighten>> >>",true);
			OutFile.indents = OutFile.indents - 2;
			WritePdfText(OutFile,">>",true);
			EndPdfObject();
			
			// Generate Page Table
			BeginPdfObject2(ObjPageTable);			
			// The page tree MediaBox rounds twips up to whole points; for example, 12241 twips
			// gives 613. Each page's own MediaBox uses truncation instead.
			WritePdfText(OutFile,"<<",true);
			OutFile.indents = OutFile.indents + 2;
			WritePdfText(OutFile,"/Type/Pages",true);
			WorkStr=String.Format("/MediaBox [0 0 {0} {1}]",
				(PageWidth + 19) / 20, (PageHeight + 19) / 20);
			WritePdfText(OutFile,WorkStr,true);

			WritePdfText(OutFile,"/Kids [ ",false);
			for (i=0 ; i<OutFile.TotalPages ; ++i) {
				WorkStr=String.Format("{0} 0 R ",OutFile.pPageObj[i]);
				WritePdfText(OutFile,WorkStr,false);
			}
			WritePdfText(OutFile,"]",true);
			WorkStr=String.Format("/Count {0}",OutFile.TotalPages);
			WritePdfText(OutFile,WorkStr,true);
			OutFile.indents = OutFile.indents - 2;
			WritePdfText(OutFile,">>",true);
			EndPdfObject();

			// Write the Outline object
			if (PropBookmark && TotalPdfBkms > 0) 
				ObjOutlines = WriteOutlineObj();

			// Write the Hyperlink Objects
			WriteHlinkObj();

			// Write the Encryption as appropriate
			ObjEnc = -1;
			if (encrypt) {
				ObjEnc = BeginPdfObject();
				WritePdfText(OutFile,"<<",true);
				OutFile.indents += 2;
				// The encryption dictionary depends on the key type. AES uses revision 4 with a
				// crypt filter. A key of at least 16 bytes uses RC4 revision 3. Any shorter key
				// uses revision 2.
				if (DoAes) {
					WritePdfText(OutFile,"/CF<</StdCF<</AuthEvent/DocOpen/CFM/AESV2/Length 16>>>>",false);
					WorkStr="/Filter/Standard /R 4 /V 4/StmF/StdCF/StrF/StdCF /Length 128 /P "+PermFlagsOrg.ToString();
				}
				else if (EncKeyLen >= 16) {	// Although 128bit RC4, Acrobat will not open if /V 4 is specified..
					WorkStr="/Filter/Standard /R 3 /V 2 /Length 128 /P "+PermFlagsOrg.ToString();
				}
				else {
					WorkStr="/Filter/Standard /R 2 /V 1 /P "+PermFlagsOrg.ToString();
				}
				WritePdfText(OutFile,WorkStr,true);
				WritePdfText(OutFile,"/O",false);
				// The owner and user password entries are each written as 32-byte hex strings.
				WritePdfHexString(OwnerString,32);
				WritePdfText(OutFile,"/U",false);
				WritePdfHexString(UserString,32);
				OutFile.indents = OutFile.indents - 2;
				WritePdfText(OutFile,">>",true);
				EndPdfObject();
			}

			// Build the catalog object
			ObjRoot = BeginPdfObject();
			WritePdfText(OutFile,"<<",true);
			OutFile.indents = OutFile.indents + 2;
			WritePdfText(OutFile,"/Type/Catalog",true);
			WorkStr=String.Format("/Pages {0} 0 R",ObjPageTable);
			WritePdfText(OutFile,WorkStr,true);
	
			// Write the outline entry using the ObjOutlines
			if (ObjOutlines >= 0) {
				if (PropOpenBookmarkPane)
					WritePdfText(OutFile,"/PageMode/UseOutlines",true);

				WorkStr=String.Format("/Outlines {0} 0 R",ObjOutlines);
				WritePdfText(OutFile,WorkStr,true);
			}

			// Opening the document shows the first page at the current zoom; the three nulls keep
			// the viewer's position and zoom.
			WorkStr=String.Format("/OpenAction [ {0} 0 R /XYZ null null null ]",
				OutFile.pPageObj[0]);
			WritePdfText(OutFile,WorkStr,true);
			OutFile.indents = OutFile.indents - 2;
			WritePdfText(OutFile,">>",true);
			EndPdfObject();
	
			// Write the descriptionary table and the trailer
			int StartXRef = OutFile.BufIndex;
			// StartXRef holds the buffer offset of the "xref" keyword, which the trailer's
			// startxref entry must give.
			WritePdfText(OutFile,"xref",true);
			// The subsection count is ObjRoot + 1, which assumes the catalog is the highest object
			// number. Entry 0 is the fixed free-list head.
			WorkStr=String.Format("0 {0}",ObjRoot + 1);
			WritePdfText(OutFile,WorkStr,true);
			WritePdfText(OutFile,"0000000000 65535 f",true);

			for (i=0 ; i<OutFile.TotalObjects ; ++i) {
				WorkStr=String.Format("{0}",OutFile.pObjectLoc[i]);
				int wj = WorkStr.Length;
				// Each offset is padded with zeros to ten digits, as the xref format requires. For
				// example, 1234 becomes "0000001234 00000 n".
				int k = 10 - wj;
				if (k > 0) {
					WorkStr = new String('0',k) + WorkStr;
				}
				WorkStr = WorkStr + " 00000 n";
				WritePdfText(OutFile,WorkStr,true);
			}

			WritePdfText(OutFile,"trailer",true);

			BeginPdfDict();
			// /Size counts object 0 as well, hence the + 1.
			WorkStr=String.Format("/Size {0}",OutFile.TotalObjects + 1);
			WritePdfText(OutFile,WorkStr,true);
			WorkStr=String.Format("/Root {0} 0 R",ObjRoot);
			WritePdfText(OutFile,WorkStr,true);
			WorkStr=String.Format("/Info {0} 0 R",ObjInfo);
			WritePdfText(OutFile,WorkStr,true);
	
			if (encrypt && ObjEnc >= 0) {
				WorkStr=String.Format("/Encrypt {0} 0 R",ObjEnc);
				WritePdfText(OutFile,WorkStr,true);
			}
			// The same FileId is written for both parts of the /ID array.
			WritePdfText(OutFile,"/ID[",false);
			WritePdfHexString(FileId,16);
			WritePdfHexString(FileId,16);
			WritePdfText(OutFile,"] ",false);

			EndPdfDict();
			WritePdfText(OutFile,"startxref",true);
			WorkStr=String.Format("{0}",StartXRef);
			WritePdfText(OutFile,WorkStr,true);
			WritePdfText(OutFile,"%%EOF",true);
	
			// The bytes and string outputs can both be filled in one call. Either request
			// suppresses saving the file.
			if (DoOutBytes)
				OutBytes = PdcGetBytes();
			if (DoOutStr)
				OutStr = PdcGetData();
			if (!DoOutBytes && !DoOutStr && !PdcSaveFile(this.OutFile))
				return false;
	
			return true;
		}

		/// <summary>
		/// Closes the current page. It releases the reference DC, balances open states and turns
		/// the content buffer into a stream object, compressed and encrypted as configured. It then
		/// adds a page object that points to the shared resources, that stream and any link
		/// annotations. Page object numbers are collected in pPageObj for the page tree in
		/// PdcEndDoc.
		/// </summary>
		public bool PdcEndPage() {
			int i;

			// Clear the Path if it left.
			pc.ClsPdfOut OutFile=pPdf;
			// The compression setting is copied so that a failed deflate can turn it off for this
			// page only.
			bool CompFlag = PropCompressText;
			FlushPdfLine(OutFile);
						
			Win32.ReleaseDC(IntPtr.Zero,hRefDC);

			// Every "q" still open is closed before the stream is cut off. The counter is reset
			// because the next page starts a new content stream.
			for (i=0 ; i<OutFile.StateCount ; ++i)
				WritePdfText(OutFile,"Q",true);
			OutFile.StateCount = 0;
			FlushPdfLine(OutFile);
			OutFile.StreamType = STREAM_NONE;
			OutFile.indents = 0;

			// The content object number is reserved before encryption because EncryptString takes
			// it as an input.
			ObjContent = BeginPdfObject();
			String text = "";
			if (CompFlag) {
				int len=0;
				char[]  buffer = SsDeflate(OutFile.pContent,OutFile.ContentLen,out len,false);
				// If deflate returns length 0, the page falls back to an uncompressed stream. In
				// both cases /Length is the value enc.AesLen reports for the content length.
				if (len > 0) {
					OutFile.pContent = buffer;
					OutFile.ContentLen = len;
					text=String.Format("<</Filter /FlateDecode /Length {0}>>",enc.AesLen(OutFile.ContentLen));
				}
				else
					CompFlag = false;
			}
			if (!CompFlag)
				text=String.Format("<</Length {0}>>",enc.AesLen(OutFile.ContentLen));
			WritePdfText(OutFile,text,true);
			WritePdfTextCrLf(OutFile,"stream",true);

			// Flag bit 1 is cleared before the raw stream data is flushed.
			pc.ResetUintFlag(ref OutFile.flags,1); 
			OutFile.indents = OutFile.indents + 2;
			if (encrypt && OutFile.ContentLen > 0) {
				if (DoAes) {
					// The buffer is enlarged before in-place encryption. EncryptString receives
					// ContentLen by reference and can lengthen the content.
					OutFile.pContent = ReAlloc(OutFile.pContent,OutFile.ContentLen + 32 + 1);
				}
				enc.EncryptString(OutFile.pContent,ref OutFile.ContentLen, ObjContent,0);
			}
			FlushPdfContent(OutFile);
			OutFile.indents = OutFile.indents - 2;
			// "endstream" is written at indent 0, and the previous indent is restored afterwards.
			int TmpInd = OutFile.indents;
			OutFile.indents = 0;
			WritePdfText(OutFile,"endstream",true);
			OutFile.indents = TmpInd;
			EndPdfObject();

			// Build the page object for the page object table
			if (OutFile.TotalPages + 1 >= OutFile.MaxPages) {
				// The page-number table grows by a quarter, with at least 50 more slots. It is
				// grown one page early, so a start of MaxPages 0 goes straight to TotalPages + 50.
				OutFile.MaxPages = OutFile.MaxPages * 5 / 4;
				if (OutFile.MaxPages <= OutFile.TotalPages + 1)
					OutFile.MaxPages = OutFile.TotalPages + 50;
				if (OutFile.pPageObj == null)
					OutFile.pPageObj = new int[OutFile.MaxPages];
				else 
					OutFile.pPageObj = ReAlloc(OutFile.pPageObj,OutFile.MaxPages);
			}
			OutFile.pPageObj[OutFile.TotalPages] = BeginPdfObject();
			++(OutFile.TotalPages);
			WritePdfText(OutFile,"<<",true);
			OutFile.indents = OutFile.indents + 2;
			WritePdfText(OutFile,"/Type/Page",true);
			text=String.Format("/Parent {0} 0 R",ObjPageTable);
			WritePdfText(OutFile,text,true);
			text=String.Format("/Resources {0} 0 R",ObjResource);
			WritePdfText(OutFile,text,true);
			text=String.Format("/MediaBox [0 0 {0} {1}]",
				PageWidth / 20, PageHeight / 20);
			WritePdfText(OutFile,text,true);
			text=String.Format("/Contents {0} 0 R",ObjContent);
			WritePdfText(OutFile,text,true);
			text = String.Format("/Group << /S /Transparency /CS /DeviceRGB /I false /K false >>",
				new Object[0]);
			WritePdfText(OutFile,text,true);
	
			// Write Annotation Clause if Hyperlink is specified.
			for (i=PageFirstLnk ; i<TotalPdfLnks ; ++i) {
				// First checks whether any link since PageFirstLnk is a hyperlink or an internal
				// link, so that an empty /Annots array is never written.
				if (PdfLnk[i].type == Pdf.HLINKPDF_HYPERLINK || PdfLnk[i].type == Pdf.HLINKPDF_INTERNAL)
					break;
			}
			if (i < TotalPdfLnks) {
				WritePdfText(OutFile,"/Annots [ ",true);
				for (i=PageFirstLnk ; i<TotalPdfLnks ; ++i) {
					if (PdfLnk[i].type == Pdf.HLINKPDF_HYPERLINK || PdfLnk[i].type == Pdf.HLINKPDF_INTERNAL) {
						// Each annotation object number is reserved by incrementing TotalObjects.
						// The objects themselves are written later, when PdcEndDoc calls
						// WriteHlinkObj.
						++OutFile.TotalObjects;
						PdfLnk[i].obj = OutFile.TotalObjects;
						text=String.Format("{0} 0 R ",PdfLnk[i].obj);
						WritePdfText(OutFile,text,true);
					}
				}
				WritePdfText(OutFile,"] ",true);
			}
			// Advancing PageFirstLnk keeps the next page from claiming this page's links.
			PageFirstLnk = TotalPdfLnks;
			OutFile.indents = OutFile.indents - 2;
			WritePdfText(OutFile,">>",true);

			EndPdfObject();
			return true;
		}

		/// <summary>
		/// Appends InBuf either to a binary writer or to a char buffer. In writer mode, each char
		/// is truncated to its low byte, and a write exception returns false. In buffer mode, text
		/// that would pass MaxBufLen returns false before anything is copied. BufPos advances by
		/// the string length only on success, in both modes.
		/// </summary>
		internal bool PdcFarWrite(bool ToBuffer,System.IO.BinaryWriter OutFile,char[] OutBuf,
			ref int BufPos,int MaxBufLen,String InBuf) {

			int i;

			int l=InBuf.Length;

			if (!ToBuffer) {
				try {
					for (i=0 ; i<l ; ++i)
						OutFile.Write((byte)InBuf[i]);
				}
				catch(Exception ) {
					return false;
				}
			}
			else {
				if (BufPos+l > MaxBufLen) {
					return false;
				}
				for (i=0 ; i<l ; ++i)
					OutBuf[BufPos+i] = InBuf[i];
			}
			BufPos = BufPos + l;
			return true;
		}

	}
}
