/*
 * A four-function calculator control that keeps one running number in Value and shows it in a
 * read-only text box. Digit buttons and keyboard digits go through OnNumberKeyPressed, which uses
 * startedNew to decide whether a key replaces the shown number or is appended to it. Operator
 * buttons and keys go through OperationKeyPressed and PerformOperation, which combine firstValue
 * with Value under clickedOperator and carry the result forward as the next left operand. Every
 * number change passes through the Value setter, which raises ValueChanged and rewrites the
 * display. Entry ends with Enter or the equals button, Escape (which restores the number captured
 * at Load) or losing focus, and equals also closes an editor-service drop-down when one was
 * supplied.
 */
#region Using

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Calculation.BaseControls;
using Calculation.Database.Service;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList.Nodes;
using System.Windows.Forms.Design;

#endregion

namespace Calculation.Controls.Converters
{
    public class frmCalculator : UserControl, IDisposable
    {
        public delegate void ValueChangedEvent(object sender, double value);
        public delegate void ErrorEvent(object sender, string Message);

        #region Fields (2)

        /// <summary>
        /// Pending operator, one of "+", "-", "*", "/" or empty for none; PerformOperation does no
        /// arithmetic while it is empty.
        /// </summary>
        private string clickedOperator = "";
        /// <summary>
        /// Left operand: PerformOperation and Show(op) set it, and equals, Escape and Leave reset
        /// it to 0.
        /// </summary>
        private double firstValue = 0.0;
        /// <summary>
        /// When true, the next digit replaces the display instead of extending it;
        /// PerformOperation, Start, Clear and Show(op) set it.
        /// </summary>
        private bool startedNew = false;
        /// <summary>
        /// Backing store for Value; the setter compares against it to skip writes that do not
        /// change the number.
        /// </summary>
        private double calcValue = 0.0;
        /// <summary>
        /// Number captured when the control loads; Escape writes it back.
        /// </summary>
        private double previousValue;

        private IxsafenButton btnEight;
        private IxsafenButton btnNine;
        private IxsafenButton btnDivide;
        private IxsafenButton btnSeven;
        private IxsafenButton btnFive;
        private IxsafenButton btnSix;
        private IxsafenButton btnMultiply;
        private IxsafenButton btnFour;
        private IxsafenButton btnDot;
        private IxsafenButton btnPlusMinus;
        private IxsafenButton btnPlus;
        private IxsafenButton btnZero;
        private IxsafenButton btnTwo;
        private IxsafenButton btnThree;
        private IxsafenButton btnMinus;
        private IxsafenButton btnOne;
        private IxsafenButton btnBack;
        private IxsafenButton btnEqual;
        private IxsafenButton btnClear;
        private DevExpress.XtraEditors.TextEdit tbValue;
        /// <summary>
        /// Stays null unless assigned elsewhere, which is why Dispose checks it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        #endregion

        #region Constructors (1)

        public frmCalculator(bool onlyInteger, IWindowsFormsEditorService edSvc)
        {
            InitializeComponent();
            // The label uses the culture separator so that it matches what btnDot_Click appends
            // and what the parser reads.
            btnDot.Text = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // SetInteger can change this later with the same effect.
            btnDot.Enabled = !onlyInteger;
            this.edSvc = edSvc;

            // Scale resizes and moves the controls but leaves fonts as they are, so each font is
            // doubled separately.
            if (global::Service.ApplicationOptions.SimpleMode)
            {
                this.Scale(new SizeF(2, 2));
                foreach (Control c in this.Controls)
                    c.Font = new Font(c.Font.FontFamily, c.Font.SizeInPoints * 2);
            }
            
        }

