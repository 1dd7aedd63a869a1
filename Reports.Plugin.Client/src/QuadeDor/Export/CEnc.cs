/*
 * Derives password strings and encryption keys for an output document and encrypts byte strings in
 * place, using a self-contained MD5 (MdBegin, MdPass, MdEnd, MdTransform), an RC4 routine, and the
 * Windows CryptoAPI for AES-128. SetPasswordStrings first builds e.OwnerString from the passwords.
 * It then calls GetUserStr, which uses MakeEncKey to derive e.EncKey from that owner string, the
 * permission flags and e.FileId, so e.FileId should already hold what SetFileId writes.
 * EncryptString later hashes e.EncKey with an object and revision number into a per-object key and
 * picks AES or RC4 by e.DoAes. Every hash uses a fresh ClsMd5 state from MdBegin, fed one byte at
 * a time and read out by MdEnd.
 */
namespace QuadeDor.Export {
    using System;
    using System.Resources;
    using System.Windows.Forms;
    using QuadeDor;
    using QuadeDor.Export;

    internal class CEnc : COp {

        #region COp members

        /// <summary>
        /// Fills the 32-byte PaddingStr table and clears MsgDesc so it starts empty.
        /// </summary>
        internal CEnc(ImPdfGenerator Pdn) : base(Pdn) {
            //------------------------
            PaddingStr = new byte[]
                {
                0x28, 0xBF, 0x4E, 0x5E, 0x4E, 0x75, 0x8A, 0x41,
	            0x64, 0x00, 0x4E, 0x56, 0xFF, 0xFA, 0x01, 0x08,
	            0x2E, 0x2E, 0x00, 0xB6, 0xD0, 0x68, 0x3E, 0x80,
	            0x2F, 0x0C, 0xA9, 0xFE, 0x64, 0x53, 0x69, 0x7A
                };

            MsgDesc = "";
        }

        #endregion COp members

        #region CEnc members

        #region >>> FIELDS

        private byte[] PaddingStr;
        /// <summary>
        /// ErrorCode and MsgDesc hold the last code and text passed to EncError.
        /// </summary>
        internal int    ErrorCode;
        internal string MsgDesc;

        #endregion FIELDS

        #region >>> METHODS

