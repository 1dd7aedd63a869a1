/*
 * A dialog for the position, indents and size of an item, built from eight float editors placed in
 * three groups by the designer code. Each public property reads or writes one editor's Value, and
 * each Changed property reads or writes that editor's ValueChanged flag, so the form keeps no
 * copies of these values. Six of the editors carry a button that opens an item picker and copies
 * the matching value from a chosen rectangle into that editor. The constructor must run
 * InitializeComponent first, because every property goes through the editors it creates.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QuadeDor.Items;
using DevExpress.XtraEditors.Controls;

namespace QuadeDor.Forms
{
    public partial class MoveForm : BaseDialogForm
    {
        /// <summary>
        /// Document item handed to the selection dialog each time an editor button is pressed.
        /// </summary>
        private DocumentItem DocItem;
        public MoveForm(DocumentItem DI)
            : base()
        {
            InitializeComponent();
            // Starting values: the offset is (0, 0) while the four indents and both sizes start as
            // NaN.
            this.Offset = new PointF(0, 0);
            this.IndentBottom = float.NaN;
            this.IndentLeft = float.NaN;
            this.IndentRight = float.NaN;
            this.IndentTop = float.NaN;
            this.ObjHeight = float.NaN;
            this.ObjWidth = float.NaN;
            // The flags are cleared after the values are assigned, which also overrides the true
            // set in the designer, so a new form reports no field as changed until a caller or a
            // button click sets a flag.
            this.tbHeight.ValueChanged = false;
            this.tbOffBottom.ValueChanged = false;
            this.tbOffLeft.ValueChanged = false;
            this.tbOffRight.ValueChanged = false;
            this.tbOffTop.ValueChanged = false;
            this.tbWidth.ValueChanged = false;
            this.tbX.ValueChanged = false;
            this.tbY.ValueChanged = false;
            DocItem = DI;
        }

        #region Public Props
        public float IndentTop
        {
            get
            {
                return tbOffTop.Value;
            }
            set
            {
                tbOffTop.Value = value;
            }
        }


        /// <summary>
        /// Callers can check this to see whether the top indent was set; the flag is stored in the
        /// editor, so any code that sets the editor's flag shows up here too.
        /// </summary>
        public bool IndentTopChanged
        {
            get
            {
                return tbOffTop.ValueChanged;
            }
            set
            {
                tbOffTop.ValueChanged = value;
            }
        }


        public float IndentLeft
        {
            get
            {
                return tbOffLeft.Value;
            }
            set
            {
                tbOffLeft.Value = value;
            }
        }

        public bool IndentLeftChanged
        {
            get
            {
                return tbOffLeft.ValueChanged;
            }
            set
            {
                tbOffLeft.ValueChanged = value;
            }
        }


        public float IndentBottom
        {
            get
            {
                return tbOffBottom.Value;
            }
            set
            {
                tbOffBottom.Value = value;
            }
        }


        public bool IndentBottomChanged
        {
            get
            {
                return tbOffBottom.ValueChanged;
            }
            set
            {
                tbOffBottom.ValueChanged = value;
            }
        }


        public float IndentRight
        {
            get
            {
                return tbOffRight.Value;
            }
            set
            {
                tbOffRight.Value = value;
            }
        }


        public bool IndentRightChanged
        {
            get
            {
                return tbOffRight.ValueChanged;
            }
            set
            {
                tbOffRight.ValueChanged = value;
            }
        }


        /// <summary>
        /// Offset has no Changed flag; the getter builds a new PointF from the two editors on each
        /// call, and the setter writes X and then Y.
        /// </summary>
        public PointF Offset
        {
            get
            {
                return new PointF(tbX.Value, tbY.Value);
            }
            set
            {
                tbX.Value = value.X;
                tbY.Value = value.Y;
            }
        }


        public float ObjHeight
        {
            get
            {
                return tbHeight.Value;
            }
            set
            {
                tbHeight.Value = value;
            }
        }


        public bool ObjHeightChanged
        {
            get
            {
                return tbHeight.ValueChanged;
            }
            set
            {
                tbHeight.ValueChanged = value;
            }
        }


        public float ObjWidth
        {
            get
            {
                return tbWidth.Value;
            }
            set
            {
                tbWidth.Value = value;
            }
        }


        public bool ObjWidthChanged
        {
            get
            {
                return tbWidth.ValueChanged;
            }
            set
            {
                tbWidth.ValueChanged = value;
            }
        }

        #endregion

        /// <summary>
        /// Shared by the buttons on the indent, width and height editors; tbX and tbY have no
        /// button, so no branch handles them.
        /// </summary>
        private void tb_Properties_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            BaseItemsList items = SelectItemsForm.Execute(DocItem);
            // A null result, an empty list, or a first item of another type leaves every editor as
            // it was; only the first picked item is ever used.
            if (items != null && items.Count > 0 && items.First() is RectangleItem)
            {
                // The condition above admits only a RectangleItem as the first pick, so the "as"
                // cast below never gives null.
                RectangleItem selectedItem = items.First() as RectangleItem;
                // The sender is compared with each editor to choose which single value to copy; a
                // sender that matches none changes nothing.
                if (sender == tbHeight)
                {
                    ObjHeight = selectedItem.Height;
                    ObjHeightChanged = true;
                }
                else if (sender == tbOffBottom)
                {
                    IndentBottom = selectedItem.IndentBottom;
                    IndentBottomChanged = true;
                }
                else if (sender == tbOffLeft)
                {
                    IndentLeft = selectedItem.IndentLeft;
                    IndentLeftChanged = true;
                }
                else if (sender == tbOffRight)
                {
                    IndentRight = selectedItem.IndentRight;
                    IndentRightChanged = true;
                }
                else if (sender == tbOffTop)
                {
                    IndentTop = selectedItem.IndentTop;
                    IndentTopChanged = true;
                }
                else if (sender == tbWidth)
                {
                    ObjWidth = selectedItem.Width;
                    // Setting the flag with the value makes a picked value count as a change, e.g.
                    // picking a rectangle 50 wide from tbWidth's button leaves ObjWidth 50 and
                    // ObjWidthChanged true.
                    ObjWidthChanged = true;
                }
            }
        }


    }
}
