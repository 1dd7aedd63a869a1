/*
 * Hosts a calculator in a property grid drop-down and turns keyboard keys into calculator actions.
 * NumberEditor creates it, sets integer mode and calls Start with the editor service and the
 * starting number before showing it. The calculator receives the same service. The host sizes
 * itself to the calculator's MaximumSize and, once it has a parent, resizes and shifts that parent
 * as well.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Design;
using Calculation.BaseControls;

namespace Calculation.Controls.Converters
{
    internal class NumberUI : System.Windows.Forms.Control
    {
        private IWindowsFormsEditorService edSvc;
        private object value;
        /// <summary>
        /// NumberEditor sets integer mode on it before Start and reads Value from it after the
        /// drop-down closes.
        /// </summary>
        public frmCalculator Calculator = new frmCalculator();

        public NumberUI()
        {
            InitializeComponent();
            // The host takes exactly the calculator's largest size.
            Size = Calculator.MaximumSize;
        }

        public void End()
        {
            edSvc = null;
            value = null;
        }

        private void MonthCalResize(object sender, EventArgs e)
        {
            Size = Calculator.MaximumSize;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Makes the parent as wide as the calculator and 130 pixels taller, then moves it left
            // by the width gained so its right edge stays put. For example, a parent 200 wide at X
            // 500 that becomes 260 wide moves to X 440, keeping its right edge at 700.
            if (Parent != null)
            {
                Size old = Parent.Size;
                Parent.Size = new Size(Calculator.MaximumSize.Width, Calculator.MaximumSize.Height + 130);
                Parent.Location = new Point(Parent.Location.X - (Parent.Size.Width - old.Width), Parent.Location.Y);
            }
        }

        /// <summary>
        /// Handles digits on the top row and the numpad, the numpad operators, Backspace, Enter and
        /// the numpad decimal key, and returns true for them. keyData is compared whole, so a key
        /// with a modifier such as Shift+D8 falls through to the base.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            
            if ((keyData == Keys.D0) || (keyData == Keys.NumPad0))
            {
                Calculator.OnNumberKeyPressed('0');
                return true;
            }
            if ((keyData == Keys.D1) || (keyData == Keys.NumPad1))
            {
                Calculator.OnNumberKeyPressed('1');
                return true;
            }
            if ((keyData == Keys.D2) || (keyData == Keys.NumPad2))
            {
                Calculator.OnNumberKeyPressed('2');
                return true;
            }
            if ((keyData == Keys.D3) || (keyData == Keys.NumPad3))
            {
                Calculator.OnNumberKeyPressed('3');
                return true;
            }
            if ((keyData == Keys.D4) || (keyData == Keys.NumPad4))
            {
                Calculator.OnNumberKeyPressed('4');
                return true;
            }
            if ((keyData == Keys.D5) || (keyData == Keys.NumPad5))
            {
                Calculator.OnNumberKeyPressed('5');
                return true;
            }
            if ((keyData == Keys.D6) || (keyData == Keys.NumPad6))
            {
                Calculator.OnNumberKeyPressed('6');
                return true;
            }

            if ((keyData == Keys.D7) || (keyData == Keys.NumPad7))
            {
                Calculator.OnNumberKeyPressed('7');
                return true;
            }
            if ((keyData == Keys.D8) || (keyData == Keys.NumPad8))
            {
                Calculator.OnNumberKeyPressed('8');
                return true;
            }
            if ((keyData == Keys.D9) || (keyData == Keys.NumPad9))
            {
                Calculator.OnNumberKeyPressed('9');
                return true;
            }
            if (keyData == Keys.Divide)
            {
                Calculator.OperationKeyPressed("/");
                return true;
            }
            if (keyData == Keys.Multiply)
            {
                Calculator.OperationKeyPressed("*");
                return true;
            }
            if (keyData == Keys.Add)
            {
                Calculator.OperationKeyPressed("+");
                return true;
            }
            if (keyData == Keys.Subtract)
            {
                Calculator.OperationKeyPressed("-");
                return true;
            }
            if (keyData == Keys.Back)
            {
                // Button handlers are called directly with a null sender and empty arguments, so
                // they must not rely on either.
                Calculator.btnBack_Click(null, EventArgs.Empty);
                return true;
            }
            if (keyData == Keys.Return)
            {
                Calculator.btnEqual_Click(null, EventArgs.Empty);
                return true;
            }
            if (keyData == Keys.Decimal)
            {
                Calculator.btnDot_Click(null, EventArgs.Empty);
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        // Mono's property grid drop-down hands the keys to the focused control without ProcessCmdKey.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // A blank Message is enough because the mapping only reads keyData. Handled is set
            // before the base raises KeyDown, so subscribers see which keys were consumed.
            Message msg = new Message();
            e.Handled = ProcessCmdKey(ref msg, e.KeyData);
            base.OnKeyDown(e);
        }

        private void InitializeComponent()
        {
            this.Controls.Add(Calculator);
        }

        /// <summary>
        /// Stores the service and value and passes the service on. The calculator is seeded only
        /// for a non-null value, which must be a boxed double, as NumberEditor passes it.
        /// </summary>
        public void Start(IWindowsFormsEditorService edSvc, object value)
        {
            this.edSvc = edSvc;

            this.value = value;
            Calculator.edSvc = edSvc;
            if (value != null)
            {
                Calculator.edSvc = edSvc;
                Calculator.Start((double)value);
            }
        }
    }
}