        /// <summary>
        /// Encrypts text[0..TextLen) with AES-128 through the CryptoAPI, then writes the key's
        /// 16-byte IV followed by the ciphertext back into text, adds 16 to TextLen and returns
        /// true. The caller's buffer must hold the padded ciphertext plus 16 more bytes, which is
        /// what AesLen gives. For example, TextLen 20 pads to 32 bytes of ciphertext, so text ends
        /// as 48 bytes. If any step fails, text is not overwritten and the result is false.
        /// </summary>
        internal bool AES(byte[] text, ref int TextLen, byte[] key, int KeyLen) {
            //------------
            const int MyAesKeyBytes = 16;

            bool      res = false;
            int       dwd = MyAesKeyBytes;
            IntPtr    hCryptContext = IntPtr.Zero, hKey = IntPtr.Zero;

            // Builds a plaintext key blob for an AES-128 key from the first KeyLen bytes of key,
            // for CryptImportKey below.
            StrKeyData keyData2 = default(StrKeyData);
            keyData2.pkInfo.bType     = PLAINTEXTKEYBLOB;     // blob type
            keyData2.pkInfo.bVersion  = CUR_BLOB_VERSION;     // blob version
            keyData2.pkInfo.reserved  = 0;                    // must be zero
            keyData2.pkInfo.aiKeyAlg  = CALG_AES_128;         // key algorithm
            keyData2.len              = KeyLen;
            keyData2.KeyBytes         = key;

            // Tries an ephemeral verify-only context first. Only when that fails with
            // NTE_BAD_KEYSET does it retry with the named container, and a zero handle still
            // counts as failure.
            if ((Win32.CryptAcquireContext(out hCryptContext, IntPtr.Zero, IntPtr.Zero, PROV_RSA_AES, CRYPT_VERIFYCONTEXT)
                    || (NTE_BAD_KEYSET == Win32.GetLastError()
                        && Win32.CryptAcquireContext(out hCryptContext, "tempcontainer", IntPtr.Zero, PROV_RSA_AES, 0xF0000008u)
                    ))
                && hCryptContext != IntPtr.Zero
                ) {
                #region import new key and set its parameters

                // On import failure the error is logged and the method falls through to cleanup
                // with res still false.
                if (!Win32.CryptImportKey(hCryptContext, ref keyData2, 28, IntPtr.Zero, 0, out hKey)) {
                    e.OurPrintf("key retrieval error: ", hex((int)Win32.GetLastError()));
                }
                else if (hKey != IntPtr.Zero) {
                    dwd = MyAesKeyBytes;
                    byte[] IV = new byte[MyAesKeyBytes];
                    // Reads the IV the key will use so it can be stored in front of the
                    // ciphertext. If this fails, nothing is encrypted.
                    if (Win32.CryptGetKeyParam(hKey, KP_IV, IV, ref dwd, 0)) {

                        #endregion import new key and set its parameters

                        #region encrypt str

                        // Encrypts a copy so the caller's text stays intact until encryption
                        // succeeds and the IV can be placed in front. The 16 extra bytes leave
                        // room for the final padding block.
                        var bEncryptedText = new byte[TextLen + 16 + 1];
                        Array.Copy(text, 0, bEncryptedText, 0, TextLen);
                        // Final = true adds block padding, and TextLen comes back as the
                        // ciphertext length: 20 becomes 32, and 32 becomes 48 because an aligned
                        // input still gets a full padding block.
                        if (!Win32.CryptEncrypt(hKey, IntPtr.Zero, true, 0, bEncryptedText, ref TextLen, TextLen + 16)) {
                            e.OurPrintf("key retrieval error: ", hex((int)Win32.GetLastError()));
                        }

                        #endregion encrypt str

                        #region copy iv + (encrypted)data to str and exit

                        else {
                            // The output layout is the IV in bytes 0 to 15, then the ciphertext,
                            // so the total length grows by 16.
                            Array.Copy(IV, 0, text, 0, 16);
                            Array.Copy(bEncryptedText, 0, text, 16, TextLen);
                            TextLen = TextLen + 16;
                            res     = true;
                        }

                        #endregion copy iv + (encrypted)data to str and exit
                    }
                }
            }

            // Cleanup runs on every path. The key is destroyed before the context that owns it is
            // released.
            if (hKey != IntPtr.Zero) {
                Win32.CryptDestroyKey(hKey);
            }
            if (hCryptContext != IntPtr.Zero) {
                Win32.CryptReleaseContext(hCryptContext, 0);
            }
            return res;
        }

        /// <summary>
        /// Predicts the length AES produces for len bytes: the IV plus the padded ciphertext. With
        /// AES off the length is unchanged. For example, len 20 gives n = 1 and 48 bytes; len 32
        /// gives n = 2 and 64 bytes.
        /// </summary>
        internal int AesLen(int len) {
            if (!e.DoAes) return len;

            int n = len / 16;
            return (n + 2) * 16;
        }

        /// <summary>
        /// Records the code and text, shows the text in a message box and always returns false, so
        /// a caller can return its result directly as a failure.
        /// </summary>
        private bool EncError(int msg, string desc) {
            ErrorCode  = msg;
            MsgDesc    = desc;
            MessageBox.Show(MsgDesc, "", MessageBoxButtons.OK);
            return false;
        }

        /// <summary>
        /// Derives a per-object key by taking MD5 over the first e.EncKeyLen bytes of e.EncKey, the
        /// low three bytes of obj and the low two of rev (least significant first), plus the four
        /// salt bytes when AES is on. It then encrypts str in place. For example, obj 0x012345
        /// feeds 0x45, 0x23, 0x01. With AES, str must have room for the growth given by AesLen, and
        /// StrLen is updated.
        /// </summary>
        internal void EncryptString(byte[] str, ref int StrLen, int obj, uint rev) {
            //--------------
            var key = new byte[16];
            int i;

            ClsMd5 md = MdBegin();
            // e.EncKey is written by MakeEncKey when SetPasswordStrings runs, so this must come
            // after that call.
            for (i = 0; i < e.EncKeyLen; i++) {
                MdPass(md, e.EncKey[i]);
            }

            // object specific
            MdPass(md, (byte)(obj & 0xFF));
            MdPass(md, (byte)((obj >> 8) & 0xFF));
            MdPass(md, (byte)((obj >> 16) & 0xFF));

            MdPass(md, (byte)(rev & 0xFF));
            MdPass(md, (byte)((rev >> 8) & 0xFF));

            // 128-bit encryption only
            if (e.DoAes) {
                // sAlT
                MdPass(md, (byte)('s'));
                MdPass(md, (byte)('A'));
                MdPass(md, (byte)('l'));
                MdPass(md, (byte)('T'));
            }

            MdEnd(md, key);

            // RC4 uses 16 bytes of the digest when e.EncKeyLen is at least 16, and 10 bytes
            // otherwise.
            if (e.DoAes) AES(str, ref StrLen, key, e.EncKeyLen);
            else         RC4(str, StrLen, key, e.EncKeyLen >= 16 ? 16 : 10);
        }