        /// <summary>
        /// Here edSvc stays null, so equals closes no drop-down, and OnLoad and OnVisibleChanged
        /// focus the text box.
        /// </summary>
        public frmCalculator()
        {
            InitializeComponent();
            btnDot.Text = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            tbValue.Focus();

            if (global::Service.ApplicationOptions.SimpleMode)
            {
                // Mono's Scale keeps MinimumSize and MaximumSize, which would hold the calculator at its unscaled size.
                this.MinimumSize = this.MaximumSize = Size.Empty;
                this.Scale(new SizeF(2, 2));
                // Pins the size to the doubled layout, for example 130x195 becomes 260x390.
                this.MinimumSize = this.MaximumSize = this.Size;
                foreach (Control c in this.Controls)
                    c.Font = new Font(c.Font.FontFamily, c.Font.SizeInPoints * 2);
            }

        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the components container; child controls are disposed by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Every button has TabStop off and shares frmCalculator_KeyDown, so keyboard input works
        /// whichever child has focus. Buttons sit on a 29-pixel grid from x 6, y 41, and tbValue is
        /// read-only, so only code changes its text.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnEight = new IxsafenButton();
            this.btnNine = new IxsafenButton();
            this.btnDivide = new IxsafenButton();
            this.btnSeven = new IxsafenButton();
            this.btnFive = new IxsafenButton();
            this.btnSix = new IxsafenButton();
            this.btnMultiply = new IxsafenButton();
            this.btnFour = new IxsafenButton();
            this.btnDot = new IxsafenButton();
            this.btnPlusMinus = new IxsafenButton();
            this.btnPlus = new IxsafenButton();
            this.btnZero = new IxsafenButton();
            this.btnTwo = new IxsafenButton();
            this.btnThree = new IxsafenButton();
            this.btnMinus = new IxsafenButton();
            this.btnOne = new IxsafenButton();
            this.btnBack = new IxsafenButton();
            this.btnEqual = new IxsafenButton();
            this.btnClear = new IxsafenButton();
            this.tbValue = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.tbValue.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnEight
            // 
            this.btnEight.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnEight.Location = new System.Drawing.Point(35, 41);
            this.btnEight.Name = "btnEight";
            this.btnEight.Size = new System.Drawing.Size(29, 29);
            this.btnEight.TabIndex = 7;
            this.btnEight.TabStop = false;
            this.btnEight.Text = "8";
            this.btnEight.Click += new System.EventHandler(this.btnEight_Click);
            this.btnEight.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnNine
            // 
            this.btnNine.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnNine.Location = new System.Drawing.Point(64, 41);
            this.btnNine.Name = "btnNine";
            this.btnNine.Size = new System.Drawing.Size(29, 29);
            this.btnNine.TabIndex = 6;
            this.btnNine.TabStop = false;
            this.btnNine.Text = "9";
            this.btnNine.Click += new System.EventHandler(this.btnNine_Click);
            this.btnNine.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnDivide
            // 
            this.btnDivide.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnDivide.Location = new System.Drawing.Point(93, 41);
            this.btnDivide.Name = "btnDivide";
            this.btnDivide.Size = new System.Drawing.Size(29, 29);
            this.btnDivide.TabIndex = 5;
            this.btnDivide.TabStop = false;
            this.btnDivide.Text = "/";
            this.btnDivide.Click += new System.EventHandler(this.btnDivide_Click);
            this.btnDivide.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnSeven
            // 
            this.btnSeven.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSeven.Location = new System.Drawing.Point(6, 41);
            this.btnSeven.Name = "btnSeven";
            this.btnSeven.Size = new System.Drawing.Size(29, 29);
            this.btnSeven.TabIndex = 4;
            this.btnSeven.TabStop = false;
            this.btnSeven.Text = "7";
            this.btnSeven.Click += new System.EventHandler(this.btnSeven_Click);
            this.btnSeven.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnFive
            // 
            this.btnFive.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnFive.Location = new System.Drawing.Point(35, 70);
            this.btnFive.Name = "btnFive";
            this.btnFive.Size = new System.Drawing.Size(29, 29);
            this.btnFive.TabIndex = 11;
            this.btnFive.TabStop = false;
            this.btnFive.Text = "5";
            this.btnFive.Click += new System.EventHandler(this.btnFive_Click);
            this.btnFive.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnSix
            // 
            this.btnSix.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnSix.Location = new System.Drawing.Point(64, 70);
            this.btnSix.Name = "btnSix";
            this.btnSix.Size = new System.Drawing.Size(29, 29);
            this.btnSix.TabIndex = 10;
            this.btnSix.TabStop = false;
            this.btnSix.Text = "6";
            this.btnSix.Click += new System.EventHandler(this.btnSix_Click);
            this.btnSix.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnMultiply
            // 
            this.btnMultiply.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnMultiply.Location = new System.Drawing.Point(93, 70);
            this.btnMultiply.Name = "btnMultiply";
            this.btnMultiply.Size = new System.Drawing.Size(29, 29);
            this.btnMultiply.TabIndex = 9;
            this.btnMultiply.TabStop = false;
            this.btnMultiply.Text = "*";
            this.btnMultiply.Click += new System.EventHandler(this.btnMultiply_Click);
            this.btnMultiply.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnFour
            // 
            this.btnFour.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnFour.Location = new System.Drawing.Point(6, 70);
            this.btnFour.Name = "btnFour";
            this.btnFour.Size = new System.Drawing.Size(29, 29);
            this.btnFour.TabIndex = 8;
            this.btnFour.TabStop = false;
            this.btnFour.Text = "4";
            this.btnFour.Click += new System.EventHandler(this.btnFour_Click);
            this.btnFour.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnDot
            // 
            this.btnDot.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnDot.Location = new System.Drawing.Point(35, 128);
            this.btnDot.Name = "btnDot";
            this.btnDot.Size = new System.Drawing.Size(29, 29);
            this.btnDot.TabIndex = 19;
            this.btnDot.TabStop = false;
            this.btnDot.Text = ".";
            this.btnDot.Click += new System.EventHandler(this.btnDot_Click);
            this.btnDot.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnPlusMinus
            // 
            this.btnPlusMinus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnPlusMinus.Location = new System.Drawing.Point(64, 128);
            this.btnPlusMinus.Name = "btnPlusMinus";
            this.btnPlusMinus.Size = new System.Drawing.Size(29, 29);
            this.btnPlusMinus.TabIndex = 18;
            this.btnPlusMinus.TabStop = false;
            this.btnPlusMinus.Text = "±";
            this.btnPlusMinus.Click += new System.EventHandler(this.btnPlusMinus_Click);
            this.btnPlusMinus.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnPlus
            // 
            this.btnPlus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnPlus.Location = new System.Drawing.Point(93, 128);
            this.btnPlus.Name = "btnPlus";
            this.btnPlus.Size = new System.Drawing.Size(29, 29);
            this.btnPlus.TabIndex = 17;
            this.btnPlus.TabStop = false;
            this.btnPlus.Text = "+";
            this.btnPlus.Click += new System.EventHandler(this.btnPlus_Click);
            this.btnPlus.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnZero
            // 
            this.btnZero.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnZero.Location = new System.Drawing.Point(6, 128);
            this.btnZero.Name = "btnZero";
            this.btnZero.Size = new System.Drawing.Size(29, 29);
            this.btnZero.TabIndex = 16;
            this.btnZero.TabStop = false;
            this.btnZero.Text = "0";
            this.btnZero.Click += new System.EventHandler(this.btnZero_Click);
            this.btnZero.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnTwo
            // 
            this.btnTwo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnTwo.Location = new System.Drawing.Point(35, 99);
            this.btnTwo.Name = "btnTwo";
            this.btnTwo.Size = new System.Drawing.Size(29, 29);
            this.btnTwo.TabIndex = 15;
            this.btnTwo.TabStop = false;
            this.btnTwo.Text = "2";
            this.btnTwo.Click += new System.EventHandler(this.btnTwo_Click);
            this.btnTwo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnThree
            // 
            this.btnThree.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnThree.Location = new System.Drawing.Point(64, 99);
            this.btnThree.Name = "btnThree";
            this.btnThree.Size = new System.Drawing.Size(29, 29);
            this.btnThree.TabIndex = 14;
            this.btnThree.TabStop = false;
            this.btnThree.Text = "3";
            this.btnThree.Click += new System.EventHandler(this.btnThree_Click);
            this.btnThree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnMinus
            // 
            this.btnMinus.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnMinus.Location = new System.Drawing.Point(93, 99);
            this.btnMinus.Name = "btnMinus";
            this.btnMinus.Size = new System.Drawing.Size(29, 29);
            this.btnMinus.TabIndex = 13;
            this.btnMinus.TabStop = false;
            this.btnMinus.Text = "-";
            this.btnMinus.Click += new System.EventHandler(this.btnMinus_Click);
            this.btnMinus.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnOne
            // 
            this.btnOne.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnOne.Location = new System.Drawing.Point(6, 99);
            this.btnOne.Name = "btnOne";
            this.btnOne.Size = new System.Drawing.Size(29, 29);
            this.btnOne.TabIndex = 12;
            this.btnOne.TabStop = false;
            this.btnOne.Text = "1";
            this.btnOne.Click += new System.EventHandler(this.btnOne_Click);
            this.btnOne.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnBack
            // 
            this.btnBack.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnBack.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBack.Appearance.Options.UseFont = true;
            this.btnBack.Location = new System.Drawing.Point(35, 157);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(29, 29);
            this.btnBack.TabIndex = 22;
            this.btnBack.TabStop = false;
            this.btnBack.Text = "<";
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            this.btnBack.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnEqual
            // 
            this.btnEqual.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnEqual.Location = new System.Drawing.Point(64, 157);
            this.btnEqual.Name = "btnEqual";
            this.btnEqual.Size = new System.Drawing.Size(58, 29);
            this.btnEqual.TabIndex = 21;
            this.btnEqual.TabStop = false;
            this.btnEqual.Text = "=";
            this.btnEqual.Click += new System.EventHandler(this.btnEqual_Click);
            this.btnEqual.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btnClear.Location = new System.Drawing.Point(6, 157);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(29, 29);
            this.btnClear.TabIndex = 20;
            this.btnClear.TabStop = false;
            this.btnClear.Text = "C";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            this.btnClear.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            // 
            // tbValue
            // 
            this.tbValue.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.tbValue.Location = new System.Drawing.Point(6, 14);
            this.tbValue.Name = "tbValue";
            this.tbValue.Properties.ReadOnly = true;
            this.tbValue.Size = new System.Drawing.Size(116, 20);
            this.tbValue.TabIndex = 23;
            this.tbValue.Text = "0";
            // 
            // frmCalculator
            // 
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tbValue);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnEqual);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnDot);
            this.Controls.Add(this.btnPlusMinus);
            this.Controls.Add(this.btnPlus);
            this.Controls.Add(this.btnZero);
            this.Controls.Add(this.btnTwo);
            this.Controls.Add(this.btnThree);
            this.Controls.Add(this.btnMinus);
            this.Controls.Add(this.btnOne);
            this.Controls.Add(this.btnFive);
            this.Controls.Add(this.btnSix);
            this.Controls.Add(this.btnMultiply);
            this.Controls.Add(this.btnFour);
            this.Controls.Add(this.btnEight);
            this.Controls.Add(this.btnNine);
            this.Controls.Add(this.btnDivide);
            this.Controls.Add(this.btnSeven);
            this.MaximumSize = new System.Drawing.Size(130, 195);
            this.MinimumSize = new System.Drawing.Size(130, 195);
            this.Name = "frmCalculator";
            this.Size = new System.Drawing.Size(130, 195);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmCalculator_KeyDown);
            this.Leave += new System.EventHandler(this.CheckToHide);
            this.Load += new System.EventHandler(this.frmCalculator_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tbValue.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Event Handlers (18)

        // Events

        public event ValueChangedEvent ValueChanged = null;
        /// <summary>
        /// Raised with the typed char when a digit is appended, and with char 8 on backspace; a
        /// first digit that replaces the display raises only ValueChanged.
        /// </summary>
        public event System.Windows.Forms.KeyPressEventHandler NumberKeyPressed = null;
        /// <summary>
        /// Raised with the text "Error" when a division has a zero divisor.
        /// </summary>
        public event ErrorEvent ErrorOccured = null;

        // Methods

        private void btnNine_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('9');
        }

        /// <summary>
        /// Operator buttons take the same path as the numeric-pad operator keys.
        /// </summary>
        private void btnMultiply_Click(object sender, EventArgs e)
        {
            OperationKeyPressed("*");
        }
        private void btnOne_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('1');
        }
        private void btnMinus_Click(object sender, EventArgs e)
        {
            OperationKeyPressed("-");
        }
        private void btnThree_Click(object sender, EventArgs e)
        {

            OnNumberKeyPressed('3');
        }

        private void btnSeven_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('7');
        }
        private void btnEight_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('8');
        }

        private void btnPlus_Click(object sender, EventArgs e)
        {
            OperationKeyPressed("+");
        }
        private void btnTwo_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('2');
        }

        #endregion

        #region Numbers
        
        private void btnZero_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('0');
        }
        private void btnFive_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('5');
        }
        private void btnSix_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('6');
        }

        private void btnFour_Click(object sender, EventArgs e)
        {
            OnNumberKeyPressed('4');
        }
        #endregion

        #region Methods (17)

        private void btnDivide_Click(object sender, EventArgs e)
        {
            OperationKeyPressed("/");
        }

        /// <summary>
        /// Resets the operator state after computing. With startedNew false, further digits are
        /// appended to the result.
        /// </summary>
        internal void btnEqual_Click(object sender, EventArgs e)
        {
            // Example: 2 + 3 then equals gives 5; with startedNew false a following 4 turns the
            // text into "54" and Value into 54.
            PerformOperation();
            clickedOperator = "";

            startedNew = false;
            firstValue = 0.0;

            // edSvc is null when the control is not hosted in a property-grid drop-down.
            if (edSvc != null)
                edSvc.CloseDropDown(); 
        }

        /// <summary>
        /// On Leave the current value is kept. Only Escape restores previousValue.
        /// </summary>
        private void CheckToHide(object sender, EventArgs e)
        {
            // Cleared like on equals, so a later operator does not reuse a stale left operand.
            startedNew = false;
            firstValue = 0.0;
            this.Hide();
        }

        private void frmCalculator_Load(object sender, EventArgs e)
        {
            // Snapshot of the value handed in before any editing, restored by Escape.
            previousValue = this.Value;
        }

        /// <summary>
        /// Same effect as the onlyInteger constructor argument.
        /// </summary>
        public void SetInteger(bool set)
        {
            btnDot.Enabled = !set;
        }

        public void Show(string clickedOperator)
        {
            // IndexOf of an empty string is 0, so the Length check is what keeps "" and
            // multi-character strings such as "+-" from setting an operator. Example: Show("*")
            // with Value 6 sets firstValue 6 and waits for the right operand.
            if ("+-*/".IndexOf(clickedOperator) >= 0 && clickedOperator.Length == 1)
            {
                startedNew = true;
                firstValue = Value;
                this.clickedOperator = clickedOperator;
            }

            // With any other argument the control is just shown and the state is left as it is.
            base.Show();
        }

        /// <summary>
        /// Seeds the display, and the first typed digit then replaces the seeded value.
        /// </summary>
        public void Start(double value)
        {
            // startedNew is set first so the first typed digit replaces the seed; a seed equal to
            // the current value leaves the text untouched.
            startedNew = true;
            Value = value;
        }
        // Internal Methods

        internal void
        btnBack_Click(object sender, EventArgs e)
        {
            // Removes the last character and parses the rest, with an empty result or a lone sign
            // becoming 0.
            // Listeners get a backspace char (8) so they can mirror the deletion.
            if (tbValue.Text != "")
            {
                // Example: "-5" becomes "-", which counts as 0, and the setter then writes "0"
                // because the value changed from -5.
                tbValue.Text = tbValue.Text.Substring(0, tbValue.Text.Length - 1);
                if (tbValue.Text != "" && tbValue.Text != System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign) Value = IxsafenDoubleConverter.Parse(tbValue.Text);
                else Value = 0;

                if (NumberKeyPressed != null)
                    NumberKeyPressed(this, new System.Windows.Forms.KeyPressEventArgs((char)8));
            }
        }
        
        internal void btnDot_Click(object sender, System.EventArgs e)
        {
            // A new or empty operand starts from 0. A separator is added only when the text has none.
            if (startedNew || tbValue.Text == "")
            {
                // Value = 0 leaves the text as it is when the value is already 0, so "0" is also
                // written directly.
                Value = 0;
                tbValue.Text = "0";
            }
            if (!tbValue.Text.Contains(
                System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator))
            {
                tbValue.Text += System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // Cleared so the following digit is appended after the separator instead of
                // replacing the number.
                startedNew = false;
            }
        }
        internal void btnPlusMinus_Click(object sender, System.EventArgs e)
        {
            // Negating 0 gives a value equal to 0, so the setter does nothing and the display
            // stays "0".
            Value = -Value;
        }
        internal void btnClear_Click(object sender, System.EventArgs e)
        {
            clickedOperator = "";
            Value = 0;
            // Value = 0 does not touch the text when the value is already 0, so the display is
            // reset explicitly.
            tbValue.Text = "0";
            // The next digit replaces the "0" instead of being appended to it.
            startedNew = true;
        }
        /// <summary>
        /// Example: 2, +, then - before any digit: the + is dropped, PerformOperation sets
        /// firstValue to 2 again, and "-" becomes pending.
        /// </summary>
        internal void OperationKeyPressed(string key)
        {
            // When no digit has been typed since the last operator, the pending operator is
            // dropped without running, and the new key replaces it.
            if (startedNew) clickedOperator = "";
            PerformOperation();
            clickedOperator = key;
        }

        /// <summary>
        /// While startedNew is set, the first key replaces the displayed value. After that, each
        /// key is appended to the text and the whole text is parsed again.
        /// </summary>
        internal void OnNumberKeyPressed(char key)
        {
            if (startedNew)
            {
                // Reached only when the caller passes the culture separator character; all digit
                // paths in this class pass '0' to '9'.
                if (key == (System.Convert.ToChar(
                    System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)))
                {

                    Value = 0;
                    NumberKeyPressed(this, new System.Windows.Forms.KeyPressEventArgs(key));
                    startedNew = false;
                }
                else
                {
                    // Example: after 2 +, pressing 7 sets Value to 7 while firstValue stays 2.
                    Value = IxsafenDoubleConverter.Parse(key.ToString());
                    startedNew = false;
                }
            }
            else
            {
                // Digits append only in this branch, so startedNew must be cleared before typing
                // can extend a number.
                tbValue.Text += key.ToString();

                // Example: text "1" plus '2' gives "12", which is parsed to 12.
                Value = IxsafenDoubleConverter.Parse(tbValue.Text);

                if (NumberKeyPressed != null)
                    NumberKeyPressed(this, new System.Windows.Forms.KeyPressEventArgs(key));
            }
        }


        // Private Methods

        private void frmCalculator_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // After Escape the switch below still runs but has no Escape case.
            if (e.KeyData == Keys.Escape)
            {
                startedNew = false;
                firstValue = 0.0;
                this.Value = previousValue;
                this.Hide();
            }

            // KeyData includes modifiers, so Shift+D8 or Ctrl+D1 match no case here. Keys.Decimal
            // is only the numeric-pad key.
            switch (e.KeyData)
            {
                case Keys.NumPad0:
                case Keys.D0: OnNumberKeyPressed('0'); break;

                case Keys.NumPad1:
                case Keys.D1: OnNumberKeyPressed('1'); break;

                case Keys.NumPad2:
                case Keys.D2: OnNumberKeyPressed('2'); break;

                case Keys.NumPad3:
                case Keys.D3: OnNumberKeyPressed('3'); break;

                case Keys.NumPad4:
                case Keys.D4: OnNumberKeyPressed('4'); break;

                case Keys.NumPad5:
                case Keys.D5: OnNumberKeyPressed('5'); break;

                case Keys.NumPad6:
                case Keys.D6: OnNumberKeyPressed('6'); break;

                case Keys.NumPad7:
                case Keys.D7: OnNumberKeyPressed('7'); break;

                case Keys.NumPad8:
                case Keys.D8: OnNumberKeyPressed('8'); break;

                case Keys.NumPad9:
                case Keys.D9: OnNumberKeyPressed('9'); break;

                case Keys.Decimal: btnDot_Click(null, EventArgs.Empty); break;
                // Goes through the equals handler, so it also closes the drop-down when edSvc is
                // set.
                case Keys.Enter: btnEqual_Click(this, new EventArgs()); break;
                case Keys.Back: btnBack_Click(this, EventArgs.Empty); break;
                case Keys.Add: OperationKeyPressed("+"); break;
                case Keys.Divide: OperationKeyPressed("/"); break;
                case Keys.Multiply: OperationKeyPressed("*"); break;
                case Keys.Subtract: OperationKeyPressed("-"); break;
            }
        }

        /// <summary>
        /// Applies the pending operator as firstValue op Value. It then makes the result the new
        /// left operand, so chained keys accumulate: with 2 + 3, pressing * computes 5 and waits
        /// for the next operand.
        /// </summary>
        private void PerformOperation()
        {
            // An empty operator skips the arithmetic but still runs the two steps after the
            // switch.
            if (clickedOperator != "")
            {
                switch (clickedOperator)
                {
                    case "/":
                        // With a zero divisor the value stays as it is, and only ErrorOccured is
                        // raised.
                        if (Value != 0) Value = firstValue / Value;
                        else { if (ErrorOccured != null) ErrorOccured(this, "Error"); }
                        break;
                    case "*":
                        Value = firstValue * Value;
                        break;
                    case "-":
                        Value = firstValue - Value;
                        break;
                    case "+":
                        Value = firstValue + Value;
                        break;
                        
                }
            }
            // The next digit starts a fresh operand instead of being appended to the result.
            startedNew = true;
            // Also runs without an operator, so the first operator key captures the shown number.
            // Example: display 6, press * and firstValue becomes 6.
            firstValue = Value;
        }

        #endregion

        // In a property grid's drop-down the grid focuses the host (NumberUI, which passes the keys on); the text box focused
        // first, as Mono allows before the drop-down is on screen, would then get a Leave that hides the calculator.
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Only a standalone calculator takes focus itself; in a drop-down, focus stays with
            // the host.
            if (edSvc == null) tbValue.Focus();
            base.OnVisibleChanged(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            if (edSvc == null) tbValue.Focus();
            base.OnLoad(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Raises ValueChanged before storing, so a handler that reads Value still sees the old
        /// number. Nothing happens when the value is unchanged, so the display is not refreshed
        /// either.
        /// </summary>
        public double Value
        {
            set
            {
                // Writing the same number raises no ValueChanged and leaves the display text
                // unchanged.
                if (calcValue != value)
                {
                    if (ValueChanged != null) ValueChanged(this, value);

                    calcValue = value;

                    // Non-zero values use a custom format with many optional decimals, which
                    // writes no exponent and no trailing zeros, e.g. 2.5 as "2.5" using the
                    // culture separator.
                    if (value == 0)
                        tbValue.Text = value.ToString();
                    else
                        tbValue.Text = value.ToString("0.##################################################################");
                }
            }
            get
            {
                return calcValue;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }
        /// <summary>
        /// Set by the first constructor; when not null, equals closes its drop-down.
        /// </summary>
        public System.Windows.Forms.Design.IWindowsFormsEditorService edSvc;
    }
}
