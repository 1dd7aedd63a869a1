/*
 * Translates individual metafile drawing records into PDF content-stream operators written through
 * WritePdfText: extended text output, path and region fills, lines and moves, mask blits and
 * 16-bit Bézier runs. Each handler marshals a header struct from the raw record pointer and,
 * before copying variable-length data, checks those spans against DataSize with
 * RecordSpanInBounds. Records that fail these checks are skipped by returning true. The handlers
 * read and update shared generator state, including the current pen, brush, font, text alignment,
 * MoveToX/MoveToY and the WritingPath flag. Y coordinates are negated as they are written, so the
 * record's downward Y becomes PDF's upward Y.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
namespace QuadeDor.Export
{
	public partial class ImPdfGenerator : COp
	{
		/// <summary>
		/// Handles one ExtTextOut record, in its single-byte or wide form. It sums the advance
		/// array, moves the reference point for text alignment, and then picks one of two outputs.
		/// Plain text is written as a byte string in a standard font; otherwise (HdrInvalid) it is
		/// written as two-byte glyph ids from an embedded Unicode font. It then emits an optional
		/// background rectangle, one BT…ET text object, and the underline and strikeout lines.
		/// </summary>
		internal bool DoExtTextOut(EmfPlusRecordType type, int DataSize, IntPtr pData)
		{
			bool returnValue = false;
			int i;
			string buffer;
			IntPtr StrPtr;
			bool HdrInvalid = false;
			int ArialLimit = 127;
			byte[] nChStr = null;
			ushort[] pChStr = null;
			ushort[] UniBuf = null;
			ushort[] SpanBuf = null;
			int UniBufLen = 0;
			COp.LOGFONT lpLogFont = new COp.LOGFONT();
			int Width = 0;
			pc.ClsPdfOut lpPDF = pPdf;
			COp.TEXTMETRIC tm = new COp.TEXTMETRIC();
			int FontIndex = -1;
			bool IsRTL = false;
			bool IsNeedWebFilterFlush = true;
			bool IsKernedText = false;
			// Offsets stored in the record are reduced by 8 before being added to pData, so pData
			// is taken to start 8 bytes into the record.
			int XOffset = 8;
			int heightWorld = 0;
			pc.StrExtTextOut pHeader = (pc.StrExtTextOut) Marshal.PtrToStructure(pData, typeof(pc.StrExtTextOut));
			int offString = (int) pHeader.offString;
			uint lfOptions = pHeader.fOptions;
			int nChars = (int) pHeader.nChars;
			// A negative character count is treated as a malformed record and skipped.
			if (nChars < 0) {
				return true;
			}
			// The advance array holds nChars ints. The string holds 2 bytes per character for the
			// wide form and 1 byte otherwise, so 5 wide characters need 10 bytes.
			if (! RecordSpanInBounds(DataSize, (long) pHeader.offDx - XOffset, (long) nChars * sizeof(int))) {
				return true;
			}
			if (! RecordSpanInBounds(DataSize, (long) offString - XOffset, (long) nChars * (type == EmfPlusRecordType.EmfExtTextOutW ? sizeof(short) : sizeof(byte)))) {
				return true;
			}
			// Web band filtering drops single-character records whose right bound lies strictly
			// inside the extra strip past WebBandWidth. It also drops records whose Y, looked up
			// by RecNo in WebRecY, reaches WebBandLimitHeight, or is negative on band 0.
			if (InWebHpn) {
				if (FilterHpnRecords) {
					if (nChars == 1) {
						if (pHeader.BoundsRight > WebBandWidth && pHeader.BoundsRight < WebBandWidth + WebExtraWidth) {
							return true;
						}
					}
					if (WebRecY != null) {
						if (RecNo < WebRecCount) {
							int YY = WebRecY[RecNo];
							if (YY >= WebBandLimitHeight) {
								return true;
							}
							if (WebPageBandNo == 0) {
								if (YY < 0) {
									return true;
								}
							}
						}
					}
				}
			}
			int strOffset = (int) pHeader.offDx - XOffset;
			IntPtr p = (IntPtr) ((int) pData + strOffset);
			int[] Dx = new int[nChars];
			Marshal.Copy(p, Dx, 0, nChars);
			// Width is the sum of the advances, so Dx {10,12,8} gives 30. It drives the alignment
			// shift, the background rectangle and the underline length.
			for (i = 0; i <= nChars - 1; i++) {
				Width = Width + Dx[i];
			}
			;
			int[] Dx2 = null;
			int Dx2Ofs = 0;
			int xs = pHeader.RefPointX;
			int ys = pHeader.RefPointY;
			uint ta = (uint) GetTextAlign();
			int widthWorld = pHeader.BoundsRight - pHeader.BoundsLeft;
			widthWorld = MetaLogToWorldX(widthWorld);
			heightWorld = pHeader.BoundsBottom - pHeader.BoundsTop;
			heightWorld = MetaLogToWorldY(heightWorld);
			// With update-current-position set, text starts at the stored current point instead of
			// the record's reference point.
			if (True((ta & COp.TA_UPDATECP))) {
				xs = this.MoveToX;
				ys = this.MoveToY;
			}
			// A horizontal field of 6 later centres the text on Width/2, and 2 right-aligns it by
			// Width. A vertical field of 0 moves ys down by the ascent and 8 moves it up by the
			// descent, so ys lands on the baseline. sysSaved keeps the unadjusted y for the
			// transform origins.
			uint t1 = ta & 6;
			bool dojustify = t1 == 6;
			bool dorightify = t1 == 2;
			uint t2 = ta & 24;
			bool dobottomify = t2 == 0;
			bool dotopify = t2 == 8;
			int sysSaved = ys;
			tm = GetTextMetric();
			// ExtBaseHeight overrides the ascent for this record only and is cleared straight
			// away.
			if (ExtBaseHeight > 0) {
				tm.tmAscent = ExtBaseHeight;
			}
			ExtBaseHeight = 0;
			if (dotopify) {
				ys = ys - tm.tmDescent;
			} else {
				if (dobottomify) {
					ys = ys + tm.tmAscent;
				}
			}
			// Wide records, and any record when fonts are embedded, go through the UniBuf path.
			// Other single-byte records are copied straight into nChStr below.
			if (type == EmfPlusRecordType.EmfExtTextOutW || PropEmbedFonts) {
				strOffset = offString - XOffset;
				UniBuf = new ushort[nChars];
				if (type == EmfPlusRecordType.EmfExtTextOutW) {
					IntPtr strPtr = (IntPtr) ((int) pData + strOffset);
					short[] widni = new short[nChars];
					Marshal.Copy(strPtr, widni, 0, nChars);
					for (i = 0; i <= nChars - 1; i++) {
						pChStr = UniBuf;
						pChStr[i] = (ushort) (widni[i]);
						// For right-to-left reading, mirrored pairs are swapped: parentheses,
						// square brackets, braces, and the listed code-point pairs between U+2264
						// and U+2275.
						if (!IsRTL) {
							if (True(lfOptions & COp.ETO_RTLREADING)) {
								if (pChStr[i] == 40) {
									pChStr[i] = 41;
								} else {
									if (pChStr[i] == 41) {
										pChStr[i] = 40;
									} else {
										if (pChStr[i] == 91) {
											pChStr[i] = 93;
										} else {
											if (pChStr[i] == 93) {
												pChStr[i] = 91;
											} else {
												if (pChStr[i] == 123) {
													pChStr[i] = 125;
												} else {
													if (pChStr[i] == 125) {
														pChStr[i] = 123;
													} else {
														if (pChStr[i] == 0x2264) {
															pChStr[i] = 0x2265;
														} else {
															if (pChStr[i] == 0x2265) {
																pChStr[i] = 0x2264;
															} else {
																if (pChStr[i] == 0x2266) {
																	pChStr[i] = 0x2267;
																} else {
																	if (pChStr[i] == 0x2267) {
																		pChStr[i] = 0x2266;
																	} else {
																		if (pChStr[i] == 0x2268) {
																			pChStr[i] = 0x2269;
																		} else {
																			if (pChStr[i] == 0x2269) {
																				pChStr[i] = 0x2268;
																			} else {
																				if (pChStr[i] == 0x2270) {
																					pChStr[i] = 0x2271;
																				} else {
																					if (pChStr[i] == 0x2271) {
																						pChStr[i] = 0x2270;
																					} else {
																						if (pChStr[i] == 0x2272) {
																							pChStr[i] = 0x2273;
																						} else {
																							if (pChStr[i] == 0x2273) {
																								pChStr[i] = 0x2272;
																							} else {
																								if (pChStr[i] == 0x2274) {
																									pChStr[i] = 0x2275;
																								} else {
																									if (pChStr[i] == 0x2275) {
																										pChStr[i] = 0x2274;
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
						// Any code above 255 forces the glyph path and clears
						// IsNeedWebFilterFlush. Codes above ArialLimit but within 255 only mark
						// the text for per-character placement.
						if (pChStr[i] > 255) {
							HdrInvalid = true;
							IsNeedWebFilterFlush = false;
						} else {
							if (pChStr[i] > ArialLimit) {
								IsKernedText = true;
							}
						}
					}
				} else {
					StrPtr = (IntPtr) ((int) pData + strOffset);
					// Single-byte text is widened byte by byte into UniBuf, so the embedded-font
					// path can treat both forms alike.
					nChStr = new byte[nChars + 1];
					Marshal.Copy(StrPtr, nChStr, 0, nChars);
					for (i = 0; i <= nChars - 1; i++) {
						pChStr = UniBuf;
						pChStr[i] = nChStr[i];
					}
				}
				if (IsRTL && True(lfOptions & COp.ETO_RTLREADING)) {
					HdrInvalid = true;
				}
				if (PropEmbedFonts) {
					HdrInvalid = true;
				}
				if (!HdrInvalid && !IsNeedWebFilterFlush) {
					lpLogFont = GetLogFont();
					byte t3 = (byte) (lpLogFont.lfPitchAndFamily & 0xF0);
					if (t3 != 16 && t3 != 32 && t3 != 48) {
						string fac;
						HdrInvalid = true;
						fac = GetTextFace();
						var t4Bold = fac.ToLower();
                        if (t4Bold.IndexOf("arial") != 0)
                        {
                            HdrInvalid = false;
                        }
                        else if (t4Bold.IndexOf("roman") != 0)
                        {
                            HdrInvalid = false;
                        }
                        else if (t4Bold.IndexOf("courier") != 0)
                        {
                            HdrInvalid = false;
                        }
					}
					if (lpLogFont.lfCharSet > COp.SYMBOL_CHARSET) {
						HdrInvalid = true;
					}
				}
				// Symbol-charset fonts always go through the glyph path.
				if (! HdrInvalid) {
					if (GetLogFont().lfCharSet == COp.SYMBOL_CHARSET) {
						HdrInvalid = true;
					}
				}
				// PropExactTextPlacement forces per-character placement. Otherwise the measured
				// extent is compared with the sum of the advances. With ExtExpand set, the
				// difference is spread evenly: 120 versus 100 over 4 characters gives Dx2Ofs 5.
				// Without it, a gap above 5% switches to per-character placement, so a measured
				// 106 against Width 100 gives 6.
				if (! IsKernedText) {
					if (PropExactTextPlacement) {
						IsKernedText = true;
					} else {
						Dx2Ofs = 0;
						IsKernedText = false;
						int TotalWidth = 0;
						for (i = 0; i <= nChars - 1; i++) {
							TotalWidth = TotalWidth + Dx[i];
						}
						;
						COp.SIZE szeWDiff;
						GetTextExtentPoint(UniBuf, nChars, out szeWDiff);
						if (szeWDiff.cx != 0) {
							if (szeWDiff.cx != TotalWidth) {
								if (ExtExpand != 0) {
									Dx2Ofs = (TotalWidth - szeWDiff.cx) / nChars;
								} else {
									if (Width != 0) {
										IsKernedText = (Math.Abs(szeWDiff.cx - Width) * 100 / Width) > 5;
									}
								}
							}
						}
					}
				}
				// Glyph path: GetUnicodeFontFile picks an embedded font for the characters. The
				// text is then turned into glyph ids that are registered in that font's glyph
				// table.
				if (HdrInvalid) {
					IntPtr hOldFont = IntPtr.Zero;
					IntPtr hFont = IntPtr.Zero;
					int freeType = 18;
					bool UseExactSpacingsOffOption = True(lfOptions & COp.ETO_RTLREADING) && IsRTL;
					ushort[] pGlyphs = null;
					ushort[] pWidthIn = null;
					ushort[] pWidthOut = null;
					if (True(lfOptions & COp.ETO_RTLREADING)) {
						freeType = freeType | 32;
					}
					IntPtr hDC = IntPtr.Zero;
					bool excludedStd = true;
					FontIndex = GetUnicodeFontFile(UniBuf, nChars, out excludedStd, IsNeedWebFilterFlush, True(lfOptions & COp.ETO_GLYPH_INDEX));
					// With no matching font, text that contained codes above 255 is dropped.
					// Otherwise it is narrowed to bytes and falls back to the plain string path.
					if (FontIndex < 0) {
						if (! IsNeedWebFilterFlush) {
							return true;
						}
						nChStr = new byte[nChars + 1];
						for (i = 0; i < nChars; i++) {
							nChStr[i] = (byte) (UniBuf[i]);
						}
						;
						nChStr[i] = 0;
						HdrInvalid = false;
					} else {
						// A font that is not excluded is recreated from its FontFile face, charset
						// and pitch, then selected into a screen DC for shaping. The font and DC
						// are released at the end of this branch. An excluded font reuses the
						// metafile DC, which is not released.
						if (! excludedStd) {
							lpLogFont = GetLogFont();
							lpLogFont.lfFaceName = FontFile[FontIndex].lFont.lfFaceName;
							lpLogFont.lfCharSet = FontFile[FontIndex].lFont.lfCharSet;
							lpLogFont.lfPitchAndFamily = FontFile[FontIndex].lFont.lfPitchAndFamily;
							;
							hFont = CreateFontIndirect(ref lpLogFont);
							if (hFont == IntPtr.Zero) {
								return true;
							}
							hDC = COp.Win32.GetDC(IntPtr.Zero);

                            hOldFont = COp.Win32.SelectObject(hDC, hFont);
						} else {
							if (False(hMetaDC)) {
								hMetaDC = GetMetaDC();
							}
							hDC = hMetaDC;
						}
						pChStr = new ushort[nChars + 1];
						// With glyph-index output, the record's values are already glyph ids and
						// are registered as they are.
						if (True(lfOptions & COp.ETO_GLYPH_INDEX)) {
							for (i = 0; i <= nChars - 1; i++) {
								pChStr[i] = UniBuf[i];
								AddToGlyphTable(hDC, FontIndex, pChStr[i], 0xFFFF, 0xFFFF, 0xFFFF);
							}
							;
						} else {
							// GetCharacterPlacement may merge or reorder characters. nChars
							// therefore becomes the glyph count, while nOrigChars keeps the source
							// count for walking UniBuf, Dx and the order array.
							Dx2 = new int[nChars + 1];
							int[] lpnOrder = new int[nChars + 1];
							byte[] Class = new byte[nChars + 1];
							int nOrigChars;
							COp.GCP_RESULTS r = new COp.GCP_RESULTS();
							r.lStructSize = Marshal.SizeOf(r);
							r.lpOrder = Marshal.AllocCoTaskMem(nChars * (Marshal.SizeOf(lpnOrder[0])));
							r.lpGlyphs = Marshal.AllocCoTaskMem(nChars * (Marshal.SizeOf(pChStr[0])));
							r.nGlyphs = nOrigChars = nChars;
							// The class array is zeroed, its first entry is set, and GCP_CLASSIN
							// tells the call to read it.
							if (UseExactSpacingsOffOption) {
								r.lpClass = Marshal.AllocCoTaskMem(nChars * (Marshal.SizeOf(Class[0])));
								for (i = 0; i <= nChars - 1; i++) {
									Marshal.WriteByte(r.lpClass, i, 0);
								}
								;
								Marshal.WriteByte(r.lpClass, 0, 80);
								freeType = freeType | GCP_CLASSIN;
							}
							int isCustomGlyphPlacement = COp.Win32.GetCharacterPlacement(hDC, UniBuf, nChars, 0, ref r, freeType);
							nChars = r.nGlyphs;
							pWidthIn = new ushort[nChars + 1];
							pWidthOut = new ushort[nChars + 1];
							pGlyphs = new ushort[nChars + 1];
							for (i = 0; i <= nChars - 1; i++) {
								pGlyphs[i] = pWidthOut[i] = pWidthIn[i] = 0;
							}
							;
							int pOrder = 0;
							int intSize = Marshal.SizeOf(System.Type.GetType("System.Int32"));
							// Up to three source characters that map to the same output glyph are
							// collected in pWidthIn, pWidthOut and pGlyphs, in that order. For
							// example, two characters merged into glyph 0 fill pWidthIn[0] and
							// pWidthOut[0]. When no custom placement was returned, position i maps
							// to itself.
							for (i = 0; i <= nOrigChars - 1; i++) {
								int ndx = i;
								if (isCustomGlyphPlacement != 0) {
									ndx = Marshal.ReadInt32(r.lpOrder, pOrder);
									pOrder += intSize;
								}
								if (pWidthIn[ndx] == 0) {
									pWidthIn[ndx] = UniBuf[i];
								} else {
									if (pWidthOut[ndx] == 0) {
										pWidthOut[ndx] = UniBuf[i];
									} else {
										pGlyphs[ndx] = UniBuf[i];
									}
								}
							}
							;
							int glyphOfs = 0;
							int szeShort = Marshal.SizeOf(System.Type.GetType("System.Int16"));
							// A zero glyph, or a result whose low word is zero, is looked up again
							// with GetGlyphIndex. If that returns 0xFFFF, the font's LowGlyphs
							// table supplies the glyph for codes below 256, and its entry 46 for
							// higher codes.
							for (i = 0; i <= nChars - 1; i++) {
								bool isGlyphIndices = (isCustomGlyphPlacement & 0xffff) != 0;
								pChStr[i] = (ushort) Marshal.ReadInt16(r.lpGlyphs, glyphOfs);
								if (pChStr[i] == 0 || ! isGlyphIndices) {
									pChStr[i] = GetGlyphIndex(hDC, UniBuf[i]);
									if (pChStr[i] == 0xffff) {
										if (UniBuf[i] < 256) {
											pChStr[i] = FontFile[FontIndex].LowGlyphs[UniBuf[i]];
											pWidthIn[i] = UniBuf[i];
										} else {
											pWidthIn[i] = FontFile[FontIndex].LowGlyphs[46];
											pChStr[i] = FontFile[FontIndex].LowGlyphs[46];
										}
									}
								}
								glyphOfs = glyphOfs + szeShort;
							}
							;
							Marshal.FreeCoTaskMem(r.lpGlyphs);
							if (UseExactSpacingsOffOption) {
								Marshal.FreeCoTaskMem(r.lpClass);
							}
							pOrder = 0;
							intSize = Marshal.SizeOf(System.Type.GetType("System.Int32"));
							for (i = 0; i <= nOrigChars - 1; i++) {
								lpnOrder[i] = Marshal.ReadInt32(r.lpOrder, pOrder);
								pOrder = pOrder + intSize;
							}
							;
							Marshal.FreeCoTaskMem(r.lpOrder);
							for (i = 0; i <= nChars - 1; i++) {
								AddToGlyphTable(hDC, FontIndex, pChStr[i], pWidthIn[i], pWidthOut[i], pGlyphs[i]);
							}
							;
							pGlyphs = null;
							pWidthOut = null;
							pWidthIn = null;
							// Advances are summed per output glyph, so characters with advances 6
							// and 7 merged into one glyph give it 13.
							int[] _dx2 = new int[nChars + 1];
							for (i = 0; i <= nChars - 1; i++) {
								_dx2[i] = 0;
							}
							;
							for (i = 0; i <= nOrigChars - 1; i++) {
								int ndx = isCustomGlyphPlacement == 0 ? i : lpnOrder[i];
								_dx2[ndx] = _dx2[ndx] + Dx[i];
							}
							;
							Dx = _dx2;
						}
						if (! excludedStd) {
							COp.Win32.SelectObject(hDC, hOldFont);
							COp.Win32.DeleteObject(hFont);
							COp.Win32.ReleaseDC(IntPtr.Zero, hDC);
						}
					}
				} else {
					// Plain path: the 16-bit codes, all at most 255 here, are narrowed to a byte
					// string.
					nChStr = new byte[nChars + 1];
					for (i = 0; i <= nChars - 1; i++) {
						nChStr[i] = (byte) pChStr[i];
					}
					;
					nChStr[i] = 0;
				}
			} else {
				strOffset = offString - XOffset;
				StrPtr = (IntPtr) ((int) pData + strOffset);
				nChStr = new byte[nChars + 1];
				Marshal.Copy(StrPtr, nChStr, 0, nChars);
				nChStr[i] = 0;
			}
			buffer = GetTextFace();
			lpLogFont = GetLogFont();
			lpLogFont.lfFaceName = buffer;
			int pwEscapement = lpLogFont.lfEscapement / 10;
			// A vertical vector of ten times the font height is mapped through LPtoDP. If device Y
			// runs opposite to logical Y, the text must be flipped. The metric and English map
			// modes are always treated as flipped.
			COp.OP_POINT[] PointList = new COp.OP_POINT[2];
			PointList[0].x = PointList[1].x = PointList[0].y = 0;
			PointList[1].y = Math.Abs(lpLogFont.lfHeight) * 10;
			LPtoDP(PointList, 2);
			bool reverseYAxis = false;
			if (CurMapMode == COp.MM_LOMETRIC || CurMapMode == COp.MM_HIMETRIC || CurMapMode == COp.MM_LOENGLISH || CurMapMode == COp.MM_HIENGLISH) {
				reverseYAxis = true;
			} else {
				reverseYAxis = PointList[1].y < PointList[0].y;
			}
			int pwHeight = Math.Abs(lpLogFont.lfHeight);
			COp.XFORM pXformTemp = GetWorldTransform();
			int lwidth = (int) (2 * pwHeight * pXformTemp.eM22 * CurSy * MetaSy * PageSy);
			// The returned id names the PDF font resource, written as /F{id}.
			int fontId = AddToFontTable(buffer, lpLogFont, HdrInvalid, FontIndex);
			int yOffsetStd = ys + tm.tmDescent;
			// With rotation, the alignment shift runs along the escapement plus 180 degrees.
			// Escapement 900 (90 degrees) right-aligning Width 100 gives angle 270, dx2 0 and dy2
			// -100, so ys grows by 100.
			if (dojustify || dorightify) {
				if (pwEscapement == 0) {
					if (dojustify) {
						xs = xs - Width / 2;
					} else {
						if (dorightify) {
							xs = xs - Width;
						}
					}
				} else {
					int angle = 180 + pwEscapement;
					if (dojustify) {
						Width = Width / 2;
					}
					int dx2 = (int) (Width * Math.Cos(angle * PI / 180));
					int dy2 = (int) (Width * Math.Sin(angle * PI / 180));
					xs = xs + dx2;
					ys = ys - dy2;
					yOffsetStd = yOffsetStd - dy2;
					sysSaved = ys;
					if (dotopify) {
						sysSaved = sysSaved + tm.tmDescent;
					} else {
						if (dobottomify) {
							sysSaved = sysSaved - tm.tmAscent;
						}
					}
				}
			}
			uint bkColor = GetBkColor();
			// A background rectangle is filled when the background mode is not transparent or the
			// record asks for an opaque box. It sits inside q…Q, so its transform does not leak
			// into the text. With no characters, the record's bounds place and size the box.
			if (GetBkMode() != (uint) COp.TRANSPARENT || True(lfOptions & COp.ETO_OPAQUE)) {
				int x1 = xs;
				int y1 = yOffsetStd;
				if (nChars == 0) {
					x1 = pHeader.BoundsLeft;
					y1 = pHeader.BoundsTop;
				}
				WritePdfText(lpPDF, "q ", false);
				if (pwEscapement != 0) {
					float cs;
					float sn;
					sn = (float) (Math.Sin(pwEscapement * PI / 180));
					cs = (float) (Math.Cos(pwEscapement * PI / 180));
					if (reverseYAxis) {
						// The cm matrix rotates by the escapement around (x1, -y1), and the row
						// signs change when the Y axis is flipped. The rectangle is then drawn at
						// the new origin.
						buffer = string.Format("{0} {1} {2} {3} {4} {5} cm ", FloatToStr(cs), FloatToStr(-sn), FloatToStr(-sn), FloatToStr(-cs), x1, -y1);
					} else {
						buffer = string.Format("{0} {1} {2} {3} {4} {5} cm ", FloatToStr(cs), FloatToStr(sn), FloatToStr(-sn), FloatToStr(cs), x1, -y1);
					}
					WritePdfText(lpPDF, buffer, false);
					x1 = y1 = 0;
				} else {
					if (reverseYAxis) {
						buffer = string.Format("1 0 0 -1 {0} {1} cm ", x1, -sysSaved);
						WritePdfText(lpPDF, buffer, false);
						x1 = 0;
						y1 = ys - tm.tmAscent - sysSaved;
					}
				}
				WriteColor(bkColor, false);
				if (nChars == 0) {
					buffer = string.Format("{0} {1} {2} {3} re f ", x1, -y1, widthWorld, -heightWorld);
				} else {
					buffer = string.Format("{0} {1} {2} {3} re f ", x1, -y1, Width, -(tm.tmAscent + tm.tmDescent));
				}
				WritePdfText(lpPDF, buffer, false);
				WritePdfText(lpPDF, "Q", true);
				PopState();
			}
			// The font size is the absolute logical height, because a negative lfHeight only
			// selects character height rather than cell height.
			buffer = string.Format("BT /F{0} {1} Tf ", fontId, Math.Abs(lpLogFont.lfHeight));
			WritePdfText(lpPDF, buffer, false);
			if (PropCharScale != 100) {
				buffer = string.Format("{0} Tz ", PropCharScale);
				WritePdfText(lpPDF, buffer, false);
			}
			uint lColor = GetTextColor();
			// Text colours 0 and 0x010101 are written as the gray-level operator "0 g".
			if (lColor != 0 && lColor != 0x010101) {
				WriteColor(lColor, false);
			} else {
				WritePdfText(lpPDF, "0 g ", false);
			}
			// The untransformed start point is kept so that underline and strikeout can be drawn
			// in page coordinates after ET.
			int xsLine = xs;
			int ysLine = ys;
			// For rotated or flipped text, Tm sets the text matrix at (xs, -sysSaved). Later
			// positions are then relative to that origin.
			if (pwEscapement != 0) {
				float cs;
				float sn;
				sn = (float) (Math.Sin(pwEscapement * PI / 180));
				cs = (float) (Math.Cos(pwEscapement * PI / 180));
				if (reverseYAxis) {
					buffer = string.Format("-1 0 0 1 {0} {1} cm ", 0, 0);
					WritePdfText(lpPDF, buffer, false);
				}
				buffer = string.Format("{0} {1} {2} {3} {4} {5} Tm ", FloatToStr(cs), FloatToStr(sn), FloatToStr(-sn), FloatToStr(cs), xs, -sysSaved);
				WritePdfText(lpPDF, buffer, false);
				xs = 0;
				ys = ys - sysSaved;
			} else {
				if (reverseYAxis) {
					buffer = string.Format("1 0 0 -1 {0} {1} Tm ", xs, -sysSaved);
					WritePdfText(lpPDF, buffer, false);
					xs = 0;
					ys = ys - sysSaved;
				}
			}
			int xx;
			int yy;
			// Each glyph is a two-byte hex string shown with TJ. Td is relative, so the first move
			// goes to the start point and each later move advances by the previous glyph's advance
			// plus Dx2Ofs. With Dx {10,12}, the moves are xs -ys and then 10 0.
			if (HdrInvalid) {
				xx = xs;
				yy = ys;
				// When UniBufLen is positive, the glyphs are wrapped in a marked-content span. Its
				// ActualText holds SpanBuf as big-endian UTF-16 hex after the FEFF byte-order
				// mark.
				if (UniBufLen > 0) {
					WritePdfText(lpPDF, "/Span <</ActualText <FEFF", false);
					int l;
					for (l = 0; l <= UniBufLen - 1; l++) {
						ushort ch = SpanBuf[l];
						PutPdfHexChar(lpPDF, (char) (ch >> 8));
						PutPdfHexChar(lpPDF, (char) (ch & 0xFF));
					}
					;
					WritePdfText(lpPDF, "> >> BDC ", false);
				}
				for (i = 0; i <= nChars - 1; i++) {
					ushort glyph = pChStr[i];
					buffer = string.Format("{0} {1} Td", xx, -yy);
					WritePdfText(lpPDF, buffer, false);
					WritePdfText(lpPDF, "[<", false);
                    PutPdfHexChar(lpPDF, (char)(glyph >> 8));
                    PutPdfHexChar(lpPDF, (char)(glyph & 0xFF));
                   
					WritePdfText(lpPDF, ">] TJ ", false);
					xx = Dx[i] + Dx2Ofs;
					yy = 0;
				}
				;
				if (UniBufLen > 0) {
					WritePdfText(lpPDF, "EMC ", false);
				}
			} else {
				// Per-character string output: each byte is its own Tj, after a relative Td by the
				// previous advance. Backslash and parentheses are escaped so the PDF string
				// literal stays balanced.
				if (Dx2Ofs != 0 || IsKernedText || PropCharScale != 100) {
					xx = xs;
					yy = ys;
					for (i = 0; i <= nChars - 1; i++) {
						var ch = (char) nChStr[i];
						buffer = string.Format("{0} {1} Td", xx, -yy);
						WritePdfText(lpPDF, buffer, false);
						WritePdfText(lpPDF, "(", false);
						if (ch == '\\' || ch == '(' || ch == ')') {
							WritePdfText(lpPDF, "\\", false);
						}
						WritePdfText(lpPDF, new string(ch, 1), false);
						WritePdfText(lpPDF, ") Tj ", false);
						xx = Dx[i];
						yy = 0;
					}
					;
				} else {
					// One Tj for the whole string. Bytes are written raw when nothing needs
					// escaping. Otherwise the text is flushed in runs that each end before a
					// special byte, and a backslash is written ahead of that byte. For example,
					// a(b is written as a, then a backslash, then (b.
					int np = 0;
					buffer = string.Format("{0} {1} Td", xs, -ys);
					WritePdfText(lpPDF, buffer, false);
					WritePdfText(lpPDF, "(", false);
					int xlen = nChars;
					for (i = 0; i <= xlen - 1; i++) {
						if (nChStr[i] == '\\' || nChStr[i] == '(' || nChStr[i] == ')') {
							np = np + 1;
						}
					}
					;
					if (np == 0) {
						WritePdfText(lpPDF, nChStr, xlen, false);
					} else {
						byte c = 0;
						var sbuf = new byte[xlen + 1];
						var j = 0;
						var sp = 0;
						for (; ; ) {
							if (j < xlen) {
								c = nChStr[j];
							}
							if ((j == xlen | c == '\\' | c == '(' | c == ')')) {
								if (sp > 0) {
									sbuf[sp] = 0;
									WritePdfText(lpPDF, sbuf, sp, false);
									sp = 0;
								}
								if (j == xlen) {
									break;
								}
								WritePdfText(lpPDF, "\\", false);
							}
							sbuf[sp] = c;
							j = j + 1;
							sp = sp + 1;
						}
						;
					}
					WritePdfText(lpPDF, ") Tj ", false);
				}
			}
			WritePdfText(lpPDF, "ET ", false);
			if (lpLogFont.lfUnderline != 0) {
				DoLineTo2(xsLine, ysLine, xsLine + Width, ysLine, tm.tmAscent / 20, lColor, 0);
			}
			if (lpLogFont.lfStrikeOut != 0) {
				int ystr = ysLine - tm.tmAscent / 4;
				DoLineTo2(xsLine, ystr, xsLine + Width, ystr, tm.tmAscent / 20, lColor, 0);
			}
			// The per-record font and expansion overrides are cleared, so they cannot affect the
			// next text record.
			ExtFontId = -1;
			ExtExpand = 0;
			returnValue = true;
			return returnValue;
		}
		/// <summary>
		/// Sets the fill colour from the brush and the stroke colour, width and round cap from the
		/// pen. It emits the fill operator only when a brush is present, which paints the path
		/// already written to the stream.
		/// </summary>
		internal bool DoFillPath(int DataSize, IntPtr pData)
		{
			bool returnValue = false;
			pc.ClsPdfOut lpPDF = pPdf;
			bool NullPen;
			bool NullBrush;
			pc.LOGPEN lpPen = GetLogPen(out NullPen);
			pc.LOGBRUSH lpBrush = GetLogBrush(out NullBrush);
			if (NullPen == false | NullBrush == false) {
				if (NullBrush == false) {
					WriteColor(lpBrush.lbColor, false);
				}
				if (NullPen == false) {
					WriteColor(lpPen.lopnColor, true);
				}
				string buf = string.Format("{0} w 1 J ", lpPen.lopnWidthX);
				WritePdfText(lpPDF, buf, false);
				if (NullBrush == false) {
					WritePdfText(lpPDF, "f ", false);
				}
			}
			returnValue = true;
			return returnValue;
		}
		/// <summary>
		/// Fills each rectangle of the region that follows the fixed record, using the colour of
		/// the brush named by ihBrush. The byte size must equal the rectangle count times the
		/// rectangle size, and the rectangles must lie inside the record. An out-of-range or unused
		/// brush handle returns false.
		/// </summary>
		internal bool DoFillRgn(int DataSize, IntPtr pData)
		{
			bool returnValue = false;
			pc.ClsPdfOut lpPDF = pPdf;
			int width;
			int height;
			COp.RECT r = new COp.RECT();
			uint color = 0xFFFFFF;
			pc.StrFillRgn DataRecord = (pc.StrFillRgn) Marshal.PtrToStructure(pData, typeof(pc.StrFillRgn));
			IntPtr pRegionData = (IntPtr) ((int) pData + Marshal.SizeOf(DataRecord));
			pc.StrRgnDataHeader RegionData = (pc.StrRgnDataHeader) Marshal.PtrToStructure(pRegionData, typeof(pc.StrRgnDataHeader));
			;
			int rectsCount = RegionData.nCount;
			if (rectsCount != 0) {
				if (rectsCount * Marshal.SizeOf(RegionData.rcBound) != RegionData.nRgnSize) {
					return true;
				}
				if (rectsCount < 0 || ! RecordSpanInBounds(DataSize, (long) Marshal.SizeOf(DataRecord) + Marshal.SizeOf(RegionData), (long) rectsCount * Marshal.SizeOf(typeof(COp.RECT)))) {
					return true;
				}
				if (DataRecord.ihBrush >= 0 && DataRecord.ihBrush < HandleTableSize) {
					if (HandleTable[DataRecord.ihBrush].InUse == false) {
						return returnValue;
					}
				} else {
					return returnValue;
				}
				color = HandleTable[DataRecord.ihBrush].color;
				int p = (int) pRegionData + Marshal.SizeOf(RegionData);
				for (int i = 0; i < rectsCount; i++) {
					r = (COp.RECT) Marshal.PtrToStructure((IntPtr) p, typeof(COp.RECT));
					p = p + Marshal.SizeOf(r);
					WriteColor(color, false);
					WriteColor(color, true);
					// Widths include both edges, so left 10 and right 19 give a width of 10.
					width = r.right - r.left + 1;
					height = r.bottom - r.top + 1;
					string buffer = string.Format("{0} {1} {2} {3} re f ", r.left, -r.top, width, -height);
					WritePdfText(lpPDF, buffer, false);
				}
				;
			}
			returnValue = true;
			return returnValue;
		}
		/// <summary>
		/// Accepts a span only when it starts at or after zero and ends within DataSize. With
		/// DataSize 100, offset 90 and length 12, the end is 102, so it fails. The long arguments
		/// let callers multiply counts by element sizes without int overflow.
		/// </summary>
		private static bool RecordSpanInBounds(int DataSize, long offset, long length)
		{
			return offset >= 0 && length >= 0 && offset + length <= DataSize;
		}
		/// <summary>
		/// Only records the clip bounds and sets IntersectClipRect. Nothing is written to the PDF
		/// here.
		/// </summary>
		internal bool DoIntersectClipRect(pc.StrRectangle rect)
		{
			bool returnValue;
			ClipRect.left = rect.BoundsLeft;
			ClipRect.right = rect.BoundsRight;
			ClipRect.top = rect.BoundsTop;
			ClipRect.bottom = rect.BoundsBottom;
			IntersectClipRect = true;
			returnValue = true;
			return returnValue;
		}
		/// <summary>
		/// A line is drawn when the pen is visible, or whenever a path is being built, so the path
		/// keeps its segments.
		/// </summary>
		internal bool DoLineTo(int x1, int y1, int x2, int y2)
		{
			bool nullPen;
			pc.ClsPdfOut lpPDF = pPdf;
			int pEndCapStyle = 0;
			int pStyle = 0;
			pc.LOGPEN lpPen = GetLogPen2(out nullPen, out pEndCapStyle, out pStyle);
			if (nullPen == false | WritingPath) {
				DoLineTo2(x1, y1, x2, y2, lpPen.lopnWidthX, lpPen.lopnColor, pEndCapStyle);
			}
			return true;
		}
		/// <summary>
		/// Inside a path, or on a close-figure record, only an l segment to (x2, y2) is appended
		/// and the start point is ignored. Otherwise a standalone stroked segment is written. A
		/// nonzero EndCapStyle selects cap 0 and zero selects cap 1.
		/// </summary>
		internal bool DoLineTo2(int x1, int y1, int x2, int y2, int width, uint color, int EndCapStyle)
		{
			string buffer;
			pc.ClsPdfOut lpPDF = pPdf;
			if ((WritingPath | (RecType == EmfPlusRecordType.EmfCloseFigure))) {
				buffer = string.Format("{0} {1} l ", x2, -y2);
				WritePdfText(lpPDF, buffer, false);
			} else {
				WriteColor(color, true);
				buffer = string.Format("{0} w {1} J ", width, EndCapStyle != 0 ? 0 : 1);
				WritePdfText(lpPDF, buffer, false);
				buffer = string.Format("{0} {1} m {2} {3} l S ", x1, -y1, x2, -y2);
				WritePdfText(lpPDF, buffer, false);
			}
			return true;
		}
		/// <summary>
		/// Draws the mask bitmap with SRCPAINT inside q…Q, then the source bitmap at the same
		/// destination rectangle. The source uses SRCAND if the mask draw returned true and SRCCOPY
		/// otherwise. The bitmap-info offsets are only checked as start points, with length 0.
		/// </summary>
		internal bool DoMaskBlt(EmfPlusRecordType type, int flags, int DataSize, IntPtr pData)
		{
			pc.ClsPdfOut lpPDF = pPdf;
			int ha = 8;
			bool imagesAnd = false;
			pc.StrMaskBlt DataRecord = (pc.StrMaskBlt) Marshal.PtrToStructure(pData, typeof(pc.StrMaskBlt));
			if (! RecordSpanInBounds(DataSize, (long) DataRecord.offBitsMask - ha, (long) DataRecord.cbBitsMask) ||
				! RecordSpanInBounds(DataSize, (long) DataRecord.offBitsSrc - ha, (long) DataRecord.cbBitsSrc) ||
				! RecordSpanInBounds(DataSize, (long) DataRecord.offBmiMask - ha, 0) ||
				! RecordSpanInBounds(DataSize, (long) DataRecord.offBmiSrc - ha, 0)) {
				return true;
			}
			uint bmiMaskOfs = DataRecord.offBmiMask - (uint) ha;
			IntPtr pMaskBmi = (IntPtr) ((int) pData + bmiMaskOfs);
			uint bitsMaskOfs = DataRecord.offBitsMask - (uint) ha;
			IntPtr pMaskBits = (IntPtr) ((int) pData + bitsMaskOfs);
			byte[] buf = new byte[(int) DataRecord.cbBitsMask];
			Marshal.Copy((IntPtr) ((int) pData + bitsMaskOfs), buf, 0, (int) DataRecord.cbBitsMask);
			WritePdfText(lpPDF, "q ", false);
			imagesAnd = WriteImage(DataRecord.xMask, DataRecord.yMask, DataRecord.cxDest, DataRecord.cyDest, DataRecord.xDest, DataRecord.yDest, DataRecord.cxDest, DataRecord.cyDest, pMaskBmi, pMaskBits, buf, SRCPAINT, (int) DataRecord.iUsageMask);
			WritePdfText(lpPDF, "Q ", true);
			bmiMaskOfs = DataRecord.offBmiSrc - (uint) ha;
			pMaskBmi = (IntPtr) ((int) pData + bmiMaskOfs);
			bitsMaskOfs = DataRecord.offBitsSrc - (uint) ha;
			pMaskBits = (IntPtr) ((int) pData + bitsMaskOfs);
			buf = new byte[(int) DataRecord.cbBitsSrc];
			Marshal.Copy((IntPtr) ((int) pData + bitsMaskOfs), buf, 0, (int) DataRecord.cbBitsSrc);
			return WriteImage(DataRecord.xSrc, DataRecord.ySrc, DataRecord.cxDest, DataRecord.cyDest, DataRecord.xDest, DataRecord.yDest, DataRecord.cxDest, DataRecord.cyDest, pMaskBmi, pMaskBits, buf, imagesAnd != false ? SRCAND : SRCCOPY, (int) DataRecord.iUsageSrc);
		}
		/// <summary>
		/// Starts a new subpath. The record's Y is negated like every other coordinate.
		/// </summary>
		internal bool DoMoveTo(int x, int y)
		{
			string buffer;
			pc.ClsPdfOut lpPDF = pPdf;
			buffer = string.Format("{0} {1} m ", x, -y);
			WritePdfText(lpPDF, buffer, false);
			return true;
		}
		/// <summary>
		/// Reads nPoints int16 x/y pairs after the header. Outside a path, pen colour and width are
		/// written first. A non-To record opens with m at the first point; a To record continues
		/// from the current point. Each following triple of points becomes one c curve. Fewer than
		/// three leftover points are ignored: with 8 points, points 1–6 make two curves and point 7
		/// is unused.
		/// </summary>
		internal bool DoPolyBezier16(int DataSize, IntPtr pData, bool PolyBezierTo)
		{
			bool returnValue = false;
			pc.ClsPdfOut lpPDF = pPdf;
			int[] array1 = null;
			int[] array2 = null;
			string PdfCmd = "";
			bool NullPen = true;
			bool NullBrush = true;
			pc.StrPolyBezier16 PBPtr = (pc.StrPolyBezier16) Marshal.PtrToStructure(pData, typeof(pc.StrPolyBezier16));
			int nPoints = PBPtr.count;
			if (nPoints != 0) {
				if (nPoints < 0 || ! RecordSpanInBounds(DataSize, Marshal.SizeOf(PBPtr), (long) nPoints * 2 * sizeof(short))) {
					return true;
				}
				int p = Marshal.SizeOf(PBPtr);
				array1 = new int[nPoints];
				array2 = new int[nPoints];
				int i = 0;
				for (; i <= nPoints - 1; i++) {
					array1[i] = Marshal.ReadInt16(pData, p);
					p = p + Marshal.SizeOf(System.Type.GetType("System.Int16"));
					array2[i] = Marshal.ReadInt16(pData, p);
					p = p + Marshal.SizeOf(System.Type.GetType("System.Int16"));
				}
				;
				if (WritingPath == false) {
					pc.LOGPEN lpPen = GetLogPen(out NullPen);
					pc.LOGBRUSH lpBrush = default(pc.LOGBRUSH);
					NullBrush = true;
					if ((NullPen & NullBrush)) {
						return true;
					}
					if (NullBrush == false) {
						WriteColor(lpBrush.lbColor, false);
					}
					if (NullPen == false) {
						WriteColor(lpPen.lopnColor, true);
					}
					PdfCmd = string.Format("{0} w 1 J ", lpPen.lopnWidthX);
					WritePdfText(lpPDF, PdfCmd, false);
				}
				if (PolyBezierTo) {
					i = 0;
				} else {
					PdfCmd = string.Format("{0} {1} m ", array1[0], -array2[0]);
					i = 1;
				}
				for (; i <= nPoints - 1; ) {
					if (i + 3 > nPoints) {
						break;
					}
					PdfCmd = PdfCmd + string.Format("{0} {1} {2} {3} {4} {5} c ", array1[i], -array2[i], array1[i + 1], -array2[i + 1], array1[i + 2], -array2[i + 2]);
					i = i + 3;
				}
				// The last point becomes the current position for later To records.
				if (nPoints > 0) {
					MoveToX = array1[nPoints - 1];
					MoveToY = array2[nPoints - 1];
				}
				WritePdfText(lpPDF, PdfCmd, false);
				if (WritingPath == false) {
					// The paint operator is chosen from which of pen and brush are null: fill
					// only, stroke only, or both.
					if ((NullPen != false & NullBrush == false)) {
						WritePdfText(lpPDF, "f ", false);
					} else {
						if ((NullPen == false & NullBrush != false)) {
							WritePdfText(lpPDF, "S ", false);
						} else {
							WritePdfText(lpPDF, "B ", false);
						}
					}
				}
			}
			returnValue = true;
			return returnValue;
		}
	}
}