        /// <summary>
        /// Keeps only the low 8 bits of each char in a byte buffer with 32 spare bytes for AES
        /// growth, encrypts it, then copies StrLen bytes back. StrLen may have grown, so str itself
        /// must be long enough for the encrypted length.
        /// </summary>
        internal void EncryptString(char[] str, ref int StrLen, int obj, uint rev) {
            //--------------

            // Encryption uses byte arrays
            int i;
            var bstr = new byte[StrLen + 32];
            for (i = 0; i < StrLen; i++)
                bstr[i] = (byte)str[i];
            EncryptString(bstr, ref StrLen, obj, rev);

            for (i = 0; i < StrLen; i++)
                str[i] = (char)bstr[i];
        }

        /// <summary>
        /// F1 to F4 are the four MD5 round functions. F1 picks bits of y where x is 1 and bits of z
        /// where x is 0.
        /// </summary>
        internal uint F1(uint x, uint y, uint z) {
            //--------------
            return z ^ (x & (y ^ z));
        }

        /// <summary>
        /// Reuses F1 with its arguments rotated: bits of x where z is 1 and bits of y where z is 0.
        /// </summary>
        internal uint F2(uint x, uint y, uint z) {
            //--------------
            return F1(z, x, y);
        }

        internal uint F3(uint x, uint y, uint z) {
            //--------------
            return x ^ y ^ z;
        }

        internal uint F4(uint x, uint y, uint z) {
            //--------------
            return y ^ (x | ~z);
        }

        /// <summary>
        /// Builds the 32-byte owner string in OwnStr. An empty owner password falls back to the
        /// user password. Each password is cut to 32 chars (low byte each) and filled out from
        /// PaddingStr[0]; for "abc" that gives 3 bytes plus PaddingStr[0..28]. MD5 of the padded
        /// owner password, rehashed 50 more times when KeyLen is at least 16, is the RC4 key used
        /// on the padded user password. KeyLen must not exceed 16, since own and user are 16 bytes.
        /// </summary>
        internal void GetOwnerStr(String OwnPass, String UserPass, byte[] OwnStr, bool aes, int KeyLen) {
            //--------------
            var key = new byte[50];
            var own   = new byte[16];
            var user  = new byte[16];

            int i, n;
            if (OwnPass.Length == 0)
                OwnPass = UserPass;
            for (i = 0; i < OwnPass.Length && i < 32; i++)
                key[i] = (byte)OwnPass[i];
            n = i;
            for (i = n; i < 32; i++)
                key[i] = PaddingStr[i - n];

            ClsMd5 md = MdBegin();
            for (i = 0; i < 32; i++) {
                MdPass(md, key[i]);
            }
            MdEnd(md, own);

            // The extra rounds rehash all 16 digest bytes each time, regardless of KeyLen.
            if (KeyLen >= 16) {
                // do 50 more times
                int k, j;
                for (j = 0; j < 50; j++) {
                    md = MdBegin();
                    for (k = 0; k < 16; k++) {
                        MdPass(md, own[k]);
                    }
                    MdEnd(md, own);
                }
            }

            for (i = 0; i < UserPass.Length && i < 32; i++)
                key[i] = (byte)UserPass[i];
            n = i;
            for (i = n; i < 32; i++)
                key[i] = PaddingStr[i - n];

            RC4(key, 32, own, KeyLen);

            // Applies 19 more RC4 passes, each keyed by own with every byte XORed with the pass
            // number 1 to 19.
            if (KeyLen >= 16) {
                int j;
                for (i = 0; i < 19; i++) {
                    for (j = 0; j < KeyLen; j++) {
                        user[j] = (byte)(own[j] ^ ((byte)(i + 1)));
                    }

                    RC4(key, 32, user, KeyLen);
                }
            }

            for (i = 0; i < 32; i++)
                OwnStr[i] = key[i];
        }

