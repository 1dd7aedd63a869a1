/*
 * Shows and edits the main product linked to one bound database row inside a designed form. The
 * form passes the whole object list to SetObjects, and the control takes the entry at its own
 * Index. UpdateControls then fills the read-only text box and the picture from that row's
 * MainProduct, and enables the buttons according to whether a product is linked and whether the
 * row allows manual editing. The buttons open the product card, link an existing object picked
 * from the row's chapter, create a new one, or clear the link, and each then redraws and raises
 * OnChanged. Save writes the linked product when the form is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Calculation.BaseControls;
using Calculation.Database;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using Calculation.Controls.Dialogs;
using Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
    [ToolboxBitmap(typeof(FormTextBox), "ToolBox.environment.png")]
    public class FormMainProductControl : BaseFormControl, IDataFormElement, IShowElement, IDataFormSaveable
    {
        private FormTypeDescriptorContext context;
        private FormServiceProvider service;

        public FormMainProductControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true for PropName, ControlText and ControlFont, which hides them from the
        /// designer's property list; any other name goes to the base filter.
        /// </summary>
        public override bool FilterProp(string name)
        {
            string[] propNames = new string[]
            {
                "PropName",
                "ControlText",
                "ControlFont"
            };
            List<string> deniedProp = new List<string>();
            deniedProp.AddRange(propNames);
            if (deniedProp.Contains(name))
                return true;

            return base.FilterProp(name);

        }


        /// <summary>
        /// Passes through to the inner text box; once an object is bound, UpdateControls overwrites
        /// whatever text was set here.
        /// </summary>
        [DisplayName("Текст")]
        [Category("Общие")]
        public string ControlText
        {
            get
            {
                return ixsafenTextBox1.Text;
            }
            set
            {
                ixsafenTextBox1.Text = value;
            }
        }
      
        [DisplayName("Шрифт")]
        [Category("Общие")]
        public Font ControlFont
        {
            get
            {
                return ixsafenTextBox1.Font;
            }
            set
            {
                ixsafenTextBox1.Font = value;
            }
        }
        #region IDataFormElement Members


        /// <summary>
        /// Set to true while UpdateControls writes to the child controls, and cleared again in its
        /// finally block.
        /// </summary>
        private bool lockChanged;
        private DBObject obj;
        private DBObjectList objects;

        /// <summary>
        /// Stores the list and marks the control as bound even when the list is null or shorter
        /// than Index. In that case obj keeps its previous value and nothing is redrawn. Example:
        /// with 3 objects and Index 2, obj becomes objects[2]; with Index 3 nothing is picked.
        /// </summary>
        void IDataFormElement.SetObjects(DBObjectList objs)
        {
            try
            {
                objects = objs;
                objectSetted = true;
                if (objects != null && objects.Count > this.Index)
                {
                    obj = objects[Index];
                    UpdateControls();
                }
            
            }
            finally
            {
            }
        }

        /// <summary>
        /// Becomes true on the first SetObjects call and is not reset anywhere in this class;
        /// UpdateControls does nothing until then.
        /// </summary>
        private bool objectSetted = false;
        bool IDataFormElement.ObjectSetted
        {
            get { return objectSetted; }
        }

        #endregion

        public override void Refresh()
        {
            UpdateControls();
            base.Refresh();
        }

        /// <summary>
        /// The getter returns null unless the bound object is an ObjectBase with a linked product.
        /// The setter does nothing when the bound object is not an ObjectBase.
        /// </summary>
        private ObjectBase MainProduct
        {
            get
            {
                ObjectBase res = null;
                if (obj != null)
                {
                    var row = obj as ObjectBase;
                    if (row != null)
                    {
                        if (row.MainProduct != null)
                        {
                            res = row.MainProduct;
                          
                        }
                    }
                }
                return res;
            }
            set
            {
                var row = obj as ObjectBase;
                if (row != null)
                {
                    row.MainProduct = value;
                }
            }
        }

        bool hidded = false;
        public bool Hidded
        {
            get
            {
                return hidded;
            }
            set
            {
                hidded = value;
            }
        }
        
        /// <summary>
        /// The control is active only for an ObjectBase row whose chapter key is not empty. For any
        /// other object, or for a row with no object, every part is disabled and cleared.
        /// </summary>
        public void UpdateControls()
        {
            if (!objectSetted)
                return;
            var row = obj as ObjectBase;
            if (row != null && row.Chapter.KeyChapter!=string.Empty)
            {
                lockChanged = true;
                try
                {
                    var main = MainProduct;
                    if (main != null)
                    {
                        ixsafenTextBox1.Text = main.Caption;
                        pictureBox1.Image = main.Chapter.Image as Image;
                    }
                    else
                    {
                        pictureBox1.Image = null;
                        ixsafenTextBox1.Text = "";
                    }
                    // The text cannot be typed in; the product changes only through the buttons.
                    ixsafenTextBox1.ReadOnly = true;
                    ixsafenTextBox1.Enabled = true;
                    // Card needs a linked product. Add needs edit rights. New also requires that
                    // no product is linked yet. Remove needs both a product and edit rights.
                    bCard.Enabled = main != null;

                    bAdd.Enabled = obj.CanManualEdit();
                    bNew.Enabled = obj.CanManualEdit() && main == null;
                    bRemove.Enabled = main != null && obj.CanManualEdit();
                }
                finally
                {
                    lockChanged = false;
                }


            }
            else
            {

                ixsafenTextBox1.Enabled = false;
                ixsafenTextBox1.Text = "";
                bCard.Enabled = false;
                bAdd.Enabled = false;
                bNew.Enabled = false;
                bRemove.Enabled = false;
                pictureBox1.Image = null;
            }
        }

        /// <summary>
        /// Redraws each time the control becomes visible, so changes made while it was hidden are
        /// shown.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible)
                UpdateControls();
          
        }

        /// <summary>
        /// Opens the product's card modally on the cached object. The control redraws afterwards
        /// because the card may have changed the caption or image.
        /// </summary>
        private void bCard_Click(object sender, EventArgs e)
        {
            ObjectBase main = MainProduct;
            if (main != null)
            {
                var form = new CardForm();
                form.CurrentObject = main;
                form.UseCachedObject = true;
                form.ShowDialog();
                form.Dispose();
            }
            UpdateControls();
        }
       /// <summary>
       /// Finds the chapter by the row's own chapter key and offers a single-select link dialog
       /// over it. Nothing changes when the dialog is cancelled, nothing is selected, or the
       /// selection is not an ObjectBase.
       /// </summary>
       private void bAdd_Click(object sender, EventArgs e)
        {
             var row = obj as Row;
            if (row != null)
            {
                   
              var chapter = Calculation.Database.Part.CommonPart.FindChapter(row.Chapter.KeyChapter);
              if (chapter != null)
              {
                  var form = new LinkDialog(chapter,IxsafenDateTime.MaxTime);
                  form.MultiSelect = false;
                  if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK && form.SelectedRows.Count > 0)
                  {
                      var mainProduct = form.SelectedRows[0] as ObjectBase;
                      if (mainProduct != null)
                      {
                          // The link is set before SetFromMainProduct is called, so the helper
                          // sees the new product on the row. The whole FormControl is then
                          // refreshed so that other elements on the form redraw after the helper
                          // call.
                          MainProduct = mainProduct;
                          Calculation.Database.MainProductHelper.SetFromMainProduct(row);
                          UpdateControls();
                          FormControl.Refresh();
                          OnChanged();
                          
                      }
                  }
                  form.Dispose();
              }
            }
        }

        /// <summary>
        /// Removes only the link; the object that was linked is not deleted here.
        /// </summary>
        private void bRemove_Click(object sender, EventArgs e)
        {
            MainProduct = null;
            UpdateControls();
            OnChanged();
        }

        /// <summary>
        /// Creates a new object in the row's chapter, links it, and passes the row and the new
        /// object, cast to Row, to SetToMainProduct. UpdateControls and OnChanged run even when no
        /// chapter is found.
        /// </summary>
        private void bNew_Click(object sender, EventArgs e)
        {
            var row = obj as Row;
            if (row != null)
            {

                var chapter = Calculation.Database.Part.CommonPart.FindChapter(row.Chapter.KeyChapter) as Calculation.Database.Chapter;
                if (chapter != null)
                {
                    var main = chapter.CreateObject();
                    row.MainProduct = main;
                    Calculation.Database.MainProductHelper.SetToMainProduct(row, main as Row);


                }
            }
            UpdateControls();
            OnChanged();
        }

      

        #region IDataFormSaveable Members

        /// <summary>
        /// Saves only the linked product, passing false to Save; the bound row itself is not saved
        /// by this control.
        /// </summary>
        void IDataFormSaveable.Save()
        {
            if(MainProduct != null)
            {
              MainProduct.Save(false);
              
            }
          
        }

        #endregion

        #region IDataFormElement Members


        /// <summary>
        /// Acts only when index equals this control's Index and the list holds that position. It
        /// replaces the entry and reruns SetObjects so that obj and the display follow the new
        /// object; calls for any other index are ignored.
        /// </summary>
        void IDataFormElement.SetObject(DBObject obj, int index)
        {
            if (objects != null && objects.Count > index)
            {
                if (index == this.Index)
                {
                    objects[index] = obj;
                    ((IDataFormElement)this).SetObjects(objects);
                }
            }
        }

        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private IxsafenTextBox ixsafenTextBox1;
        private IxsafenButton bCard;
        private IxsafenButton bAdd;
        private IxsafenButton bRemove;
        private System.Windows.Forms.PictureBox pictureBox1;
        private IxsafenButton bNew;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays the picture out at the left, then the text box, then the Card, New, Add and Remove
        /// buttons, each 22 pixels wide, in a strip 272 by 22 pixels. The text box and buttons stay
        /// anchored so the text box stretches on resize.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMainProductControl));
            this.ixsafenTextBox1 = new IxsafenTextBox();
            this.bCard = new IxsafenButton();
            this.bAdd = new IxsafenButton();
            this.bRemove = new IxsafenButton();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.bNew = new IxsafenButton();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // ixsafenTextBox1
            // 
            this.ixsafenTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ixsafenTextBox1.Location = new System.Drawing.Point(18, 1);
            this.ixsafenTextBox1.Name = "ixsafenTextBox1";
            this.ixsafenTextBox1.Size = new System.Drawing.Size(168, 20);
            this.ixsafenTextBox1.TabIndex = 0;
            this.ixsafenTextBox1.Text = "ixsafenTextBox1";
            // 
            // bCard
            // 
            this.bCard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bCard.Location = new System.Drawing.Point(186, 0);
            this.bCard.Name = "bCard";
            this.bCard.Size = new System.Drawing.Size(22, 22);
            this.bCard.TabIndex = 1;
            this.bCard.Values.Image = ((System.Drawing.Image)(resources.GetObject("bCard.Values.Image")));
            this.bCard.Values.Text = "ixsafenButton1";
            this.bCard.Click += new System.EventHandler(this.bCard_Click);
            // 
            // bAdd
            // 
            this.bAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bAdd.Location = new System.Drawing.Point(228, 0);
            this.bAdd.Name = "bAdd";
            this.bAdd.Size = new System.Drawing.Size(22, 22);
            this.bAdd.TabIndex = 1;
            this.bAdd.Values.Image = ((System.Drawing.Image)(resources.GetObject("bAdd.Values.Image")));
            this.bAdd.Values.Text = "ixsafenButton1";
            this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
            // 
            // bRemove
            // 
            this.bRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bRemove.Location = new System.Drawing.Point(250, 0);
            this.bRemove.Name = "bRemove";
            this.bRemove.Size = new System.Drawing.Size(22, 22);
            this.bRemove.TabIndex = 1;
            this.bRemove.Values.Image = ((System.Drawing.Image)(resources.GetObject("bRemove.Values.Image")));
            this.bRemove.Values.Text = "ixsafenButton1";
            this.bRemove.Click += new System.EventHandler(this.bRemove_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(0, 2);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(18, 18);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // bNew
            // 
            this.bNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.bNew.Location = new System.Drawing.Point(207, 0);
            this.bNew.Name = "bNew";
            this.bNew.Size = new System.Drawing.Size(22, 22);
            this.bNew.TabIndex = 1;
            this.bNew.Values.Image = ((System.Drawing.Image)(resources.GetObject("bNew.Values.Image")));
            this.bNew.Values.Text = "ixsafenButton1";
            this.bNew.Click += new System.EventHandler(this.bNew_Click);
            // 
            // FormMainProductControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.bRemove);
            this.Controls.Add(this.bAdd);
            this.Controls.Add(this.bNew);
            this.Controls.Add(this.bCard);
            this.Controls.Add(this.ixsafenTextBox1);
            this.Name = "FormMainProductControl";
            this.Size = new System.Drawing.Size(272, 22);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
