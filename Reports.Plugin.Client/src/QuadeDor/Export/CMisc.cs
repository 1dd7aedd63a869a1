/*
 * Collects small helpers. It formats floats to decimal text, parses numbers with an out flag for
 * failure, and measures file length. It reports errors through e.LastError with either a dialog or
 * stored text, and sets bits in e.PdcFlags. Debug text goes either to a fixed log file or into the
 * first child window of a "DBWin" window, and the three public print methods share one static
 * writer that chooses between these outputs.
 */
namespace QuadeDor.Export {
    using System;
    using System.IO;
    using System.Windows.Forms;

    internal class CMisc : COp {

        internal CMisc(ImPdfGenerator Pdn) : base(Pdn) {
        }

        /// <summary>
        /// CheckEval and DrawEval both return true whatever they are passed.
        /// </summary>
        internal bool CheckEval(bool KeyProvided, string key) {
            //---------------
            return true;
        }

        internal bool DrawEval() {
            return true;
        }

        internal string FloatToStr(float nbr) {
            return FloatToStr(nbr, 5);
        }

        /// <summary>
        /// Writes an optional minus sign and the integer part, then the fraction scaled by 10^dec,
        /// rounded half up and left-padded with zeros to dec digits. Rounding can carry into the
        /// integer part, and a zero integer part is left out. For example, 1.5 with dec 2 gives
        /// "1.50", 0.25 with dec 5 gives ".25000", and 0.999999 with dec 5 rounds to 100000, which
        /// carries and gives "1". A negative value that rounds to zero prints "0". With dec 0 or
        /// less the fraction is dropped without rounding.
        /// </summary>
        internal string FloatToStr(float nbr, int dec) {
            string s, txt = "";
            if (nbr < 0) {
                txt += "-";
                nbr = -nbr;
            }
            int n, i = (int)nbr;
            if (dec > 0) {
                nbr -= i;
                int j, div = 1;
                for (j = 0; j < dec; j++)
                    div *= 10;
                float rst = nbr * div;
                n = (int)rst;
                nbr = rst - n;
                if (nbr >= 0.5)
                    n++;
                if (n >= div) {
                    i++;
                    n = 0;
                }

                if (i > 0) {
                    s = i.ToString();
                    txt += s;
                }
                if (n > 0) {
                    txt += ".";
                    s = n.ToString();
                    int z = s.Length;
                    if (z < dec)
                        s = new string('0', dec - z) + s;
                    txt += s;
                }
            }
            else if (i > 0) {
                s = i.ToString();
                txt += s;
            }
            if (txt == "-")
                txt = "";
            if (txt == "")
                txt = "0";
            return txt;
        }

        /// <summary>
        /// Returns -1 when the file cannot be opened. Otherwise it seeks to the end to get the byte
        /// length, cast to int.
        /// </summary>
        internal int GetFileLength(string FlName) {
            int ln = -1;
            StreamReader sr;
            try {
                sr = new StreamReader(FlName);
            }
            catch (Exception) {
                return ln;
            }

            ln = (int)sr.BaseStream.Seek(0, SeekOrigin.End);
            sr.Close();
            return ln;
        }