        /// <summary>
        /// Calls MakeEncKey to fill key, then builds the 32-byte UserStr. When KeyLen is at least
        /// 16: MD5 of PaddingStr and id, RC4 with key, then 19 passes keyed by key XOR 1 to 19,
        /// with bytes 16 to 31 zeroed. Otherwise it is PaddingStr encrypted with key over all 32
        /// bytes. UserStr must hold at least 32 bytes.
        /// </summary>
        internal void GetUserStr(string UserPass, uint PermVal, byte[] OwnStr, byte[] id, int IdLen, byte[] UserStr, byte[] key, bool aes, int KeyLen) {
            //--------------
            int i;

            MakeEncKey(UserPass, PermVal, OwnStr, id, IdLen, key, aes, KeyLen);
            if (KeyLen >= 16) {
                int j;

                var key2 = new byte[16];
                ClsMd5 md = MdBegin();
                for (i = 0; i < 32; i++) {
                    MdPass(md, PaddingStr[i]);
                }
                for (i = 0; i < IdLen; i++) {
                    MdPass(md, id[i]);
                }
                MdEnd(md, UserStr);

                RC4(UserStr, 16, key, KeyLen);

                for (i = 0; i < 19; i++) {
                    for (j = 0; j < KeyLen; j++) {
                        key2[j] = (byte)(key[j] ^ ((byte)(i + 1)));
                    }

                    RC4(UserStr, 16, key2, KeyLen);
                }

                for (i = 16; i < 32; i++) {
                    UserStr[i] = 0;
                }
            }
            else {
                for (i = 0; i < 32; i++) {
                    UserStr[i] = PaddingStr[i];
                }

                RC4(UserStr, 32, key, KeyLen);
            }
        }

        /// <summary>
        /// Writes KeyLen bytes of key from MD5 over the 32-byte padded password, 32 bytes of
        /// OwnStr, PermVal as four bytes least significant first, and IdLen bytes of id. For
        /// example, PermVal 0xFFFFF0C4 feeds C4 F0 FF FF. When KeyLen is at least 16, the first
        /// KeyLen digest bytes are rehashed 50 times.
        /// </summary>
        internal void MakeEncKey(String password, uint PermVal, byte[] OwnStr, byte[] id, int IdLen, byte[] key, bool aes, int KeyLen) {
            var pass = new byte[50];
            var digest = new byte[16];

            int i, n;
            for (i = 0; i < password.Length && i < 32; i++)
                pass[i] = (byte)password[i];
            n = i;
            for (i = n; i < 32; i++)
                pass[i] = PaddingStr[i - n];

            ClsMd5 md = MdBegin();
            for (i = 0; i < 32; i++) {
                MdPass(md, pass[i]);
            }
            for (i = 0; i < 32; i++) {
                MdPass(md, OwnStr[i]);
            }
            MdPass(md, (byte)(PermVal & 0xFF));
            MdPass(md, (byte)((PermVal >> 8) & 0xFF));
            MdPass(md, (byte)((PermVal >> 16) & 0xFF));
            MdPass(md, (byte)((PermVal >> 24) & 0xFF));

            for (i = 0; i < IdLen; i++) {
                MdPass(md, id[i]);
            }
            MdEnd(md, digest);

            if (KeyLen >= 16) {
                int j;
                for (i = 0; i < 50; i++) {
                    md = MdBegin();
                    for (j = 0; j < KeyLen; j++) {
                        MdPass(md, digest[j]);
                    }
                    MdEnd(md, digest);
                }
            }

            for (i = 0; i < KeyLen; i++) {
                key[i] = digest[i];
            }
        }

