/*
 * Exposes designer-visible PDF output options as properties over backing fields, and writes
 * images, the bookmark outline and world transforms into the PDF output. WriteImage2 reads a
 * device-independent bitmap through a header pointer and turns it into packed palette rows or
 * 24-bit RGB rows. It reuses a matching entry in the shared pict table or deflates the rows into a
 * new one, then writes a content-stream draw of /imgN. WritePictObject later turns one pict entry
 * into an image XObject and encrypts its stream at most once. WriteOutlineObj writes the outline
 * root and then one object per bookmark, and WriteWorldTransform writes a cm operator that uses
 * CurXm to undo the previously written transform.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms.DataVisualization.Charting;
using System.ComponentModel.Design;

namespace QuadeDor.Export {
	public partial class ImPdfGenerator : COp {
		/// <summary>
		/// Each option property below only reads and writes its backing field, with no validation
		/// or side effects.
		/// </summary>
		[Category("Operating Mode"), Description("Enable RC4 128 bit encryption when password is specified.")]
		public bool AES_128 {
			get { return PropAES_128; }
			set { PropAES_128 = value; }
		}

		[Description("Author"), Category("Document Header")]
		public string Author {
			get { return PropAuthor; }
			set { PropAuthor = value; }
		}

		[Category("Operating Mode"), Description("Write binary hint to the pdf file.")]
		public bool BinaryHint {
			get { return PropBinaryHint; }
			set { PropBinaryHint = value; }
		}

		[Category("Operating Mode"), Description("Create bookmarks")]
		public bool Bookmark {
			get { return PropBookmark; }
			set { PropBookmark = value; }
		}

		[Description("Character scaling percentage"), Category("Security")]
		public int CharScale {
			get { return PropCharScale; }
			set { PropCharScale = value; }
		}

		[Description("Compress text in PDF file"), Category("Operating Mode")]
		public bool CompressText {
			get { return PropCompressText; }
			set { PropCompressText = value; }
		}

		[Description("Creation Date"), Category("Document Header")]
		public string CreDate {
			get { return PropCreDate; }
			set { PropCreDate = value; }
		}

		[Description("Cache the pdf data before final output."), Category("Operating Mode")]
		public bool DoCaching {
			get { return PropDoCaching; }
			set { PropDoCaching = value; }
		}

		[Description("Embed Fonts"), Category("Operating Mode")]
		public bool EmbedFonts {
			get { return PropEmbedFonts; }
			set { PropEmbedFonts = value; }
		}

		[Category("Operating Mode"), Description("Exact text placment")]
		public bool ExactTextPlacement {
			get { return PropExactTextPlacement; }
			set { PropExactTextPlacement = value; }
		}

		[Category("Operating Mode"), Description("Create hyperlinks")]
		public bool Hyperlink {
			get { return PropHyperlink; }
			set { PropHyperlink = value; }
		}

		/// <summary>
		/// Backed by InIE rather than a Prop-prefixed field.
		/// </summary>
		[Category("Operating Mode"), Description("Control to be hosted inside IE")]
		public bool InWebPage {
			get { return InIE; }
			set { InIE = value; }
		}

		/// <summary>
		/// Backed by InServer rather than a Prop-prefixed field.
		/// </summary>
		[Category("Operating Mode"), Description("Control to be hosted in a server app")]
		public bool InWebServer {
			get { return InServer; }
			set { InServer = value; }
		}

		/// <summary>
		/// Returns true only when a /imgN draw was written. Empty sources, unsupported raster or
		/// usage codes, brush-related cases and GDI failures return false, and the solid brush fill
		/// returns false even though it writes output.
		/// </summary>
		internal bool WriteImage2(int SrcX, int SrcY, int SrcWidth, int SrcHeight, int DestX, int DestY,
			              int DestWidth, int DestHeight, IntPtr pInfoPtr, IntPtr pImagePtr, byte[] pImage,
			              int dwRop, int iUsageSrc, bool IsAlphaBlend) {
			string str;
			int I, k, NumColors;
			pc.ClsPdfOut pPdfCpy = pPdf;
			byte[] pImageData = null;
			int PictBitCount = 3;
			pc.RGBQUAD[] pColor = null;
			IntPtr pColorPtr = IntPtr.Zero;
			pc.LOGBRUSH LOB;
			LOB = new pc.LOGBRUSH();
			int PictIdExist = -1;
			int AlphaId = -1;
			BITMAPINFOHEADER BI;
			int PixTrnsp = 255;
			bool DoReqAlpha = false;
			// A zero or negative source size draws nothing.
			if ((SrcWidth <= 0) || (SrcHeight <= 0)) {
				return false;
			}

			// For alpha blends with a zero low byte, dwRop carries flags: a top byte of 1 requests
			// per-pixel alpha and bits 16 to 23 give a constant value. For example, 0x01FF0000
			// gives DoReqAlpha true and PixTrnsp 255.
			if (IsAlphaBlend && (dwRop & 0xff) == 0) {
				DoReqAlpha = (dwRop >> 24) == 1;
				PixTrnsp = (dwRop >> 16) & 0xff;
			}

			// These raster codes involve the current brush, so the brush is inspected first. Alpha
			// blends never take this path.
			bool rop3 = !IsAlphaBlend ? dwRop switch {
				0x00F00021 => true,
				0x005A0049 => true,
				_ => dwRop == MERGECOPY
			} : false;
			if (rop3) {
				bool ret;
				LOB = GetLogBrush(out ret);
				if (ret) {
					return false;
				} else if (dwRop == 0x00F00021) {
					WriteColor(LOB.lbColor, false);
					str = String.Format("{0} {1} {2} {3} re f ", DestX, -DestY, DestWidth, -DestHeight);
					WritePdfText(pPdfCpy, str, false);
					return false;
				} else if (LOB.lbStyle != 0) {
					return false;
				}
			}

			// Only a usage value of zero continues past this point.
			if (iUsageSrc != 0) {
				return false;
			}

			bool IsDIBPAL = iUsageSrc switch {
				0 => true,
				1 => true,
				_ => iUsageSrc == 2
			};
			if (!IsDIBPAL) {
				return false;
			}

			// Non-alpha blits are limited to the copy, invert, paint, and and merge-copy codes.
			if (!IsAlphaBlend) {
				if ((dwRop != SRCCOPY) && (dwRop != SRCINVERT) && (dwRop != SRCPAINT) && (dwRop != SRCAND) &&
				    (dwRop != MERGECOPY)) {
					return false;
				}
			}

			// SubPictId advances on every call. When TerPictId is positive, an entry already
			// stored under the same TerPictId and SubPictId pair is reused and all decoding below
			// is skipped.
			SubPictId++;
			if (TerPictId > 0) {
				PictIdExist = -1;
				for (I = 0; I < TotalPicts; I++) {
					if (pict[I].pMem != null) {
						if ((pict[I].TerPict == TerPictId) && (pict[I].SubPict == SubPictId)) {
							PictIdExist = I;
							break;
						}
					}
				}
			}

			if (PictIdExist < 0) {
				BI = new BITMAPINFOHEADER();
				// Copies the header out of unmanaged memory. The palette, if any, follows it
				// directly at pInfoPtr.
				BI = (BITMAPINFOHEADER)Marshal.PtrToStructure(pInfoPtr, typeof(BITMAPINFOHEADER));
				int BitCount = BI.biBitCount;
				// Per-pixel alpha is honoured only for 32-bit sources.
				if (DoReqAlpha && (BI.biBitCount != 32)) {
					DoReqAlpha = false;
				}

				bool DoKludge = false;
				if (dwRop == PATINVERT) {
					BitCount = 0;
					SrcWidth = DestWidth;
					SrcHeight = DestHeight;
				} else {
					// Compressed data and bit depths the row loops cannot read are sent through a
					// temporary device bitmap to get an uncompressed 24-bit DIB, or a 32-bit DIB
					// when alpha is requested.
					if (BI.biCompression != 0) {
						DoKludge = true;
					}

					if (!DoKludge && (iUsageSrc != 0)) {
						DoKludge = true;
					}

					if (!DoKludge && (BitCount != 1) && (BitCount != 2) && (BitCount != 4) && (BitCount != 8) &&
					    (BitCount != 24) && (!DoReqAlpha || (BitCount != 32))) {
						DoKludge = true;
					}
				}

				if (DoKludge) {
					IntPtr hdc;
					IntPtr hbitmapTemp;
					int nScanLines;
					// Uses the screen DC and the values it stores as plane count and bits per
					// pixel. Every failure exit below deletes the temporary bitmap and releases
					// the DC.
					hdc = Win32.GetDC(IntPtr.Zero);
					int iPlanes = GetDeviceCaps(hdc, 14);
					int iBitsPerPel = GetDeviceCaps(hdc, 12);
					hbitmapTemp = Win32.CreateBitmap(BI.biWidth, BI.biHeight, (uint)iPlanes, (uint)iBitsPerPel, null);
					if (IntPtr.Zero == hbitmapTemp) {
						Win32.ReleaseDC(IntPtr.Zero, hdc);
						return false;
					}

					uint DIBMode = (iUsageSrc == 1) ? 1u : 0;
					if (False(Win32.SetDIBits(hdc, hbitmapTemp, 0, (uint)BI.biHeight, pImagePtr, pInfoPtr, DIBMode))) {
						DeleteObject(hbitmapTemp);
						Win32.ReleaseDC(IntPtr.Zero, hdc);
						return false;
					}

					nScanLines = BI.biHeight;
					BI.biPlanes = 1;
					BI.biBitCount = 24;
					if (DoReqAlpha) {
						BI.biBitCount = 32;
					}

					BI.biCompression = 0;
					BI.biSizeImage = 0u;
					BI.biXPelsPerMeter = 0;
					BI.biYPelsPerMeter = 0;
					BI.biClrUsed = 0u;
					BI.biClrImportant = 0u;
					// The first GetDIBits call has a null buffer and only fills BI, including
					// biSizeImage. The second call uses a buffer of that size plus one.
					if (False(Win32.GetDIBits(hdc, hbitmapTemp, 0, (uint)nScanLines, null, ref BI, 0))) {
						DeleteObject(hbitmapTemp);
						Win32.ReleaseDC(IntPtr.Zero, hdc);
						return false;
					}

					// From here, pixel reads use this converted buffer instead of the caller's
					// bytes.
					pImage = new byte[BI.biSizeImage + 1];
					if (False(Win32.GetDIBits(hdc, hbitmapTemp, 0, (uint)BI.biHeight, pImage, ref BI, 0))) {
						DeleteObject(hbitmapTemp);
						Win32.ReleaseDC(IntPtr.Zero, hdc);
						return false;
					}

					DeleteObject(hbitmapTemp);
					Win32.ReleaseDC(IntPtr.Zero, hdc);
				}

				int iHeight = BI.biHeight;
				bool IsTopDown;
				// A negative biHeight marks top-down rows. The magnitude is used for clamping.
				if (iHeight < 0) {
					IsTopDown = true;
					iHeight = -iHeight;
				} else {
					IsTopDown = false;
				}

				// Clamps the source rectangle inside the bitmap, first by width and then by
				// shifting the origin. For example, width 100 with SrcX 90 and SrcWidth 20 moves
				// SrcX to 80.
				if (BI.biBitCount > 0) {
					if (SrcWidth > BI.biWidth) {
						SrcWidth = BI.biWidth;
					}

					if ((SrcX + SrcWidth) > BI.biWidth) {
						SrcX = BI.biWidth - SrcWidth;
						if (SrcX < 0) {
							SrcX = 0;
						}
					}

					if (SrcHeight > iHeight) {
						SrcHeight = iHeight;
					}

					if ((SrcY + SrcHeight) > iHeight) {
						SrcY = iHeight - SrcHeight;
						if (SrcY < 0) {
							SrcY = 0;
						}
					}
				}

				// max1 is the row step and max2 is the stored height. For a large indexed image
				// with SrcHeight 5000, max1 = 5000/2000+1 = 3 and max2 = 4999/3+1 = 1667, so only
				// every third row is kept.
				int max1 = 1;
				int max2 = SrcHeight;
				if (DoReqAlpha) {
					PictBitCount = 24;
				} else {
					PictBitCount = BI.biBitCount;
					// Depths above 8, and raster codes that need per-pixel combining, are stored
					// as 24-bit RGB.
					if ((PictBitCount < 1) || (PictBitCount > 8) || !IsImplementedRop(dwRop)) {
						PictBitCount = 24;
					} else if ((SrcWidth > 2000) && (SrcHeight > 2000) && (BitCount > 1)) {
						max1 = (SrcHeight / 2000) + 1;
						max2 = (((SrcHeight - 1) / max1) + 1);
					}
				}

				// Bytes per output row, rounded up to whole bytes. A 1-bit row 10 pixels wide
				// needs 2 bytes, and a 24-bit row needs 30.
				int NewSize = (((SrcWidth * PictBitCount) + 7) / 8);
				byte[] buf = new byte[NewSize * SrcHeight];
				if (DoReqAlpha) {
					// One alpha byte per pixel, filled by the 32-bit loop through k.
					pImageData = new byte[SrcWidth * SrcHeight];
				} else {
					pImageData = null;
				}

				BitCount = BI.biBitCount;
				// The palette size starts at 2 to the power of the bit count and is raised to
				// biClrImportant or biClrUsed when either is larger.
				if ((BitCount > 0) && (BitCount <= 8)) {
					pColorPtr =
 IntPtr.Add(pInfoPtr, Marshal.SizeOf(BI));
					NumColors = 1 << BitCount;
					if ((BI.biClrImportant > 0) && (BI.biClrImportant > NumColors)) {
						NumColors = (int)BI.biClrImportant;
					}

					if ((BI.biClrUsed > 0) && (BI.biClrUsed > NumColors)) {
						NumColors = (int)BI.biClrUsed;
					}

					pColor = new pc.RGBQUAD[NumColors];
					for (I = 0; I < NumColors; I++) {
						pColor[I] = new pc.RGBQUAD();
						pColor[I] = (pc.RGBQUAD)Marshal.PtrToStructure(IntPtr.Add(pColorPtr, I * Marshal.SizeOf(pColor[I])),
							typeof(pc.RGBQUAD));
					}
				}

				// Usage 2 replaces the leading palette entries with the system colours, capped at
				// MaxSysColors.
				if ((iUsageSrc == 2) && (pColor != null)) {
					NumColors = 1 << BitCount;
					if (NumColors > MaxSysColors) {
						NumColors = MaxSysColors;
					}

					for (I = 0; I < NumColors; I++) {
						pColor[I] = SysColor[I];
					}
				}

				// xi is the write position in buf and k is the write position in the alpha buffer.
				int xi = k = 0;
				int Quadding = 4;
				// DIB rows are padded to multiples of 4 bytes. A 24-bit row 10 pixels wide uses 30
				// bytes, padded to 32.
				int Width = ((BI.biBitCount * BI.biWidth) + 7) / 8;
				int WidthLength = Quadding * ((Width + (Quadding - 1)) / Quadding);
				for (int ScanLine = SrcY; ScanLine < (SrcY + SrcHeight); ScanLine++) {
					int LinePos;
					// Bottom-up bitmaps store the last row first, so the scan line is mirrored.
					// biHeight is positive in that branch.
					if (IsTopDown) {
						LinePos = WidthLength * ScanLine;
					} else {
						LinePos = WidthLength * (BI.biHeight - 1 - ScanLine);
					}

					// Brush-only pixels: SetBitmapPixel combines the brush colour through dwRop
					// and returns the next write position.
					if (BitCount == 0) {
						for (I = SrcX; I < (SrcX + SrcWidth); I++) {
							int XX = DestX + (I - SrcX);
							int YY = DestY + (ScanLine - SrcY);
							xi = SetBitmapPixel(buf, xi, XX, YY, 0, 0, 0, LOB.lbColor, dwRop);
						}
					} else if ((BitCount > 0) && (BitCount < 8)) {
						int BitShift;
						// Packed indices are copied unchanged, NewSize bytes from the start of the
						// row, so the palette stays valid.
						if (IsImplementedRop(dwRop)) {
							for (BitShift = 0; BitShift < NewSize; BitShift++) {
								buf[xi] = pImage[LinePos + BitShift];
								++xi;
							}

							// Skips rows so that only every max1-th row is kept, matching max2.
							if (max1 > 1) {
								ScanLine += (max1 - 1);
							}
						} else {
							// Builds a mask of BitCount low bits, and Repeat is the number of
							// pixels per byte with the leftmost pixel in the high bits. For 4-bit
							// data, pixel 5 sits in byte 2 with a shift of 0, so it is the low
							// nibble.
							byte Msk = 0;
							for (I = 0; I < BitCount; I++) {
								Msk =(byte)( Msk + (1 << I));
							}

							int Repeat = 8 / BitCount;
							for (I = SrcX; I < SrcX + SrcWidth; I++) {
								byte ib = pImage[LinePos + I / Repeat];
								BitShift = I % Repeat;
								BitShift = Repeat - 1 - BitShift;
								int res4 = BitShift * BitCount;
								ib =(byte) (ib >> res4);
								BitShift = ib & Msk;
								if (IsImplementedRop(dwRop)) {
									buf[xi++] = pColor[BitShift].rgbRed;
									buf[xi++] = pColor[BitShift].rgbGreen;
									buf[xi++] = pColor[BitShift].rgbBlue;
								} else {
									int XX = DestX + (I - SrcX);
									int YY = DestY + (ScanLine - SrcY);
									xi = SetBitmapPixel(buf, xi, XX, YY, pColor[BitShift].rgbRed, pColor[BitShift].rgbGreen,
										pColor[BitShift].rgbBlue, LOB.lbColor, dwRop);
								}
							}
						}
					} else if (BitCount == 8) {
						int BitShift;
						// 8-bit indices are copied from SrcX onward, one byte per pixel.
						if (IsImplementedRop(dwRop)) {
							for (BitShift = SrcX; BitShift < SrcX + SrcWidth; BitShift++) {
								buf[xi] = pImage[LinePos + BitShift];
								++xi;
							}

							if (max1 > 1) {
								ScanLine += (max1 - 1);
							}
						} else {
							// Looks up each palette index and combines the colour through dwRop
							// per pixel.
							for (I = SrcX; I < SrcX + SrcWidth; I++) {
								BitShift = pImage[LinePos + I];
								int XX = DestX + (I - SrcX);
								int YY = DestY + (ScanLine - SrcY);
								xi = SetBitmapPixel(buf, xi, XX, YY, pColor[BitShift].rgbRed, pColor[BitShift].rgbGreen,
									pColor[BitShift].rgbBlue, LOB.lbColor, dwRop);
							}
						}
					} else {
						byte R;
						byte G;
						byte B;
						byte A;
						int StretchFactorLoc;
						int StretchFactor2;
						byte LocPixel;
						// DIB pixels are stored blue first, so writing the three bytes in reverse
						// order gives the R,G,B order used for DeviceRGB.
						if (BitCount == 24) {
							StretchFactorLoc = 8;
							StretchFactor2 = 4;
							I = SrcX * 3;
							for (int X = SrcX; X < SrcX + SrcWidth; X++) {
								R = pImage[LinePos + I++];
								G = pImage[LinePos + I++];
								B = pImage[LinePos + I++];
								if (IsImplementedRop(dwRop)) {
									buf[xi++] = B;
									buf[xi++] = G;
									buf[xi++] = R;
									// Each channel is rounded to the nearest multiple of 8, and
									// values of 251 or more become 255. So 99 becomes 96 and 100
									// becomes 104. WritePictObject applies the same rounding to
									// the transparent colour.
									for (k = 0; k < 3; k++) {
										LocPixel = buf[xi - k - 1];
										if (LocPixel >= 255 - StretchFactor2) {
											buf[xi - k - 1] = 255;
										} else {
											buf[xi - k - 1] = (byte)(((LocPixel + StretchFactor2) / StretchFactorLoc) *
											                         StretchFactorLoc);
										}
									}
								} else {
									int XX = DestX + (X - SrcX);
									int YY = DestY + (ScanLine - SrcY);
									xi = SetBitmapPixel(buf, xi, XX, YY, B, G, R, LOB.lbColor, dwRop);
								}
							}
						} else {
							// Four bytes per source pixel. Colour is handled as in the 24-bit
							// branch, and the fourth byte is stored inverted (255 - A) in the
							// alpha buffer.
							StretchFactorLoc = 8;
							StretchFactor2 = 4;
							I = SrcX * 4;
							for (int X = SrcX; X < SrcX + SrcWidth; X++) {
								R = pImage[LinePos + I++];
								G = pImage[LinePos + I++];
								B = pImage[LinePos + I++];
								A = pImage[LinePos + I++];
								buf[xi++] = B;
								buf[xi++] = G;
								buf[xi++] = R;
								pImageData[k++] =(byte)( 255 - A);
								for (int j = 0; j < 3; j++) {
									LocPixel = buf[xi - j - 1];
									if (LocPixel >= 255 - StretchFactor2) {
										buf[xi - j - 1] = 255;
									} else {
										buf[xi - j - 1] = (byte)(((LocPixel + StretchFactor2) / StretchFactorLoc) *
										                         StretchFactorLoc);
									}
								}
							}
						}
					}
				}

				// NewSize becomes the number of bytes actually written, which is smaller than the
				// buffer when rows were skipped.
				NewSize = xi;
				if (DoReqAlpha) {
					// Three bytes per pixel, so NewSize/3 is the pixel count passed with the alpha
					// data.
					AlphaId = MakeAlphaPictId(pImageData, NewSize / 3, SrcWidth, max2);
				} else {
					AlphaId = -1;
				}

				// Reuses an earlier entry that is not an alpha channel and matches in size,
				// palette (count and RGB values) and every pixel byte. Identical images are then
				// stored only once.
				PictIdExist = -1;
				for (I = 0; I < TotalPicts; I++) {
					if (((pict[I].pMemSize == NewSize) && (pict[I].pMem != null)) &&
					    !pict[I].IsAlphaChannel) {
						if ((pColor != null) || (pict[I].pColor == null)) {
							if ((pColor == null) || (pict[I].pColor != null)) {
								int jNumColors;
								if (pColor != null) {
									jNumColors = pColor.Length;
									if (jNumColors != pict[I].pColor.Length) {
										continue;
									}

									xi = 0;
									while (xi < jNumColors) {
										if (pColor[xi].rgbRed != pict[I].pColor[xi].rgbRed ||
										    pColor[xi].rgbGreen != pict[I].pColor[xi].rgbGreen ||
										    pColor[xi].rgbBlue != pict[I].pColor[xi].rgbBlue) {
											break;
										}

										xi++;
									}

									if (xi != jNumColors) {
										continue;
									}
								}

								xi = 0;
								while (xi < NewSize) {
									if (pict[I].pMem[xi] != buf[xi]) {
										break;
									}

									xi++;
								}

								if (xi == NewSize) {
									PictIdExist = I;
									break;
								}
							}
						}
					}
				}

				if (PictIdExist < 0) {
					byte[] pStream = SsDeflate(buf, NewSize, out int Length, true);
					if (TotalPicts >= MaxPicts) {
						// Grows the table to 5/4 of its size, or by at least 10. MaxPicts 0 grows
						// to 10, and MaxPicts 40 grows to 50.
						int tMaxPicts = MulDiv(MaxPicts, 5, 4);
						if (tMaxPicts <= TotalPicts) {
							tMaxPicts = TotalPicts + 10;
						}

						if (pict == null) {
							pict = new pc.ClsPdfPict[tMaxPicts + 1];
						} else {
							pict = ReAlloc(pict, tMaxPicts + 1);
						}

						if (pict == null) {
							PrintError(23, "DoStretchDiBits");
							return false;
						}

						MaxPicts = tMaxPicts;
					}

					pict[TotalPicts] = new pc.ClsPdfPict();
					pict[TotalPicts].pStream = pStream;
					pict[TotalPicts].len = Length;
					pict[TotalPicts].pMem = buf;
					pict[TotalPicts].pMemSize = NewSize;
					pict[TotalPicts].width = SrcWidth;
					pict[TotalPicts].height = max2;
					pict[TotalPicts].BitCount = PictBitCount;
					pict[TotalPicts].TerPict = TerPictId;
					pict[TotalPicts].SubPict = SubPictId;
					pict[TotalPicts].IsXparent = PictXparent;
					pict[TotalPicts].XparentColor = PictXparentColor;
					pict[TotalPicts].HasAlphaChannel = DoReqAlpha;
					pict[TotalPicts].AlphaPictId = AlphaId;
					pict[TotalPicts].IsAlphaChannel = false;
					// Only indexed entries keep a palette, and WritePictObject relies on it to
					// choose an Indexed colour space.
					if (PictBitCount > 0 && PictBitCount <= 8) {
						pict[TotalPicts].pColor = pColor;
					}

					pict[TotalPicts].obj = -1;
					PictIdExist = TotalPicts;
					TotalPicts++;
				}
			}

			// Images with an alpha picture first draw the alpha image under /SSMULT inside q/Q,
			// and then draw the colour image with dwRop forced to 2, which selects /SSDIFF.
			if (pict[PictIdExist].HasAlphaChannel && pict[PictIdExist].AlphaPictId >= 0) {
				WritePdfText(pPdfCpy, "q /SSMULT gs ", false);
				str = String.Format("{0} 0 0 {1} {2} {3} cm ", DestWidth, DestHeight, DestX, -(DestY + DestHeight));
				WritePdfText(pPdfCpy, str, false);
				str = String.Format("/img{0} Do Q ", pict[PictIdExist].AlphaPictId);
				WritePdfText(pPdfCpy, str, true);
			}

			if (pict[PictIdExist].HasAlphaChannel && pict[PictIdExist].AlphaPictId >= 0) {
				dwRop = 0x00000002;
			}

			// Selects a named graphics state for the raster codes that have one. Other codes draw
			// with the current state.
			if (dwRop == SRCAND) {
				WritePdfText(pPdfCpy, "/SRCAND gs ", false);
			} else if (dwRop == SRCPAINT) {
				WritePdfText(pPdfCpy, "/SRCPAINT gs ", false);
			} else if (dwRop == 0x0001) {
				WritePdfText(pPdfCpy, "/SSMULT gs ", false);
			} else if (dwRop == 0x0002) {
				WritePdfText(pPdfCpy, "/SSDIFF gs ", false);
			}

			// Maps the unit image square onto the destination, with y flipped. DestX 10, DestY 20
			// and a size of 100x50 give "100 0 0 50 10 -70 cm".
			str = String.Format("{0} 0 0 {1} {2} {3} cm ", DestWidth, DestHeight, DestX, -(DestY + DestHeight));
			WritePdfText(pPdfCpy, str, false);
			// The index in /imgN is the pict table index, the same name that WritePictObject gives
			// the XObject.
			str = String.Format("/img{0} Do ", PictIdExist);
			WritePdfText(pPdfCpy, str, false);
			return true;
		}

		/// <summary>
		/// Returns the object id of the outline root. Bookmark i is referenced as root id plus i
		/// plus one, which assumes each BeginPdfObject call returns the next id.
		/// </summary>
		int WriteOutlineObj() {
			int I;
			pc.ClsPdfOut pPdfCpy = pPdf;
			int PageId = -1;
			int KidCount = 0;
			// Lowers the levels of leading entries until a top-level one appears, and forces the
			// first entry to level 0. Levels [2,3,0] become [0,2,0].
			for (I = 0; I < TotalPdfBkms; I++) {
				if (PdfBkm[I].level == 0) {
					break;
				}

				PdfBkm[I].level--;
				if (I == 0) {
					PdfBkm[I].level = 0;
				}
			}

			PageId = BeginPdfObject();
			WritePdfText(pPdfCpy, "<<", true);
			pPdfCpy.indents += 2;
			// After that step the first entry has level 0 whenever bookmarks exist, so /First
			// points at it.
			for (I = 0; I < TotalPdfBkms; I++) {
				if (PdfBkm[I].level == 0) {
					break;
				}
			}

			string str = String.Format("/First {0} 0 R", PageId + I + 1);
			WritePdfText(pPdfCpy, str, true);
			for (I = TotalPdfBkms - 1; I >= 0; I--) {
				if (PdfBkm[I].level == 0) {
					break;
				}
			}

			str = String.Format("/Last {0} 0 R", PageId + I + 1);
			WritePdfText(pPdfCpy, str, true);
			// The root /Count is the number of top-level entries.
			KidCount = 0;
			for (I = 0; I < TotalPdfBkms; I++) {
				if (PdfBkm[I].level == 0) {
					KidCount++;
				}
			}

			str = String.Format("/Count {0}", KidCount);
			WritePdfText(pPdfCpy, str, true);
			pPdfCpy.indents -= 2;
			WritePdfText(pPdfCpy, ">>", true);
			EndPdfObject();
			// Objects must be written in bookmark order for the computed references to match.
			for (int iBkm = 0; iBkm < TotalPdfBkms; iBkm++) {
				int ParentId;
				int ObjId = BeginPdfObject();
				WritePdfText(pPdfCpy, "<<", true);
				pPdfCpy.indents += 2;
				int Lev = PdfBkm[iBkm].level;
				WritePdfDictU("Title", PdfBkm[iBkm].name, 0, true, ObjId);
				FlushPdfLine(pPdfCpy);
				int PageNo = PdfBkm[iBkm].page;
				// Points the destination at the page object, with left 0 and top at the bookmark's
				// y.
				str = String.Format("/Dest [ {0} 0 R /XYZ 0 {1} null ]", pPdfCpy.pPageObj[PageNo], PdfBkm[iBkm].y);
				WritePdfText(pPdfCpy, str, true);
				if (Lev == 0) {
					ParentId = -1;
				} else {
					// The parent is the nearest earlier entry one level up. Top-level entries keep
					// -1, so the reference resolves to the root id.
					for (I = iBkm - 1; I >= 0; I--) {
						if (PdfBkm[I].level == (Lev - 1)) {
							break;
						}
					}

					ParentId = I;
				}

				str = String.Format("/Parent {0} 0 R", PageId + ParentId + 1);
				WritePdfText(pPdfCpy, str, true);
				// Closes level jumps below this entry by lowering deeper entries until one at
				// Lev+1 appears, with the first child set to Lev+1. After a level-0 entry, [2,3,1]
				// becomes [1,2,1].
				if (((iBkm + 1) < TotalPdfBkms) && (PdfBkm[iBkm + 1].level > Lev)) {
					for (I = iBkm + 1; I < TotalPdfBkms; I++) {
						if (PdfBkm[I].level == (Lev + 1)) {
							break;
						}

						PdfBkm[I].level--;
						if (I == (iBkm + 1)) {
							PdfBkm[I].level = Lev + 1;
						}
					}
				}

				if (((iBkm + 1) < TotalPdfBkms) && (PdfBkm[iBkm + 1].level > Lev)) {
					int FirstKid = iBkm + 1;
					str = String.Format("/First {0} 0 R", PageId + FirstKid + 1);
					WritePdfText(pPdfCpy, str, true);
					// Walks to the end of this entry's subtree, then steps back to its last direct
					// child.
					for (I = iBkm + 1; I < TotalPdfBkms && PdfBkm[I].level > Lev; I++) {
					}

					for (I--; I > iBkm && PdfBkm[I].level != (Lev + 1); I--) {
					}

					int LastKid = I;
					str = String.Format("/Last {0} 0 R", PageId + LastKid + 1);
					WritePdfText(pPdfCpy, str, true);
					KidCount = 0;
					for (I = iBkm + 1; I < TotalPdfBkms && PdfBkm[I].level > Lev; I++) {
						if (PdfBkm[I].level == (Lev + 1)) {
							KidCount++;
						}
					}

					// A negative /Count makes the entry start closed, per the PDF outline rules.
					str = String.Format("/Count {0}", -KidCount);
					WritePdfText(pPdfCpy, str, true);
				}

				// Prev and Next search same-level siblings and stop at a shallower entry, which
				// marks the parent boundary.
				int PrevId = -1;
				if (iBkm > 0) {
					for (I = iBkm - 1; I >= 0; I--) {
						if (PdfBkm[I].level == Lev) {
							PrevId = I;
							break;
						}

						if (PdfBkm[I].level < Lev) {
							break;
						}
					}
				}

				if (PrevId >= 0) {
					str = String.Format("/Prev {0} 0 R", PageId + PrevId + 1);
					WritePdfText(pPdfCpy, str, true);
				}

				int NextId = -1;
				if ((iBkm + 1) < TotalPdfBkms) {
					for (I = iBkm + 1; I < TotalPdfBkms; I++) {
						if (PdfBkm[I].level == Lev) {
							NextId = I;
							break;
						}

						if (PdfBkm[I].level < Lev) {
							break;
						}
					}
				}

				if (NextId >= 0) {
					str = String.Format("/Next {0} 0 R", PageId + NextId + 1);
					WritePdfText(pPdfCpy, str, true);
				}

				pPdfCpy.indents -= 2;
				WritePdfText(pPdfCpy, ">>", true);
				EndPdfObject();
			}

			return PageId;
		}

		/// <summary>
		/// Writes one pict entry as an image XObject and returns its object id.
		/// </summary>
		internal int WritePictObject(int idx) {
			int I;
			string str;
			pc.ClsPdfOut pPdfCpy = pPdf;
			int ObjId = 0;
			ObjId = BeginPdfObject();
			WritePdfText(pPdfCpy, "<<", true);
			pPdfCpy.indents += 2;
			// The encrypted flag stops a second encryption when the entry is written again. For
			// AES the buffer grows by 32 bytes to make room for the longer output.
			if (!pict[idx].encrypted && encrypt) {
				if (DoAes) {
					pict[idx].pStream = ReAlloc(pict[idx].pStream, pict[idx].len + 32);
				}

				enc.EncryptString(pict[idx].pStream, ref pict[idx].len, ObjId, 0);
				pict[idx].encrypted = true;
			}

			// Indexed images get an Indexed DeviceRGB space whose maximum index is 2^bits - 1. For
			// 4-bit data that is 16 colours with a maximum of 15.
			if (pict[idx].BitCount >= 1 && pict[idx].BitCount <= 8 && pict[idx].pColor != null) {
				int NumColors = 1 << pict[idx].BitCount;
				str = String.Format(
					"/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent {1} /ColorSpace [/Indexed /DeviceRGB {2} ",
					idx, pict[idx].BitCount, NumColors - 1);
				WritePdfText(pPdfCpy, str, false);
				pc.ClsPdfOut pPdfOut;
				// The palette string is encrypted with the same object id and then written as hex.
				if (encrypt) {
					int hexlen = NumColors * 3;
					byte[] hexstr = new byte[hexlen + 32];
					int hexPos = 0;
					for (int z = 0; z < NumColors; z++) {
						hexstr[hexPos] = pict[idx].pColor[z].rgbRed;
						hexPos++;
						hexstr[hexPos] = pict[idx].pColor[z].rgbGreen;
						hexPos++;
						hexstr[hexPos] = pict[idx].pColor[z].rgbBlue;
						hexPos++;
					}

					enc.EncryptString(hexstr, ref hexlen, ObjId, 0);
					WritePdfHexString(hexstr, hexlen);
				} else {
					WritePdfText(pPdfCpy, "<", false);
					for (I = 0; I < NumColors; I++) {
						pPdfOut = pPdfCpy;
						char nData = (char)pict[idx].pColor[I].rgbRed;
						PutPdfHexChar(pPdfOut, nData);
						pPdfOut = pPdfCpy;
						nData = (char)pict[idx].pColor[I].rgbGreen;
						PutPdfHexChar(pPdfOut, nData);
						pPdfOut = pPdfCpy;
						nData = (char)pict[idx].pColor[I].rgbBlue;
						PutPdfHexChar(pPdfOut, nData);
					}

					WritePdfText(pPdfCpy, ">", false);
				}

				WritePdfText(pPdfCpy, "]", false);
				str = String.Format("/Width {0}/Height {1}/Length {2}/Filter [/FlateDecode]", pict[idx].width,
					pict[idx].height, pict[idx].len);
				WritePdfText(pPdfCpy, str, true);
			} else {
				// Non-indexed entries are 8 bits per component: gray at 8 bits or fewer and RGB
				// otherwise. The data was deflated in WriteImage2, hence FlateDecode.
				str = (pict[idx].BitCount <= 8)
					? String.Format(
						"/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceGray/Width {1}/Height {2}/Length {3}/Filter [/FlateDecode]",
						idx, pict[idx].width, pict[idx].height, pict[idx].len)
					: String.Format(
						"/Type/XObject/Subtype/Image/Name/img{0}/BitsPerComponent 8/ColorSpace/DeviceRGB/Width {1}/Height {2}/Length {3}/Filter [/FlateDecode]",
						idx, pict[idx].width, pict[idx].height, pict[idx].len);
				WritePdfText(pPdfCpy, str, true);
			}

			// The transparent colour has red in the low byte. Each channel gets the same rounding
			// as the stored pixels, and each range has equal minimum and maximum, so only that
			// rounded colour is masked.
			if (pict[idx].IsXparent) {
				int ClrVal = pict[idx].XparentColor;
				int[] MinMax = new int[3]
 { ClrVal & 0xff, (ClrVal >> 8) & 0xff, (ClrVal >> 16) & 0xff };
				int Step1 = 8;
				int Decr = 4;
				for (I = 0; I < 3; I++) {
					if (MinMax[I] >= 255 - Decr) {
						MinMax[I] = 255;
					} else
                    {
                        ClrVal = MinMax[I];
						ClrVal += Decr;
						ClrVal /= Step1;
						ClrVal *= Step1;
						MinMax[I] = ClrVal;
					}
				}

				str = $" /Mask [{MinMax[0]} {MinMax[1]} {MinMax[2]} {MinMax[0]} {MinMax[1]} {MinMax[2]}] ";
				WritePdfText(pPdfCpy, str, true);
			}

			pPdfCpy.indents -= 2;
			WritePdfText(pPdfCpy, ">>", true);
			WritePdfTextCrLf(pPdfCpy, "stream", true);
			// Indentation is cleared so no spaces are inserted into the raw stream bytes.
			pPdfCpy.indents = 0;
			int n = pict[idx].len;
			byte[] z0 = pict[idx].pStream;
			for (I = 0; I < n; I++) {
				PutPdfChar(pPdfCpy, (char)z0[I]);
			}

			FlushPdfResource(pPdfCpy);
			WritePdfText(pPdfCpy, "endstream", true);
			EndPdfObject();
			return ObjId;
		}

		/// <summary>
		/// Always returns true. Writes a cm operator only when there is a transform to apply.
		/// </summary>
		internal bool WriteWorldTransform() {
			pc.ClsPdfOut pPdfCpy = pPdf;
			// While a path is open, the transform is left untouched.
			if (WritingPath && !PathEndWritten) {
				return true;
			}

			string str2;
			XFORM xf;
			xf = new XFORM();
			xf.eM11 = xf.eM22 = 1.0f;
			xf = GetWorldTransform();
			// Inside path mode, the previously written transform in CurXm is undone by writing its
			// inverse, and then the new transform is written even when it is the identity.
			if (PathFlag != PATH_NONE) {
				if (!((CurXm.eM11 == 1.0) && (CurXm.eM22 == 1.0) && (CurXm.eM12 == 0.0) && (CurXm.eM21 == 0.0) &&
				     (CurXm.eDx == 0.0) && (CurXm.eDy == 0.0))) {
					using var DevInvr = new Matrix(CurXm.eM11, CurXm.eM12, CurXm.eM21, CurXm.eM22, CurXm.eDx, CurXm.eDy);
					if (DevInvr.IsInvertible) {
						DevInvr.Invert();
						var Els = DevInvr.Elements;
						str2 = String.Format("{0} {1} {2} {3} {4} {5} cm ", FloatToStr(Els[0]), FloatToStr(Els[1]),
							FloatToStr(Els[2]), FloatToStr(Els[3]), FloatToStr(Els[4]), FloatToStr(-Els[5]));
						WritePdfText(pPdfCpy, str2, true);
					}
				}
			} else if ((xf.eM11 == 1.0) && (xf.eM12 == 0.0) && (xf.eM21 == 0.0) && (xf.eM22 == 1.0) &&
			           (xf.eDx == 0.0) && (xf.eDy == 0.0)) {
				return true;
			}

			// Negating the shear terms and dy converts the device y-down matrix to the page y-up
			// system.
			xf.eM12 = -xf.eM12;
			xf.eM21 = -xf.eM21;
			str2 = String.Format("{0} {1} {2} {3} {4} {5} cm ", FloatToStr(xf.eM11), FloatToStr(xf.eM12),
				FloatToStr(xf.eM21), FloatToStr(xf.eM22), FloatToStr(xf.eDx), FloatToStr(-xf.eDy));
			WritePdfText(pPdfCpy, str2, true);
			// Records what was written so a later call can invert it.
			CurXm = xf;
			return true;
		}
	}
}
