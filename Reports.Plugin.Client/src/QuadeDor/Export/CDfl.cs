/*
 * Produces deflate-compressed data with a fixed two-byte header in front and the input's Adler-32
 * checksum at the end. SsDeflate does the compression with System.IO.Compression.DeflateStream and
 * computes the checksum itself with DflUpdateChecksum; the char overload narrows each char to a
 * byte and widens the result back. The class also holds a hand-written encoder. DflConvert emits
 * one fixed-Huffman block, DflWriteDataByte finds repeats in a small history buffer, DflWriteRun
 * turns them into length/distance codes, and DflPutBits packs the bits LSB-first through
 * DflPutByte. Those methods share all state through one ClsDfl instance, whose tables DflInitVars
 * fills and whose history arrays must be allocated before encoding.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace QuadeDor.Export {
    class CDfl : COp {
        internal bool debug;

		internal CDfl(ImPdfGenerator Pdn) : base(Pdn) {
            MsgDesc = "";
            debug = false;
		}

		/// <summary>
		/// The value goes through DflXlateDWord and then each byte is stored at a fixed offset, so
		/// the four bytes land at OutBuf[idx..idx+3]. The caller must leave room for them.
		/// </summary>
		bool DflAddChecksum(ClsDfl dfl, uint val, byte[] OutBuf, int idx) {
			val = DflXlateDWord(val);
			OutBuf[idx + 3] = (byte)((val >> 24) & 0xff);
			OutBuf[idx + 2] = (byte)((val >> 16) & 0xff);
			OutBuf[idx + 1] = (byte)((val >> 8)  & 0xff);
			OutBuf[idx + 0] = (byte)((val >> 0)  & 0xff);
			return true;
		}

		/// <summary>
		/// Each array gets count+1 slots, so index count is also valid. The fixed tables use 288
		/// and 30 entries.
		/// </summary>
		bool DflAllocHuffTbl(ClsDfl dfl, ClsDflHuffTbl pHuff, int count) {
			DflFreeHuffTbl(dfl, pHuff);
			pHuff.count = count;
			pHuff.pSymbol = new int[count + 1];
			pHuff.pCode = new int[count + 1];
			pHuff.pCodeLen = new int[count + 1];
			return true;
		}

		/// <summary>
		/// Writes one final block with block type 01 (fixed Huffman), sending the 2-bit value 1
		/// LSB-first. Each input byte goes through DflWriteDataByte, which may hold it as part of a
		/// pending run. A pending run is flushed after the loop, before end-of-block symbol 256.
		/// The last partial byte is padded with zero bits, and then the checksum is written through
		/// DflPutDWord, least significant byte first (0x11223344 gives 44 33 22 11).
		/// </summary>
		bool DflConvert(ClsDfl dfl, byte[] InBuf, int InLen) {
			ClsDflHuffTbl pHuffLit = new ClsDflHuffTbl();
			ClsDflHuffTbl pHuffDist = new ClsDflHuffTbl();
			int i;

			// Adler-32 starts at 1, meaning s1 = 1 and s2 = 0.
			dfl.Checksum = 1;

			DflCreateFixedHuffTable(dfl, pHuffLit, pHuffDist);

			int pos = dfl.FilePos;
			dfl.CurChar = 0;
			dfl.DataBitPos = 0;
			if (!DflPutBits(dfl, 1, 1)) // bfinal
			{  return false; }

			// all huffman
			if (!DflPutBits(dfl, 2, 1)) // deflated
			{ return false; }
			{							// deflated
				int idx;

				for (i = 0; i < InLen; i++)
				{
					idx = i;
					if (!DflWriteDataByte(dfl, InBuf[i], pHuffLit, pHuffDist, InBuf, InLen, ref idx))
					{
						return false;
					}

					// DflWriteDataByte can move idx past lookahead bytes it has already matched.
					// The loop continues from there, and the for statement's i++ then steps to the
					// next unread byte.
					i = idx;
					if (!DflUpdateChecksum(dfl, InBuf[i]))
					 { return false; }
					}

				if(dfl.RunLen > 0)
					{
					if (!DflWriteRun(dfl, pHuffLit, pHuffDist))
                        {return false; }
				}

				if (!DflWriteHuffCode(dfl, 256, pHuffLit)) // end of block
					{ return false; }
			}

			// end of possible deflated data

			if (dfl.DataBitPos > 0)
				if (!DflPutByte(dfl, dfl.CurChar)) return false;
		
			if (!DflPutDWord(dfl, dfl.Checksum)) return false;

			DflFreeHuffTbl(dfl, pHuffLit);
			DflFreeHuffTbl(dfl, pHuffDist);

			return true;
			}

		/// <summary>
		/// These are the deflate fixed code lengths. For literals, symbols 0–143 use 8 bits,
		/// 144–255 use 9, 256–279 use 7 and 280–287 use 8. Every distance symbol uses 5 bits.
		/// Symbol equals index, so DflWriteHuffCode can look codes up directly.
		/// </summary>
		bool DflCreateFixedHuffTable(ClsDfl dfl, ClsDflHuffTbl pHuffLit, ClsDflHuffTbl pHuffDist) {
			int i;

			DflAllocHuffTbl(dfl, pHuffLit, 288);
			DflAllocHuffTbl(dfl, pHuffDist, 30);

			for (i = 0; i < pHuffLit.count; i++) {
				pHuffLit.pSymbol[i] = i;
				if (i < 144)
					pHuffLit.pCodeLen[i] = 8;
				else if (i < 256)
					pHuffLit.pCodeLen[i] = 9;
				else if (i < 280)
					pHuffLit.pCodeLen[i] = 7;
				else
					pHuffLit.pCodeLen[i] = 8;
				}

			for (i = 0; i < pHuffDist.count; i++) {
				pHuffDist.pSymbol[i] = i;
				pHuffDist.pCodeLen[i] = 5;
				}

			DflCreateHuffCode(dfl, pHuffLit);
			DflCreateHuffCode(dfl, pHuffDist);

			return true;
			}

		/// <summary>
		/// Builds canonical Huffman codes from pCodeLen. Each length must be 20 or less, or blCount
		/// is indexed out of range. Codes of one length are consecutive in symbol order, starting
		/// at nextCode for that length.
		/// </summary>
		bool DflCreateHuffCode(ClsDfl dfl, ClsDflHuffTbl pHuff) {
			int i, j;
			int temp, code;
			int tempsym;
			const int DFLMAX_BITS =20;
			int[] blCount = new int[DFLMAX_BITS + 1];
			int[] nextCode = new int[DFLMAX_BITS + 1];

			for (i = 0; i < DFLMAX_BITS; i++) {
				blCount[i] = 0;
				}

			for (i = 0; i < pHuff.count; i++) {
				blCount[pHuff.pCodeLen[i]] ++;
				}
			// Zero-length symbols are counted but then ignored here, so they push no codes aside
			// and get no code of their own.
			blCount[0] = 0;

			code = 0;
			for (i = 1; i <= DFLMAX_BITS; i++) {
				// For the fixed literal table (24 codes of length 7, 152 of length 8, 112 of
				// length 9) this gives nextCode[7] = 0, nextCode[8] = (0+24)<<1 = 48 and
				// nextCode[9] = (48+152)<<1 = 400.
				code = (code + blCount[i - 1]) << 1;
				nextCode[i] = code;

				//   You can see in blCount what the number of codes for each bit
				//   length involved, and in nextCode what the smallest code will be
				//   for each bit length.
				}

			// Sorts all three arrays by ascending symbol so codes are assigned in symbol order.
			// The fixed tables are already in this order, so no swaps happen for them.
			for (i = 0; i < pHuff.count; i++) {
				for (j = i; j < pHuff.count; j++) {
					if (pHuff.pSymbol[j] < pHuff.pSymbol[i]) {
						temp = pHuff.pCode[i];
						pHuff.pCode[i] = pHuff.pCode[j];
						pHuff.pCode[j] = temp;

						temp = pHuff.pCodeLen[i];
						pHuff.pCodeLen[i] = pHuff.pCodeLen[j];
						pHuff.pCodeLen[j] = temp;

						tempsym = pHuff.pSymbol[i];
						pHuff.pSymbol[i] = pHuff.pSymbol[j];
						pHuff.pSymbol[j] = tempsym;
						}
					}
				}

			for (i = 0; i < pHuff.count; i++) {
				var tth = pHuff.pCodeLen[i];
				if (tth > 0)
				{
					pHuff.pCode[i] = nextCode[tth];
					nextCode[tth]++;
				}
			}

			//	for deflate compression, we have to flip the bit order
			//	since deflate huffman table weird compared to huffman table
			for (i = 0; i < pHuff.count; i++) {
				// Deflate sends Huffman codes starting from the most significant bit, while
				// DflPutBits sends the low bit first, so each code is mirrored within its own
				// length. Symbol 0 has code 48 (00110000) over 8 bits, which becomes 12
				// (00001100).
				pHuff.pCode[i] = DflReverseBits(dfl, pHuff.pCode[i], pHuff.pCodeLen[i]);
				}

			//sort into decode order
			if (dfl.input) {
				for (i = 0; i < pHuff.count; i++) {
					for (j = i; j < pHuff.count; j++) {
						if (pHuff.pCodeLen[j] < pHuff.pCodeLen[i]) {
							temp = pHuff.pCode[i];
							pHuff.pCode[i] = pHuff.pCode[j];
							pHuff.pCode[j] = temp;

							temp = pHuff.pCodeLen[i];
							pHuff.pCodeLen[i] = pHuff.pCodeLen[j];
							pHuff.pCodeLen[j] = temp;

							tempsym = pHuff.pSymbol[i];
							pHuff.pSymbol[i] = pHuff.pSymbol[j];
							pHuff.pSymbol[j] = tempsym;
							}
						}
					}
					

				pHuff.FirstCode = 0;
				for(i=0;i<pHuff.count;i++)
					{
					if(pHuff.pCodeLen[i]!=0)
						{
						pHuff.FirstCode = i;
						break;
						}
					}
				}
			return true;
			}

		/// <summary>
		/// Records msg in ErrorCode, shows desc in a message box and returns false so callers can
		/// return it directly.
		/// </summary>
		bool DflError(int msg, string desc) {
			ErrorCode = msg;
			MessageBox.Show(desc, "", MessageBoxButtons.OK);
			return false;
		}

		/// <summary>
		/// Writes each buffered byte to oFile as a char and empties the buffer. With no oFile,
		/// nothing happens.
		/// </summary>
		bool DflFlushBytes(ClsDfl dfl) {
			int i;

			if (dfl.oFile != null) {
				if (dfl.TextIndex == 0) return true;
				for (i = 0; i < dfl.TextIndex; i++)
					dfl.oFile.Write((char)dfl.text[i]);
				dfl.TextIndex = 0;
			}
			
			return true;
		}

		bool DflFreeHuffTbl(ClsDfl dfl, ClsDflHuffTbl pHuff) {
			return true;
		}

		/// <summary>
		/// Fills the deflate base values and extra-bit counts: lengths for symbols 257–285 (entries
		/// 0–28) and distances for codes 0–29. It also builds the CRC-32 lookup table and resets
		/// the lookahead counter. DflWriteRun reads these tables, so this must run before any run
		/// is written.
		/// </summary>
		bool DflInitVars(ClsDfl dfl) {
			dfl.RunLenVal[0] = 3;
			dfl.RunLenBits[0] = 0;
			dfl.RunLenVal[1] = 4;
			dfl.RunLenBits[1] = 0;
			dfl.RunLenVal[2] = 5;
			dfl.RunLenBits[2] = 0;
			dfl.RunLenVal[3] = 6;
			dfl.RunLenBits[3] = 0;
			dfl.RunLenVal[4] = 7;
			dfl.RunLenBits[4] = 0;
			dfl.RunLenVal[5] = 8;
			dfl.RunLenBits[5] = 0;
			dfl.RunLenVal[6] = 9;
			dfl.RunLenBits[6] = 0;
			dfl.RunLenVal[7] = 10;
			dfl.RunLenBits[7] = 0;
			dfl.RunLenVal[8] = 11;
			dfl.RunLenBits[8] = 1;
			dfl.RunLenVal[9] = 13;
			dfl.RunLenBits[9] = 1;
			dfl.RunLenVal[10] = 15;
			dfl.RunLenBits[10] = 1;
			dfl.RunLenVal[11] = 17;
			dfl.RunLenBits[11] = 1;
			dfl.RunLenVal[12] = 19;
			dfl.RunLenBits[12] = 2;
			dfl.RunLenVal[13] = 23;
			dfl.RunLenBits[13] = 2;
			dfl.RunLenVal[14] = 27;
			dfl.RunLenBits[14] = 2;
			dfl.RunLenVal[15] = 31;
			dfl.RunLenBits[15] = 2;
			dfl.RunLenVal[16] = 35;
			dfl.RunLenBits[16] = 3;
			dfl.RunLenVal[17] = 43;
			dfl.RunLenBits[17] = 3;
			dfl.RunLenVal[18] = 51;
			dfl.RunLenBits[18] = 3;
			dfl.RunLenVal[19] = 59;
			dfl.RunLenBits[19] = 3;
			dfl.RunLenVal[20] = 67;
			dfl.RunLenBits[20] = 4;
			dfl.RunLenVal[21] = 83;
			dfl.RunLenBits[21] = 4;
			dfl.RunLenVal[22] = 99;
			dfl.RunLenBits[22] = 4;
			dfl.RunLenVal[23] = 115;
			dfl.RunLenBits[23] = 4;
			dfl.RunLenVal[24] = 131;
			dfl.RunLenBits[24] = 5;
			dfl.RunLenVal[25] = 163;
			dfl.RunLenBits[25] = 5;
			dfl.RunLenVal[26] = 195;
			dfl.RunLenBits[26] = 5;
			dfl.RunLenVal[27] = 227;
			dfl.RunLenBits[27] = 5;
			dfl.RunLenVal[28] = 258;
			dfl.RunLenBits[28] = 0;

			dfl.DistVal[0] = 1;
			dfl.DistBits[0] = 0;
			dfl.DistVal[1] = 2;
			dfl.DistBits[1] = 0;
			dfl.DistVal[2] = 3;
			dfl.DistBits[2] = 0;
			dfl.DistVal[3] = 4;
			dfl.DistBits[3] = 0;
			dfl.DistVal[4] = 5;
			dfl.DistBits[4] = 1;
			dfl.DistVal[5] = 7;
			dfl.DistBits[5] = 1;
			dfl.DistVal[6] = 9;
			dfl.DistBits[6] = 2;
			dfl.DistVal[7] = 13;
			dfl.DistBits[7] = 2;
			dfl.DistVal[8] = 17;
			dfl.DistBits[8] = 3;
			dfl.DistVal[9] = 25;
			dfl.DistBits[9] = 3;
			dfl.DistVal[10] = 33;
			dfl.DistBits[10] = 4;
			dfl.DistVal[11] = 49;
			dfl.DistBits[11] = 4;
			dfl.DistVal[12] = 65;
			dfl.DistBits[12] = 5;
			dfl.DistVal[13] = 97;
			dfl.DistBits[13] = 5;
			dfl.DistVal[14] = 129;
			dfl.DistBits[14] = 6;
			dfl.DistVal[15] = 193;
			dfl.DistBits[15] = 6;
			dfl.DistVal[16] = 257;
			dfl.DistBits[16] = 7;
			dfl.DistVal[17] = 385;
			dfl.DistBits[17] = 7;
			dfl.DistVal[18] = 513;
			dfl.DistBits[18] = 8;
			dfl.DistVal[19] = 769;
			dfl.DistBits[19] = 8;
			dfl.DistVal[20] = 1025;
			dfl.DistBits[20] = 9;
			dfl.DistVal[21] = 1537;
			dfl.DistBits[21] = 9;
			dfl.DistVal[22] = 2049;
			dfl.DistBits[22] = 10;
			dfl.DistVal[23] = 3073;
			dfl.DistBits[23] = 10;
			dfl.DistVal[24] = 4097;
			dfl.DistBits[24] = 11;
			dfl.DistVal[25] = 6145;
			dfl.DistBits[25] = 11;
			dfl.DistVal[26] = 8193;
			dfl.DistBits[26] = 12;
			dfl.DistVal[27] = 12289;
			dfl.DistBits[27] = 12;
			dfl.DistVal[28] = 16385;
			dfl.DistBits[28] = 13;
			dfl.DistVal[29] = 24577;
			dfl.DistBits[29] = 13;

			dfl.CrcTable = new uint[256];
			for (int n = 0; n < 256; n++) {
				uint c = (uint)n;
				for (int k = 0; k < 8; k++) {
					if ((c & 1) != 0)
						c = 0xedb88320 ^ (c >> 1);
					else
						c >>= 1;
					}
				dfl.CrcTable[n] = c;
				}

			dfl.InitExtra = 0;
			return true;
			}

		/// <summary>
		/// Appends the low NumBits of val to the output, least significant bit first, filling
		/// CurChar from DataBitPos upward. For example, with DataBitPos 6 and 3 bits of 101, two
		/// bits complete the byte, which is emitted; the remaining 1 then starts the next byte with
		/// DataBitPos 1. Adding instead of OR-ing works because the bits above DataBitPos are still
		/// zero.
		/// </summary>
		bool DflPutBits(ClsDfl dfl, int NumBits, uint val) {
			int n,spc;
			byte curChar = dfl.CurChar;
			int bitspt = dfl.DataBitPos;

			if (NumBits <= 0) return true;
			for (n = NumBits; n > 0; ) {
				spc = 8 - bitspt;
				if (spc > n) spc = n;
				uint dat = (uint)((1 << spc) -1);
				uint wrk = val & dat;

				curChar += (byte)(wrk << bitspt);
				bitspt += spc;
				if (bitspt == 8)
				{
					if (!DflPutByte(dfl, curChar))
					{
						return false;
					}
					curChar = 0;
					bitspt = 0;
				}
				val >>= spc;
				n -= spc;
			}
			dfl.CurChar = curChar;
			dfl.DataBitPos = bitspt;

			return true;
		}

		/// <summary>
		/// With oFile set, bytes collect in text and are flushed at 1000. Otherwise they go into
		/// buf, which grows by a quarter but by at least 100 beyond BufIndex: BufLen 0 becomes 100,
		/// and BufLen 400 becomes 500. FilePos and ChunkSize count every byte either way.
		/// </summary>
		bool DflPutByte(ClsDfl dfl, byte CurChar) {
			if(dfl.oFile != null) {
				if (dfl.TextIndex >= 1000) DflFlushBytes(dfl);
				dfl.text[dfl.TextIndex] = CurChar;
				dfl.TextIndex++;
			}
			else {
				if (dfl.BufIndex >= dfl.BufLen) {
					dfl.BufLen = (dfl.BufLen * 5) / 4;			// 25'th
					if (dfl.BufLen < dfl.BufIndex + 100)
						dfl.BufLen = dfl.BufIndex + 100;
					dfl.buf = ReAlloc(dfl.buf, dfl.BufLen + 1);
				}
				dfl.buf[dfl.BufIndex] = CurChar;
				dfl.BufIndex ++;
			}
			dfl.FilePos++;
			dfl.ChunkSize++;
			return true;
		}

		bool DflPutBytes(ClsDfl dfl, byte[] text, int len) {
			for(int c = 0; c < len; c++) {
				if (!DflPutByte(dfl, text[c]))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The byte swap followed by high-first extraction emits the value least significant byte
		/// first.
		/// </summary>
		bool DflPutDWord(ClsDfl dfl, uint val) {
			byte[] bval = new byte[4];

			val = DflXlateDWord(val);
			bval[0] = (byte)((val >> 24) & 0xff);
			bval[1] = (byte)((val >> 16) & 0xff);
			bval[2] = (byte)((val >> 8)  & 0xff);
			bval[3] = (byte)((val >> 0)  & 0xff);
			return DflPutBytes(dfl, bval, 4);
			}

		/// <summary>
		/// Mirrors the low count bits of InVal and drops any higher bits. With count 0 it returns
		/// 0.
		/// </summary>
		int DflReverseBits(ClsDfl dfl, int InVal, int count) {
            uint val = (uint)InVal;
            uint curbit;
            uint outval = 0;
						

			for (int n = 0; n < count; n++) {
				curbit = val & 1;
				val >>= 1;
				outval <<= 1;
				outval |= curbit;
				}

			return (int)outval;
			}

		/// <summary>
		/// Once the history grows past CircBufHi, keeps only its newest CircBufLo bytes and moves
		/// them to the front. With length 301 and CircBufLo 150, entries 151–300 move to 0–149 and
		/// the length becomes 150. Distances are measured from CircBufLen, so they stay correct
		/// after the move.
		/// </summary>
		bool DflScrollCircBuf(ClsDfl dfl) {
			ushort n, leftover, idx;

			leftover = (ushort)(dfl.CircBufLen - dfl.CircBufLo);
			if (dfl.CircBufLen > dfl.CircBufHi) {
				for (n = 0, idx = leftover; n < dfl.CircBufLo; idx++) {
					dfl.CircData[n] = dfl.CircData[idx];
					dfl.CircNext[n] = dfl.CircNext[idx];
					n++;
					}
				dfl.CircBufLen = (ushort)dfl.CircBufLo;
				}

			return true;
			}

		/// <summary>
		/// One Adler-32 step with modulus 65521. From the start value 1, the byte 97 gives s1 = 98
		/// and s2 = 98, which is checksum 0x00620062.
		/// </summary>
		bool DflUpdateChecksum(ClsDfl dfl, byte CurChar) {
			uint s1, s2;

			s1 = dfl.Checksum & 0xFFFF;
			s2 = (dfl.Checksum >> 16) & 0xFFFF;
			s1 = (s1 + CurChar) % 65521;
			s2 = (s2 + s1) % 65521;
			dfl.Checksum = (s2 << 16) + s1;

			return true;
			}

		/// <summary>
		/// Handles one input byte against the history in CircData. It either emits the byte as a
		/// literal, starts a run (RunLen 1, with FirstRun as the head of a chain in CircNext of
		/// candidate start positions), or extends the current run. A byte inside a run is not
		/// emitted or stored here; DflWriteRun later copies the matched bytes onto the end of the
		/// history. After each call CircBufLen is at most CircBufHi, and a run appends at most 258
		/// more bytes, so CircData must hold CircBufHi + 258 entries.
		/// </summary>
		bool DflWriteDataByte(ClsDfl dfl, byte data, ClsDflHuffTbl pHuffLit, ClsDflHuffTbl pHuffDist, byte[] InBuf, int InLen,
			ref int idx) {
			byte[] circdata;
			ushort[] circnext;

			circdata = dfl.CircData;
			circnext = dfl.CircNext;
			if (dfl.CircBufLen == 0) {
				DflWriteHuffCode(dfl, data, pHuffLit);
				circdata[0] = data;
				circnext[0] = 0xffff;
				dfl.FirstRun = 0xffff;
				dfl.RunLen = 0;
				dfl.CircBufLen = 1;
				return true;
				}

			ushort run;
			ushort nextnext;
			// Links every earlier position holding the same byte into one chain in ascending
			// order, with 0xffff as the terminator. Stale links are cleared first so no old chain
			// survives.
			if (dfl.RunLen == 0) {			//// run search
				ushort max;
				max = dfl.CircBufLen;
				dfl.FirstRun = 0xffff;
				nextnext = 0xffff;
				run = 0;
				for (int ww = 0; ww < max; ww++)
					circnext[ww] = 0xffff;	//clean up, mostly 

				for (run = 0; run < max; run++) {
					if (circdata[run] == data) {
						if (nextnext != 0xffff)
							circnext[nextnext] = run;
						if (dfl.FirstRun == 0xffff)
							dfl.FirstRun = run;
						nextnext = run;
						}
					}

				if (dfl.FirstRun != 0xffff)
					dfl.RunLen = 1;

				if (dfl.FirstRun == 0xffff) {
					DflWriteHuffCode(dfl, data, pHuffLit);
					circdata[dfl.CircBufLen] = data;
					circnext[dfl.CircBufLen] = 0xffff;
					dfl.CircBufLen = (ushort)(dfl.CircBufLen + 1);
					dfl.FirstRun = 0xffff;
					dfl.RunLen = 0;
					if ((dfl.CircBufLen > ((ushort)dfl.CircBufHi)))
						DflScrollCircBuf(dfl);
					}
				}
			else if (dfl.RunLen == 258) {
				if (!DflWriteRun(dfl, pHuffLit, pHuffDist))
                    {return false; }
				if (!DflWriteDataByte(dfl, data, pHuffLit, pHuffDist, InBuf, InLen, ref idx))
                    {return false; }
				}
			else {						//// extended run search
				ushort rl;
				ushort bestrun, fr, nextrun, pfr;
				int i;
				int maxextra;

				rl = dfl.RunLen;
				bestrun = 0xffff;
				fr = dfl.FirstRun;
				pfr = 0xffff;

				// Lookahead is only used after at least three consecutive extensions, and it is
				// capped at 11. It is also limited by the remaining input, by a tenth of the
				// history, and so the run stays under 258. For example, InitExtra 5 with a 40-byte
				// history gives 4 extra bytes, so the run grows by 5.
				maxextra = dfl.InitExtra;
				if (maxextra > 11) maxextra = 11;
				if (maxextra < 3) maxextra = 0;
				if (maxextra > 0) {
					if (idx + 1 + maxextra >= InLen)				// set to input
						maxextra = InLen - idx - 1;
					if (maxextra > (dfl.CircBufLen / 10))		// set to actual run of data;
						maxextra = dfl.CircBufLen / 10;
					if (rl + maxextra + 1 > 258)			// set to extended max
						maxextra = 258 - rl - 1;
					if (maxextra < 0)
						maxextra = 0;
				}

				// Keeps only candidates whose next history byte matches data and whose following
				// maxextra bytes match the upcoming input. Every visited link is cleared, and the
				// survivors are relinked in order, with bestrun as the new head.
				while(fr != 0xffff) {
					if (((fr + rl) < dfl.CircBufLen) && (circdata[fr + rl] == data)) {

						// is it really a run of the same data repeated
						for(i = 0; i < maxextra; i++) {
							if (circdata[fr + rl + 1 + i] != InBuf[idx + 1 + i])
								break;
							}
						if(i == maxextra) {
							if (pfr == 0xffff)
								bestrun = fr;
							else
								circnext[pfr] = fr;
							pfr = fr;
							}
						}
					nextrun = fr;
					fr = circnext[fr];
					circnext[nextrun] = 0xffff;
					}

				// The run takes this byte plus the lookahead bytes, and idx is advanced past them
				// for the caller. The growing InitExtra allows longer lookahead next time.
				if (bestrun != 0xffff) {
					dfl.RunLen = (ushort)(dfl.RunLen + 1);
					dfl.RunLen = (ushort)(dfl.RunLen + maxextra);
					idx = idx + maxextra;
					dfl.InitExtra++;
					//set this for next time
					dfl.FirstRun = bestrun;
					return true;
					}

				// Extended run search failed--put out what we found
				dfl.InitExtra = 0;
				if (!DflWriteRun(dfl, pHuffLit, pHuffDist))
                    {return false;}
				if (!DflWriteDataByte(dfl, data, pHuffLit, pHuffDist, InBuf, InLen, ref idx))
                    { return false; }
				}

			return true;
			}

		/// <summary>
		/// Indexes the table by symbol, which relies on the table being in symbol order.
		/// </summary>
		bool DflWriteHuffCode(ClsDfl dfl, ushort sym, ClsDflHuffTbl pHuff) {
            uint val;

            val = (uint)pHuff.pCode[sym];
            if (!DflPutBits(dfl, pHuff.pCodeLen[sym], val))
				return false;

			return true;
			}

		/// <summary>
		/// Runs shorter than 3 are sent as literals. Longer runs are sent as a length symbol and a
		/// distance code, each followed by extra bits holding the offset from its base. Length 20
		/// finds base 19 at entry 12, giving symbol 269 with 2 extra bits of value 1. Length 258
		/// finds no larger base, so the entry is 28, giving symbol 285 with no extra bits.
		/// </summary>
		bool DflWriteRun(ClsDfl dfl, ClsDflHuffTbl pHuffLit, ClsDflHuffTbl pHuffDist) {
			ushort n, idx;
			ushort len, from;
			ushort dist;
			byte[] data;
			ushort[] next;
			int[] lenval;
			int[] distval;
			ushort bits;
			ushort val;
			ushort to;

			data = dfl.CircData;
			next = dfl.CircNext;
			lenval = dfl.RunLenVal;
			distval = dfl.DistVal;
			from = dfl.FirstRun;
			len = dfl.RunLen;

			if (len < 3) {
				for (n = 0; n < dfl.RunLen; n++) {
					byte thisChar = data[from + n];
					DflWriteHuffCode(dfl, thisChar, pHuffLit);
					}
				}
			else {
				for (n = 1; n < 29; n++){
					if (lenval[n] > len)
						break;
					}
				n--;

				val = (ushort)(n + 257);
				DflWriteHuffCode(dfl, val, pHuffLit);
				bits = (ushort)dfl.RunLenBits[n];
				val = (ushort)(len - (ushort)dfl.RunLenVal[n]);
				if (bits > 0) 
					if (!DflPutBits(dfl, bits, val))
							{ return false; }

				// The distance counts back from the end of the history, so a run starting 100
				// bytes back finds base 97 at code 13, with 5 extra bits of value 3.
				dist = (ushort)( dfl.CircBufLen - from );

				for (n = 1; n < 30; n++) {
					if (distval[n] > dist)
						break;
					}
				n--;

				val = n;
				DflWriteHuffCode(dfl, val, pHuffDist);
				bits = (ushort)dfl.DistBits[n];
				val = (ushort)(dist - (ushort)dfl.DistVal[n]);
				if (bits > 0) 
					if (!DflPutBits(dfl, bits, val))
							{ return false; }
				}

			// we're putting some stuff back into the circ buffer
			to = dfl.CircBufLen;
			// Copies forward one byte at a time, so a run that reaches past the old end rereads
			// bytes it has just appended, as an overlapping copy needs.
			for(n = 0; n < len; n ++) {
				data[to] = data[from + n];
				to ++;
				}
			dfl.CircBufLen = to;
			dfl.RunLen = 0;
			if ((dfl.CircBufLen > ((ushort)dfl.CircBufHi)))
				DflScrollCircBuf(dfl);

			return true;
			}

		/// <summary>
		/// Reverses the byte order, so 0x11223344 becomes 0x44332211. DflPutDWord then emits the
		/// high byte of the swapped value first, and DflAddChecksum emits it last.
		/// </summary>
		uint DflXlateDWord(uint val) {
			uint byte1 = val >> 24;
			uint byte2 = (val >> 16) & 0xff;
			uint byte3 = (val >> 8) & 0xff;
			uint byte4 = val & 0xff;
			return (byte4 << 24) + (byte3 << 16) + (byte2 << 8) + byte1;
			}

		/// <summary>
		/// The DeflateStream is opened with leaveOpen true so the MemoryStream can still be read
		/// after Close flushes the final block. The result is the two header bytes, the compressed
		/// bytes, and then 4 checksum bytes, and pOutLen holds their total. Any exception makes the
		/// method return null.
		/// </summary>
		internal byte[] SsDeflate(byte[] InBuf, int InLen, out int pOutLen, bool HiComp) {
			ClsDfl pDfl = new ClsDfl();

			byte[] buf = null;
			bool Success = true;
			byte[] outBuf = null;
			pOutLen = 0;

			int i;

			try {
				System.IO.MemoryStream ms = new MemoryStream();
				DeflateStream ds = new System.IO.Compression.DeflateStream(ms, CompressionMode.Compress, true);
				ds.Write(InBuf, 0, InLen);
				ds.Flush();
				ds.Close();
				pOutLen = (int)ms.Length + 2 + 4;
				buf = new byte[pOutLen];
				buf[0] = 0x58; buf[1] = 0x85;
				ms.Position = 0;
				ms.Read(buf, 2, pOutLen - 2 - 4);
				ms.Close();

				#region "Checksums"
				pDfl.Checksum = 1;					// when add checksum = 1
				for (i = 0; i < InLen; i++)
					DflUpdateChecksum(pDfl, InBuf[i]);

				// The checksum is written most significant byte first. For example, 0x11223344 is
				// stored as 11 22 33 44.
				DflAddChecksum(pDfl, pDfl.Checksum, buf, pOutLen - 4);
				#endregion

				outBuf = buf;
			}
			catch (Exception) {
			}
			return outBuf;
			}

		/// <summary>
		/// Keeps only the low byte of each char, compresses, and returns each output byte as one
		/// char, with pOutLen set by the byte overload.
		/// </summary>
		internal char[] SsDeflate(char[] InBuf, int InLen, out int pOutLen, bool HiComp) {			
			byte[] tInBuf = new byte[InLen + 1];
			int n;
			for(n = 0; n<InLen;n++) {
				tInBuf[n] = (byte)InBuf[n];
				}
			byte[] tOutBuf = SsDeflate(tInBuf, InLen, out pOutLen, HiComp);

			char[] outBuf = new char[pOutLen];
			for (n = 0; n < pOutLen; n++) {
				outBuf[n] = (char)tOutBuf[n];
				}
			return outBuf;
			}
//--------------------------------------------------------------------------
		internal int ErrorCode;

		internal string MsgDesc;

		public const int DFLERR_OUT_OF_MEM = -1;
		public const int DFLERR_ERR_FILE_WRITE = -2;

		internal const int DFL_MAX_WIDTH = 1000;
		/// <summary>
		/// The deflate maximum match length, the same as the literal 258 limit used in
		/// DflWriteDataByte.
		/// </summary>
		internal const int MAX_RUN_LEN = 258;
		#region ClsDfl definitions
		/// <summary>
		/// Holds all encoder state shared by the Dfl methods for one compression.
		/// </summary>
		private class ClsDfl {
			/* Input/Output and ypes */
			internal byte[] buf;
			internal int    BufIndex;
			internal int    BufLen;

			internal uint	Checksum;

			internal int	ChunkSize;

			internal int	FilePos;

			/// <summary>
			/// Counts consecutive run extensions. DflWriteDataByte turns it into the lookahead
			/// length and resets it when an extension fails.
			/// </summary>
			internal int	InitExtra;

			internal byte[] CircData = null;
			internal ushort CircBufLen;
			/// <summary>
			/// The history is trimmed to CircBufLo bytes whenever its length exceeds CircBufHi.
			/// </summary>
			internal int CircBufHi = 300;
			internal int CircBufLo = 150;
			internal byte CurChar;
			internal int DataBitPos;
			/// <summary>
			/// Start of the current candidate chain in CircNext, with 0xffff meaning none.
			/// </summary>
			internal ushort FirstRun;
			internal ushort[] CircNext = null;

			internal bool input = false;
			internal System.IO.StreamWriter oFile = null;

			/// <summary>
			/// Length of the match found but not yet written. Zero means no run is pending.
			/// </summary>
			internal ushort RunLen;
			internal int TextIndex;

			/// <summary>
			/// Output buffer for oFile, flushed by DflPutByte at 1000 bytes.
			/// </summary>
			internal byte[] text = new byte[1001];
			internal byte[] stack = new byte[1001];

			internal uint[] CrcTable = new uint[256];

			/// <summary>
			/// Of these 35 slots, 29 are filled for lengths and 30 for distances by DflInitVars.
			/// </summary>
			internal int[] RunLenBits = new int[35];
			internal int[] RunLenVal = new int[35];
			internal int[] DistBits = new int[35];
			internal int[] DistVal = new int[35];
		}
		#endregion

		private class ClsDflHuffTbl {
			internal int count;        
			internal int[] pSymbol;    
			internal int[] pCode;      
			internal int[] pCodeLen;   
			/// <summary>
			/// Index of the first entry with a nonzero code length, set only after the decode-order
			/// sort.
			/// </summary>
			internal int FirstCode;    
		}

	}
}