        /// <summary>
        /// Each MD5STEP computes w = rotl(w + f(x,y,z) + data, s) + x, where the caller has already
        /// added the round constant into data. Shifts here range from 4 to 23, so 32 - s is always
        /// a valid shift.
        /// </summary>
        internal void MD5STEP1(ref uint w, uint x, uint y, uint z, uint data, uint s) {
            w = w + F1(x, y, z) + data;
            unchecked {
                w = (w << (int)s) | (w >> (32 - (int)s));
            }
            w = w + x;
        }
        internal void MD5STEP2(ref uint w, uint x, uint y, uint z, uint data, uint s) {
            w = w + F2(x, y, z) + data;
            unchecked {
                w = (w << (int)s) | (w >> (32 - (int)s));
            }
            w = w + x;
        }
        internal void MD5STEP3(ref uint w, uint x, uint y, uint z, uint data, uint s) {
            w = w + F3(x, y, z) + data;
            unchecked {
                w = (w << (int)s) | (w >> (32 - (int)s));
            }
            w = w + x;
        }
        internal void MD5STEP4(ref uint w, uint x, uint y, uint z, uint data, uint s) {
            w = w + F4(x, y, z) + data;
            unchecked {
                w = (w << (int)s) | (w >> (32 - (int)s));
            }
            w = w + x;
        }

        /// <summary>
        /// Returns a fresh MD5 state with the standard initial chaining values, a zero bit count
        /// and an empty block. A state is consumed by MdEnd and is not reused.
        /// </summary>
        internal ClsMd5 MdBegin() {
            var md = new ClsMd5();
            md.buf[0] = 0x67452301;
            md.buf[1] = 0xefcdab89;
            md.buf[2] = 0x98badcfe;
            md.buf[3] = 0x10325476;

            md.count[0] = 0;
            md.count[1] = 0;

            for (int i = 0; i < 16; i++) {
                md.data[i] = 0;
            }

            md.pos = 0;
            return md;
        }

        /// <summary>
        /// Finishes the hash. It saves the bit count first, because padding bytes also go through
        /// MdPass and raise it. It then appends 0x80 and zeros until the block holds 56 bytes, adds
        /// the saved count as 8 bytes, and writes buf into hash[0..15], least significant byte
        /// first. A 32-byte input pads from position 33 to 56 and finishes in one block. From
        /// position 60, the zeros fill the block, it is transformed, and padding restarts at
        /// position 0.
        /// </summary>
        private void MdEnd(ClsMd5 md, byte[] hash) {
            int i;
            var count = new uint[2];

            for (i = 0; i < 2; i++) {
                count[i] = md.count[i];
            }
            MdPass(md, 0x80);
            while (md.pos != 56) {
                MdPass(md, 0);
            }

            for (i = 0; i < 2; i++) {
                MdPass(md, (byte)(count[i]       & 0xFF));
                MdPass(md, (byte)(count[i] >>  8 & 0xFF));
                MdPass(md, (byte)(count[i] >> 16 & 0xFF));
                MdPass(md, (byte)(count[i] >> 24 & 0xFF));
            }

            for (i = 0; i < 4; i++) {
                hash[4 * i]     = (byte)(md.buf[i] & 0xFF);
                hash[4 * i + 1] = (byte)(md.buf[i] >> 8 & 0xFF);
                hash[4 * i + 2] = (byte)(md.buf[i] >> 16 & 0xFF);
                hash[4 * i + 3] = (byte)(md.buf[i] >> 24 & 0xFF);
            }
        }

        /// <summary>
        /// Places the byte into data word pos/4 at bit offset (pos % 4) * 8. For example, pos 5
        /// goes to word 1 at shift 8. The block must be cleared after each transform, because later
        /// bytes are ORed in rather than assigned.
        /// </summary>
        private void MdPass(ClsMd5 md, byte chr) {
            md.data[md.pos / 4] |= ((uint)(chr)) << ((md.pos % 4) * 8);
            md.pos++;

            if (md.pos >= 64) {
                MdTransform(md.buf, md.data);

                md.pos = 0;
                for (int i = 0; i < 16; i++) {
                    md.data[i] = 0;
                }
            }

            // count holds a 64-bit bit count in two words. A smaller low word after adding 8 means
            // it wrapped, so the carry goes into count[1].
            uint tmp = md.count[0];
            md.count[0] += 8;
            if (tmp > md.count[0]) {
                md.count[1]++;
            }
        }

