/*
 * Collects barcodes from a keyboard-style scanner or from a serial port and hands each finished
 * code to ReceiveData. PreFilterMessage has the signature of a Windows Forms message filter. It
 * opens a capture on F7 and gathers input until Enter, using either translated characters or, in
 * advanced mode, raw key codes that GenerateBarcode turns into text through ToUnicodeEx. Start
 * opens or closes the serial port according to BarCodeOptions, and each line read from the port
 * goes to ReceiveData on the captured synchronization context. ReceiveData raises BarCodeReceived
 * and then forwards the code to FormBarCode components on the active dialog or form user control.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Text;
using System.IO.Ports;
using System.Collections.Generic;
using Calculation.Controls.Setting;
using Calculation.Service;
using Calculation.BaseControls;           
using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls;
using Calculation.Controls;
using System.Globalization;

namespace Calculation.Controls.BarCodes
{
    public class BarCodeListener
    {
        //Событие на получения данных из штрихкода
        public event BarCodeReceivedEventHandler BarCodeReceived;
        /// <summary>
        /// Raw key codes recorded between F7 and Enter in advanced mode; cleared after each barcode
        /// is produced.
        /// </summary>
        private List<Keys> keysSequence = new List<Keys>();
        /// <summary>
        /// Set by an F7 key-down and cleared by the next Enter key-down; while set, characters and
        /// Enter messages are swallowed.
        /// </summary>
        private bool beginRead = false;
        /// <summary>
        /// Characters from WM_CHAR during a capture; reset to empty after each Enter in both modes,
        /// though only the simple mode sends it on.
        /// </summary>
        private string messageText = "";

        
        /// <summary>
        /// Stays null until Start runs with Use enabled and a port name other than "COM".
        /// </summary>
        SerialPort port = null;
        /// <summary>
        /// Context that was current when Start last opened the port; an earlier value is kept if
        /// Start runs where none is current.
        /// </summary>
        System.Threading.SynchronizationContext uiContext = null;

        /// <summary>
        /// Converts a virtual key plus a 256-byte keyboard state into characters for the given
        /// keyboard layout handle.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ToUnicodeEx(uint virtualKeyCode, uint scanCode, byte[] keyboardState, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder receivingBuffer, int bufferSize, uint flags, IntPtr dwhkl);



        /// <summary>
        /// Win32 message identifiers compared with Message.Msg; WM_MSG has the same value as
        /// WM_CHAR.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_KEYUP = 0x0101;
        private const int WM_CHAR = 0x0102;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_SYSKEYUP = 0x0105;
        private const int WM_PARENTNOTIFY = 0x210;
        private const int WM_MSG = 0x0102;
        /// <summary>
        /// Created on the first read of Instance, without any locking.
        /// </summary>
        static BarCodeListener instance;

        public static BarCodeListener Instance
        {
            get
            {
                // Start runs only when the instance is first created, so later option changes take
                // effect only through another explicit Start call.
                if (instance == null)
                {
                    instance = new BarCodeListener();
                    instance.Start();
                }
                return instance;
            }
        }

        /// <summary>
        /// Read from the options on every use, so changing the setting mid-capture changes which
        /// path the closing Enter takes.
        /// </summary>
        private bool AdvancedMode
        {
            get { return BarCodeOptions.Instance.AdvancedMode; }
        }



        /// <summary>
        /// Returns true to consume a message. Example in simple mode: F7 down, then WM_CHAR '1' and
        /// '2', then Enter down makes ReceiveData("12") and swallows all four.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            try
            {
                // When barcode use is off and simple mode is off, every message passes through
                // untouched.
                if (!BarCodeOptions.Instance.Use && !global::Service.ApplicationOptions.SimpleMode)
                    return false;

                if (m.Msg == WM_KEYDOWN)
                {
                    Keys key = (Keys)(int)m.WParam;

                    // A second F7 before Enter does not clear messageText, so the text gathered so
                    // far is kept.
                    if (key == Keys.F7)
                    {

                        this.beginRead = true;
                        LogManager.Add("beginRead", true);
                        return true;
                    }

                    // Enter ends a capture only when one is open; otherwise it passes through so
                    // ordinary Enter still works.
                    if (key == Keys.Enter)
                    {
                        if (this.beginRead)
                        {
                            this.beginRead = false;
                            if (!AdvancedMode)
                            {
                                LogManager.Add("endRead " + this.messageText, true);
                                ReceiveData(this.messageText);
                                this.messageText = "";
                            }
                            else
                            {
                                
                                // The text is rebuilt from the raw key codes with the configured
                                // layout; messageText is only logged here, and both buffers are
                                // reset for the next scan.
                                string barcode = GenerateBarcode(keysSequence.ToArray());
                                LogManager.Add("endRead messageText " + this.messageText, true);
                                LogManager.Add("endRead barcode " + barcode, true);
                                ReceiveData(barcode);
                                this.messageText = "";
                                this.keysSequence.Clear();
                            }
                            return true;
                        }
                        else
                            return false;
                    }
                }

                if (m.Msg == WM_CHAR)
                {
                    // For WM_CHAR the WParam holds the character code; carriage return equals the
                    // Keys.Enter value 13, so it is never appended.
                    Keys key = (Keys)(int)m.WParam;
                    if (key != Keys.Enter && this.beginRead)
                    {
                        this.messageText += ((char)(int)m.WParam).ToString();
                        return true;
                    }
                }

                // F7 and Enter key-downs have already returned, so only other keys reach this
                // point, and they are not consumed, which leaves Windows free to produce the
                // WM_CHAR used by the simple path.
                if (m.Msg == WM_KEYDOWN)
                {
                    if (AdvancedMode && this.beginRead)
                    {

                        // Masking with Keys.KeyCode drops any modifier bits from the value.
                        Keys keyCode = (Keys)((int)m.WParam &
                            Convert.ToInt32(Keys.KeyCode));
                        // Alt pressed with Control held is stored as Alt|Control, which
                        // GenerateBarcode reads as AltGr for the following key.
                        if (keyCode == Keys.Menu && (System.Windows.Forms.Control.ModifierKeys & Keys.Control) == Keys.Control)
                            keyCode = Keys.Alt | Keys.Control;



                        LogManager.Add("keyCode " + keyCode.ToString(), true);
                        keysSequence.Add(keyCode);
                    }

                }

                // During a capture, Enter key-up and system-key messages are also swallowed; an
                // Enter key-down never gets here, because it returned earlier.
                if ((m.Msg == WM_SYSKEYDOWN || m.Msg == WM_KEYDOWN ||
                     m.Msg == WM_KEYUP || m.Msg == WM_SYSKEYUP))
                {
                    if (this.beginRead)
                    {
                        Keys key = (Keys)(int)m.WParam;
                        if (key == Keys.Enter)
                            return true;
                    }
                }
            }
            catch (Exception exception)
            {
                // On any exception the error is shown and the message is passed on unconsumed.
                ExtensionsHelper.Show(exception);
            }
            return false;
        }
        /// <summary>
        /// A Shift or AltGr marker applies only to the next ordinary key. For example, [ShiftKey,
        /// A, B] under a Latin layout gives "Ab", because both flags reset after each appended key.
        /// </summary>
        public static string GenerateBarcode(Keys[] captureKeysSequence)
        {
            StringBuilder sb = new StringBuilder();
            bool shiftPressed = false;
            bool altGrPressed = false;
            foreach (Keys key in captureKeysSequence)
            {

                if (key == Keys.Shift || key == Keys.ShiftKey)
                    shiftPressed = true;
                else if (key == (Keys.Alt | Keys.Control))
                    altGrPressed = true;
                else
                {
                    sb.Append(GetCharsFromKeys(key, shiftPressed, altGrPressed));
                    shiftPressed = false;
                    altGrPressed = false;


                }
            }

            return sb.ToString();
        }
        /// <summary>
        /// Builds an all-released keyboard state, marks Shift or Control plus Alt as held with
        /// 0xff, and translates the key with scan code 0 using the layout of the culture named in
        /// BarCodeOptions.Codebase.
        /// </summary>
        public static string GetCharsFromKeys(Keys keys, bool shift, bool altGr)
        {
            var buf = new StringBuilder(256);
            var keyboardState = new byte[256];
            if (shift)
                keyboardState[(int)Keys.ShiftKey] = 0xff;
            if (altGr)
            {
                keyboardState[(int)Keys.ControlKey] = 0xff;
                keyboardState[(int)Keys.Menu] = 0xff;
            }

            ToUnicodeEx((uint)keys, 0,
                                keyboardState, buf, buf.Capacity, 0, InputLanguage.FromCulture(new CultureInfo(BarCodeOptions.Instance.Codebase)).Handle);
            return buf.ToString();
        }

        /// <summary>
        /// A bare "COM" port name counts as no port configured. With Use on, any open port is
        /// closed and unsubscribed, and then a fresh port is opened with the configured baud rate,
        /// parity, data bits and stop bits, the last two cast from option values by number.
        /// </summary>
        public void Start()
        {
            try
            {
                if (BarCodeOptions.Instance.Port != "COM")
                {
                    if (BarCodeOptions.Instance.Use)
                    {
                        if (port != null && port.IsOpen)
                        {
                            port.Close();
                            port.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
                        }

                        // DataReceived is raised on a secondary thread, so the current context is
                        // captured here to post results back to this thread.
                        uiContext = System.Threading.SynchronizationContext.Current ?? uiContext;
                        port = new SerialPort(BarCodeOptions.Instance.Port, BarCodeOptions.Instance.BaudRate,
                            (Parity)BarCodeOptions.Instance.Parity, BarCodeOptions.Instance.DataBits, (StopBits)BarCodeOptions.Instance.StopBits);

                        port.DataReceived += new SerialDataReceivedEventHandler(port_DataReceived);
                        // If Open throws, the error is shown by the catch, and port is left
                        // assigned but closed.
                        port.Open();
                    }
                    else
                    {
                        if (port != null && port.IsOpen)
                        {
                            port.Close();
                            port.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
                        }
                    }
                }
                else if (port != null && port.IsOpen)
                {
                    port.Close();
                    port.DataReceived -= new SerialDataReceivedEventHandler(port_DataReceived);
                }
            }
            catch (Exception exception)
            {
                ExtensionsHelper.Show(exception);
            }
        }

        /// <summary>
        /// BarCodeReceived subscribers always get the code first. FormBarCode components of the
        /// active form user control receive it only when no dialog is active.
        /// </summary>
        public void ReceiveData(string s)
        {
            API.PrintOutput($"Получили штрихкод '{s}'");
            if (BarCodeReceived != null)
                BarCodeReceived(s);


            FormDialog d = FormDialog.ActiveDialog;
            if (d != null)
            {
                foreach (var c in d.GetComponents())
                {
                    if (c is FormBarCode)
                    {
                        (c as FormBarCode).ReceiveData(s);
                    }
                }
            }
            else
            {
                var f = FormUserControl.ActiveFormUserControl;
                if (f != null)
                {
                    foreach (var c in f.GetComponents())
                    {
                        if (c is FormBarCode)
                        {
                            (c as FormBarCode).ReceiveData(s);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ReadLine blocks until a full line arrives and returns it without the newline. Any read
        /// error is ignored silently, while errors inside ReceiveData on the posted path are shown.
        /// </summary>
        void port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // The line is read before posting, so each queued callback carries its own value.
                string str = port.ReadLine();
                if (uiContext != null)
                    uiContext.Post(_ =>
                    {
                        try { ReceiveData(str); }
                        catch (Exception exception) { ExtensionsHelper.Show(exception); }
                    }, null);
                else
                    ReceiveData(str);

            }
            catch
            {

            }
        }
    }
}