        /// <summary>
        /// The three print methods join each argument's text with single spaces and write "null
        /// object" for nulls. LogPrintf sends the result to the log file; OurPrintf and StcPrintf
        /// send it to the window.
        /// </summary>
        public bool LogPrintf(params object[] msg) {
            string txt = "";
            foreach (object o in msg) {
                if (txt.Length > 0) 
                    txt += " ";
                if(o != null) {
                    txt += o.ToString();
                }
                else {
                    txt += "null object";
                }
            }
            return OurPrintf(txt, true);
        }
        public bool OurPrintf(params object[] msg) {
            string txt = "";
            foreach (object o in msg) {
                if(txt.Length > 0) {
                    txt += " ";
                }
                if (o != null) {
                    txt += o.ToString();
                }
                else {
                    txt += "null object";
                }
            }
            return OurPrintf(txt, false);
        }
        /// <summary>
        /// In file mode it appends "timestamp --&gt; text" in ASCII and returns false only if the
        /// file cannot be opened. In window mode a missing window or child is silently skipped with
        /// true. The text is inserted at offset 0x7FFF and followed by one newline, either appended
        /// when the first control char or end of text lies at index 32 or later, or sent separately
        /// otherwise. "abc" takes the separate path.
        /// </summary>
        static bool OurPrintf(object msg, bool LogIt) {
            //-------------
            IntPtr handle;
            string filename = @"c:\temp\ter.log";
            string new_line = Environment.NewLine;
            string tx = msg.ToString();
            if (LogIt) {
                //----- file -----
                StreamWriter sw = null;
                try {
                    sw = new StreamWriter(filename, true, System.Text.Encoding.ASCII);
                }
                catch (Exception) {
                    return false;
                }
                string tm = DateTime.Now.ToString();
                sw.Write(tm);
                sw.Write(" --> ");
                sw.Write(tx);
                sw.Write(new_line);
                sw.Close();
                return true;
            }

            //----- DbMon ----
            IntPtr hExcl = IntPtr.Zero;
            IntPtr hwnd = Win32.FindWindow("DBWin", null);
            if (hwnd == hExcl)
                return true;
            handle = Win32.GetWindow(hwnd, Win32.GW_CHILD);

            if (IntPtr.Zero == handle)
                return true;

            bool is_line = false;
            int len = tx.Length;
            int idx = 0;
            for (; idx < len; idx++) {
                if (tx[idx] < ' ') {
                    break;
                }
            }
            if (idx < 32)
                is_line = true;
            if (!is_line)
                tx = tx + new_line;
            Win32.SendMessage(handle, Win32.EM_SETSEL, (IntPtr)0x7FFF, (IntPtr)0x7FFF);
            Win32.SendMessage(handle, Win32.EM_REPLACESEL, IntPtr.Zero, tx);
            Win32.SendMessage(handle, Win32.EM_SCROLLCARET, IntPtr.Zero, IntPtr.Zero);
            if (is_line) {
                tx = new_line;
                Win32.SendMessage(handle, Win32.EM_SETSEL, (IntPtr)0x7FFF, (IntPtr)0x7FFF);
                Win32.SendMessage(handle, Win32.EM_REPLACESEL, IntPtr.Zero, tx);
                Win32.SendMessage(handle, Win32.EM_SCROLLCARET, IntPtr.Zero, IntPtr.Zero);
            }

            return true;
        }
        
        /// <summary>
        /// Setting ORs flags into e.PdcFlags. Clearing stores whatever pc.ResetUintFlag returns.
        /// Either way the updated e.PdcFlags is returned.
        /// </summary>
        public int PdcSetFlags(bool set, int flags) {
            if (set) {
                e.PdcFlags |= flags;
            }
            else {
                e.PdcFlags = pc.ResetUintFlag(ref e.PdcFlags, flags);
            }
            return e.PdcFlags;
        }

        /// <summary>
        /// Always stores code in e.LastError and returns false. Bit 1 of e.PdcFlags or e.InServer
        /// suppresses the dialog, and the text is kept in e.LastMsgText instead.
        /// </summary>
        internal bool PrintError(int code, string desc) {
            bool suppress_dlg = false;
            if (((e.PdcFlags & 1) != 0) || e.InServer) {
                suppress_dlg = true;
            }

            e.LastError = code;
            if (suppress_dlg) {
                e.LastMsgText = desc;
            }
            else {
                MessageBox.Show(desc, "Error", MessageBoxButtons.OK);
            }

            return false;
        }

        /// <summary>
        /// msg2 becomes the dialog caption.
        /// </summary>
        internal DialogResult ShowMessage(string msg1, string msg2, MessageBoxButtons buttons) {
            return MessageBox.Show(msg1, msg2, buttons);
        }

        public static bool StcPrintf(params object[] msg) {
            string txt = "";
            foreach (object o in msg) {
                if (txt.Length > 0) 
                    txt += " ";
                if(o != null) {
                    txt += o.ToString();
                }
                else {
                    txt += "null object";
                }
            }
            return OurPrintf(txt, false);
        }

        internal double ToDouble(string txt) {
            bool error;
            return ToDouble(txt, out error);
        }

        /// <summary>
        /// Parses with the current culture. Format or overflow failures return 0 with error set,
        /// while a null string gives 0 with error false.
        /// </summary>
        internal double ToDouble(string txt, out bool error) {
            //------------
            error = false;
            try {
                return Convert.ToDouble(txt);
            }
            catch (Exception) {
                error = true;
                return 0;
            }
        }

        internal int ToInt(string txt) {
            bool error;
            return ToInt(txt, out error);
        }

        internal int ToInt(string txt, out bool error) {
            //------------
            error = false;
            try {
                return Convert.ToInt32(txt);
            }
            catch(Exception) {
                error = true;
                return 0;
            }
        }
    }
}