        /// <summary>
        /// Compresses one 64-byte block: four rounds of 16 steps, each using one of F1 to F4, a
        /// message word, a constant and a shift. The results are then added into the chaining
        /// values.
        /// </summary>
        private void MdTransform(uint[] buf, uint[] data) {
            uint  a, b, c, d;

            a = buf[0];
            b = buf[1];
            c = buf[2];
            d = buf[3];

            MD5STEP1(ref a, b, c, d, data[0] + 0xd76aa478, 7);
            MD5STEP1(ref d, a, b, c, data[1] + 0xe8c7b756, 12);
            MD5STEP1(ref c, d, a, b, data[2] + 0x242070db, 17);
            MD5STEP1(ref b, c, d, a, data[3] + 0xc1bdceee, 22);

            MD5STEP1(ref a, b, c, d, data[4] + 0xf57c0faf, 7);
            MD5STEP1(ref d, a, b, c, data[5] + 0x4787c62a, 12);
            MD5STEP1(ref c, d, a, b, data[6] + 0xa8304613, 17);
            MD5STEP1(ref b, c, d, a, data[7] + 0xfd469501, 22);

            MD5STEP1(ref a, b, c, d, data[8] + 0x698098d8, 7);
            MD5STEP1(ref d, a, b, c, data[9] + 0x8b44f7af, 12);
            MD5STEP1(ref c, d, a, b, data[10] + 0xffff5bb1, 17);
            MD5STEP1(ref b, c, d, a, data[11] + 0x895cd7be, 22);

            MD5STEP1(ref a, b, c, d, data[12] + 0x6b901122, 7);
            MD5STEP1(ref d, a, b, c, data[13] + 0xfd987193, 12);
            MD5STEP1(ref c, d, a, b, data[14] + 0xa679438e, 17);
            MD5STEP1(ref b, c, d, a, data[15] + 0x49b40821, 22);

            MD5STEP2(ref a, b, c, d, data[1] + 0xf61e2562, 5);
            MD5STEP2(ref d, a, b, c, data[6] + 0xc040b340, 9);
            MD5STEP2(ref c, d, a, b, data[11] + 0x265e5a51, 14);
            MD5STEP2(ref b, c, d, a, data[0] + 0xe9b6c7aa, 20);

            MD5STEP2(ref a, b, c, d, data[5] + 0xd62f105d, 5);
            MD5STEP2(ref d, a, b, c, data[10] + 0x02441453, 9);
            MD5STEP2(ref c, d, a, b, data[15] + 0xd8a1e681, 14);
            MD5STEP2(ref b, c, d, a, data[4] + 0xe7d3fbc8, 20);

            MD5STEP2(ref a, b, c, d, data[9] + 0x21e1cde6, 5);
            MD5STEP2(ref d, a, b, c, data[14] + 0xc33707d6, 9);
            MD5STEP2(ref c, d, a, b, data[3] + 0xf4d50d87, 14);
            MD5STEP2(ref b, c, d, a, data[8] + 0x455a14ed, 20);

            MD5STEP2(ref a, b, c, d, data[13] + 0xa9e3e905, 5);
            MD5STEP2(ref d, a, b, c, data[2] + 0xfcefa3f8, 9);
            MD5STEP2(ref c, d, a, b, data[7] + 0x676f02d9, 14);
            MD5STEP2(ref b, c, d, a, data[12] + 0x8d2a4c8a, 20);

            MD5STEP3(ref a, b, c, d, data[5] + 0xfffa3942, 4);
            MD5STEP3(ref d, a, b, c, data[8] + 0x8771f681, 11);
            MD5STEP3(ref c, d, a, b, data[11] + 0x6d9d6122, 16);
            MD5STEP3(ref b, c, d, a, data[14] + 0xfde5380c, 23);

            MD5STEP3(ref a, b, c, d, data[1] + 0xa4beea44, 4);
            MD5STEP3(ref d, a, b, c, data[4] + 0x4bdecfa9, 11);
            MD5STEP3(ref c, d, a, b, data[7] + 0xf6bb4b60, 16);
            MD5STEP3(ref b, c, d, a, data[10] + 0xbebfbc70, 23);

            MD5STEP3(ref a, b, c, d, data[13] + 0x289b7ec6, 4);
            MD5STEP3(ref d, a, b, c, data[0] + 0xeaa127fa, 11);
            MD5STEP3(ref c, d, a, b, data[3] + 0xd4ef3085, 16);
            MD5STEP3(ref b, c, d, a, data[6] + 0x04881d05, 23);

            MD5STEP3(ref a, b, c, d, data[9] + 0xd9d4d039, 4);
            MD5STEP3(ref d, a, b, c, data[12] + 0xe6db99e5, 11);
            MD5STEP3(ref c, d, a, b, data[15] + 0x1fa27cf8, 16);
            MD5STEP3(ref b, c, d, a, data[2] + 0xc4ac5665, 23);

            MD5STEP4(ref a, b, c, d, data[0] + 0xf4292244, 6);
            MD5STEP4(ref d, a, b, c, data[7] + 0x432aff97, 10);
            MD5STEP4(ref c, d, a, b, data[14] + 0xab9423a7, 15);
            MD5STEP4(ref b, c, d, a, data[5] + 0xfc93a039, 21);

            MD5STEP4(ref a, b, c, d, data[12] + 0x655b59c3, 6);
            MD5STEP4(ref d, a, b, c, data[3] + 0x8f0ccc92, 10);
            MD5STEP4(ref c, d, a, b, data[10] + 0xffeff47d, 15);
            MD5STEP4(ref b, c, d, a, data[1] + 0x85845dd1, 21);

            MD5STEP4(ref a, b, c, d, data[8] + 0x6fa87e4f, 6);
            MD5STEP4(ref d, a, b, c, data[15] + 0xfe2ce6e0, 10);
            MD5STEP4(ref c, d, a, b, data[6] + 0xa3014314, 15);
            MD5STEP4(ref b, c, d, a, data[13] + 0x4e0811a1, 21);

            MD5STEP4(ref a, b, c, d, data[4] + 0xf7537e82, 6);
            MD5STEP4(ref d, a, b, c, data[11] + 0xbd3af235, 10);
            MD5STEP4(ref c, d, a, b, data[2] + 0x2ad7d2bb, 15);
            MD5STEP4(ref b, c, d, a, data[9] + 0xeb86d391, 21);

            buf[0] += a;
            buf[1] += b;
            buf[2] += c;
            buf[3] += d;
        }

