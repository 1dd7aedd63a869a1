/*
 * Bundles many operations behind one object. Each method hands its arguments unchanged to pdo,
 * misc or dfl and returns that call's result as is, so behaviour, errors and side effects are
 * exactly those of the target. Out parameters are passed through directly, so they are set by the
 * target call.
 */
using System.Windows.Forms;

namespace QuadeDor.Export {
    public class CFct:pc {

        internal CFct () {
            //------------------
        }
        /// <summary>
        /// Passes the generator straight to the base constructor. The parameterless constructor
        /// passes nothing.
        /// </summary>
        internal CFct (ImPdfGenerator Pdn):base(Pdn) {
            //------------------
        }

        /// <summary>
        /// The Begin and End calls for dictionaries and objects go to pdo. Any pairing or ordering
        /// rule between them is enforced there, not here.
        /// </summary>
        internal bool BeginPdfDict() {
            return pdo.BeginPdfDict();
        }
        internal int BeginPdfObject() {
            return pdo.BeginPdfObject();
        }
        internal int BeginPdfObject2(int obj) {
            return pdo.BeginPdfObject2(obj);
        }

        /// <summary>
        /// These evaluation checks pass through to misc with the key and flag untouched.
        /// </summary>
        internal bool CheckEval (bool KeyProvided, string key) {
            return misc.CheckEval(KeyProvided, key);
        }
        internal bool DrawEval () {
            return misc.DrawEval();
        }

        internal bool EndPdfDict() {
            return pdo.EndPdfDict();
        }
        internal int EndPdfObject() {
            return pdo.EndPdfObject();
        }

        internal string FloatToStr (float nbr) {
            return misc.FloatToStr(nbr);
        }
        internal string FloatToStr (float nbr, int dec) {
            return misc.FloatToStr(nbr, dec);
        }
        internal bool FlushPdfContent(pc.ClsPdfOut pdf) {
            return pdo.FlushPdfContent(pdf);
        }
        internal bool FlushPdfLine(pc.ClsPdfOut pdf) {
            return pdo.FlushPdfLine(pdf);
        }
        internal bool FlushPdfResource(pc.ClsPdfOut pdf) {
            return pdo.FlushPdfResource(pdf);
        }

        internal int GetFileLength (string FlName) {
            return misc.GetFileLength(FlName);
        }

        internal bool PdfNewDoc() {
            return pdo.PdfNewDoc();
        }
        internal bool PrintError(int code, string desc) {
            return misc.PrintError(code, desc);
        }
        internal bool PutPdfChar (pc.ClsPdfOut pdf, char CurChar) {
            return pdo.PutPdfChar(pdf, CurChar);
        }
        internal bool PutPdfHexChar(pc.ClsPdfOut pdf, char ChrCurChar) {
            return pdo.PutPdfHexChar(pdf, ChrCurChar);
        }
        internal bool PutPdfSpecChar (pc.ClsPdfOut pdf, char CurChar) {
            return pdo.PutPdfSpecChar(pdf, CurChar);
        }

        internal DialogResult ShowMessage (string msg1, string msg2, MessageBoxButtons buttons) {
            return misc.ShowMessage(msg1, msg2, buttons);
        }

        /// <summary>
        /// Both overloads forward to dfl. pOutLen is set by that call, and HiComp is passed on
        /// unchanged.
        /// </summary>
        internal byte[] SsDeflate(byte[] InBuf, int InLen, out int pOutLen, bool HiComp) {
            return dfl.SsDeflate(InBuf, InLen, out pOutLen, HiComp);
        }
        internal char[] SsDeflate(char[] InBuf, int InLen, out int pOutLen, bool HiComp) {
            return dfl.SsDeflate(InBuf, InLen, out pOutLen, HiComp);
        }
        internal double ToDouble (string txt) {
            return misc.ToDouble(txt);
        }
        internal double ToDouble (string txt, out bool error) {
            return misc.ToDouble(txt, out error);
        }
        internal int ToInt (string txt) {
            return misc.ToInt(txt);
        }
        internal int ToInt (string txt, out bool error) {
            return misc.ToInt(txt, out error);
        }

        /// <summary>
        /// The three WritePdfDict variants differ only in which pdo method they reach;
        /// WritePdfDict2 also passes IsUnicode through.
        /// </summary>
        internal bool WritePdfDict(string name, string pVal, int val, bool DoEncrypt, int obj) {
            return pdo.WritePdfDict(name, pVal, val, DoEncrypt, obj);
        }
        internal bool WritePdfDict2 (string name, string pVal, int val, bool DoEncrypt, int obj,
            bool IsUnicode) {
            return pdo.WritePdfDict2(name, pVal, val, DoEncrypt, obj, IsUnicode);
        }
        internal bool WritePdfDictU (string name, string pVal, int val, bool DoEncrypt, int obj) {
            return pdo.WritePdfDictU(name, pVal, val, DoEncrypt, obj);
        }
        internal bool WritePdfHexString(byte[] ptr, int len) {
            return pdo.WritePdfHexString(ptr,len);
        }
        internal bool WritePdfString(string str, bool DoEncrypt, int obj) {
            return pdo.WritePdfString(str, DoEncrypt, obj);
        }
        /// <summary>
        /// Text can go out as a string or as the first len bytes of an array. flush is passed to
        /// pdo as is.
        /// </summary>
        internal bool WritePdfText(pc.ClsPdfOut pdf, string text, bool flush) {
            return pdo.WritePdfText(pdf, text, flush);
        }
        internal bool WritePdfText(pc.ClsPdfOut pdf, byte[] bytes, int len, bool flush) {
            return pdo.WritePdfText(pdf, bytes, len, flush);
        }
        internal bool WritePdfText2 (pc.ClsPdfOut pdf, string text, bool flush, int StreamType) {
            return pdo.WritePdfText2(pdf, text, flush, StreamType);
        }
        internal bool WritePdfTextCrLf (pc.ClsPdfOut pdf, string text, bool flush) {
            return pdo.WritePdfTextCrLf(pdf, text, flush);
        }
    }
}
