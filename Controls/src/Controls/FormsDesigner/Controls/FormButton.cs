/*
 * A DevExpress SimpleButton for forms that keeps its caption and image in a ButtonValues object,
 * reports fixed size limits to layout through IXtraResizableControl, and reports a long press in
 * the mouse-up arguments. OnMouseDown records the press time and OnMouseUp measures the time held;
 * a press held longer than one second reaches the base handler with the rounded-up seconds as its
 * click count. The Text and Image setters write to both Values and the base control, while the
 * getters prefer the value stored in Values.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Calculation.Database;
using System.ComponentModel;
using Calculation.BaseControls;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.Utils.Controls;
using Calculation.Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormButton), "ToolBox.Control-Push Button.png")]
    public class FormButton : SimpleButton, IXtraResizableControl, IShowElement
    {
        private BaseControls.Toolkit.ButtonValues _buttonValues;
        /// <summary>
        /// Starts at DateTime.MaxValue so that a mouse-up with no recorded press gives a negative
        /// span, which fails the one-second test and passes the original arguments through
        /// unchanged.
        /// </summary>
        private DateTime mouseDownStart = DateTime.MaxValue;
        public FormButton()
        {
            _buttonValues = new BaseControls.Toolkit.ButtonValues();
        }
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
        }
        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            mouseDownStart = DateTime.Now;
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            var e2 = e;
            // Example: a press held 2.3 seconds gives TotalSeconds 2.3, so the new arguments carry
            // Clicks = 3; a press of 0.8 seconds keeps the original arguments.
            TimeSpan sydney = DateTime.Now - mouseDownStart;
            if (sydney.TotalSeconds > 1)
            {
                e2 = new MouseEventArgs(e.Button, (int)Math.Ceiling(sydney.TotalSeconds), e.X, e.Y, e.Delta);
            }

            base.OnMouseUp(e2);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        public override string Text
        {
            get
            {
                // Falls back to the base caption when the stored text is null, empty or the
                // literal "Button".
                if (Values != null && Values.Text != null && Values.Text != string.Empty && Values.Text != "Button") return Values.Text;
                else return base.Text;
            }
            set
            {
                // Values is never null here, because the constructor creates it and the property
                // has no setter.
                Values.Text = value;
                base.Text = value;
            }
        }

        public override Image Image
        {
            get
            {
                // Only a non-null stored image overrides the base image, so a null assignment
                // leaves the base image showing.
                if (Values != null && Values.Image != null) return Values.Image;
                else return base.Image;
            }
            set
            {
                Values.Image = value;
                base.Image = value;
            }
        }

        #region ' public ButtonValues Values '
        /// <summary>
        /// Hidden serialization keeps the designer from writing code for this object; the caption
        /// and image persist through the Text and Image properties instead.
        /// </summary>
        [Category("Visuals")]
        [Description("Button values")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public BaseControls.Toolkit.ButtonValues Values
        {
            get
            {
                return _buttonValues;
            }
        }
        #endregion

        #region ' bool IXtraResizableControl.IsCaptionVisible; '
        bool IXtraResizableControl.IsCaptionVisible
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region ' event EventHandler IXtraResizableControl.Changed; '
        /// <summary>
        /// The empty accessors drop every handler, so the layout is never told that the size limits
        /// changed.
        /// </summary>
        event EventHandler IXtraResizableControl.Changed
        {
            add { }
            remove { }
        }
        #endregion

        #region ' Size IXtraResizableControl.MaxSize; '
        /// <summary>
        /// Fixed limits: layout may size the button between 20×20 and 1000×1000 pixels.
        /// </summary>
        Size IXtraResizableControl.MaxSize
        {
            get { return new Size(1000, 1000); }
        }
        #endregion

        #region ' Size IXtraResizableControl.MinSize; '
        Size IXtraResizableControl.MinSize
        {
            get { return new Size(20, 20); }
        }

        #endregion

        public bool Hidded
        {
            get;
            set;
        }
    }
}