        /// <summary>
        /// Runs the RC4 key schedule over a 256-entry table keyed by key[i % KeyLen], then XORs the
        /// keystream into text[0..TextLen). Applying it twice with the same key restores the input.
        /// KeyLen must be at least 1 and within key. TextLen 0 leaves text unchanged.
        /// </summary>
        internal void RC4(byte[] text, int TextLen, byte[] key, int KeyLen) {
            //--------------
            int i, j, k;
            var S = new int[256];
            for (i = 0; i < 256; i++) {
                S[i] = i;
            }
            
            int X = 0;
            for (i = 0; i < 256; i++) {
                X = (X + S[i] + key[i % KeyLen]) % 256;
                k = S[i];
                S[i] = S[X];
                S[X] = k;
            }

            int t;
            X = j = 0;
            for (i = 0; i < TextLen; i++) {
                X = (X + 1) % 256;
                j = (j + S[X]) % 256;
                k = S[j];
                S[j] = S[X];
                S[X] = k;
                t = S[(S[X] + S[j]) % 256];
                text[i] = (byte)(text[i] ^ t);
            }
        }

        /// <summary>
        /// e.FileId receives the 16-byte MD5 of the low byte of each char of e.OutFile. It must
        /// hold at least 16 bytes.
        /// </summary>
        internal void SetFileId() {
            ClsMd5 md = MdBegin();
            for (int i = 0; i < e.OutFile.Length; i++) {
                MdPass(md, (byte)e.OutFile[i]);
            }
            MdEnd(md, e.FileId);
        }

        /// <summary>
        /// Builds the owner string first because GetUserStr hashes it. The id length 16 matches the
        /// digest SetFileId stores in e.FileId.
        /// </summary>
        internal void SetPasswordStrings(string OwnPass, string UserPass) {
            GetOwnerStr(OwnPass, UserPass, e.OwnerString, e.DoAes, e.EncKeyLen);
            GetUserStr(UserPass, e.PermFlagsOrg, e.OwnerString, e.FileId, 16, e.UserString, e.EncKey, e.DoAes, e.EncKeyLen);
        }

        #endregion METHODS

        #region >>> INTERNAL CLASS ClsMd5

        /// <summary>
        /// Running MD5 state. pos counts the bytes in the current block (0 to 63), buf holds the
        /// four chaining values, count is the bit count as low and high words, and data holds the
        /// block as 16 little-endian words.
        /// </summary>
        internal class ClsMd5 {
            //---------
            internal int pos;
            internal uint[] buf = new uint[4];
            internal uint[] count = new uint[2];
            internal uint[] data = new uint[16];
        }

        #endregion INTERNAL CLASS ClsMd5

        #endregion CEnc members

    }
}
