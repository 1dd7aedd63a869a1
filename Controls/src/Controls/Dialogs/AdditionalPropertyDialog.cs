/*
 * A dialog that adds or edits an additional property through an embedded AdditionalPropertyEditor.
 * The OK button is enabled by CanPropertyCreate, checked first in the constructor and again on
 * each AdditionalPropertyChanged event. The handler is attached in the constructor and detached in
 * Dispose. In add mode the check needs ParentObject, so OK stays disabled until a change event
 * comes after ParentObject is set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Calculation.BaseControls;
using Calculation.Controls;
using Calculation.Controls.FormsDesigner.SystemControls;
using Calculation.Database;
using Calculation.Database.Filters;
using Calculation.Service;
using Calculation.Controls.FormsDesigner;
using Calculation.Controls.DataGrid;

namespace Controls.Dialogs
{
    public class AdditionalPropertyDialog : OKCancelDialog
    {
        private AdditionalPropertyEditor valuePropertyEditor1;

        private DBObject parentObject = null;

        public DBObject ParentObject
        {
            get { return parentObject; }
            set { parentObject = value; }
        }

        /// <summary>
        /// Passing true detaches the change handler and false attaches it; Dispose calls it with
        /// true so the editor holds no reference to the disposed dialog.
        /// </summary>
        protected virtual void RecreateEventsHandlers(bool reset)
        {
            if (reset)
            {
                this.valuePropertyEditor1.AdditionalPropertyChanged -= new EventHandler(this.propEditor_PropertyChanged);
            }
            else
            {
                this.valuePropertyEditor1.AdditionalPropertyChanged += new EventHandler(this.propEditor_PropertyChanged);
            }
        }

        public AdditionalProperty Property
        {
            get { return this.valuePropertyEditor1.Property; }
            // Setting a property switches the caption from the designer's adding title to the
            // editing title.
            set
            {
                this.valuePropertyEditor1.Property = value;
                this.Text = "Редактирование дополнительных параметров";
            }
        }

        public AdditionalPropertyDialog()
        {
            this.InitializeComponent();
            this.okCancelBar.OK.Enabled = CanPropertyCreate();
            RecreateEventsHandlers(false);
        }

        protected override void OnClosed(EventArgs e)
        {            
        }

        //для обновления состояния кнопки OK в зависимости от введенного текста
        private void propEditor_PropertyChanged(object sender, EventArgs e)
        {
            this.okCancelBar.OK.Enabled = CanPropertyCreate();
        }

        /// <summary>
        /// In edit mode OK is always allowed. In add mode a parent object, a non-empty name and a
        /// non-empty template caption are all required, and the parent must not already have an
        /// additional property with that name.
        /// </summary>
        private bool CanPropertyCreate()
        {
            if( valuePropertyEditor1.IsAddAdditionalProperty)
            {
                bool result = false;
                if (parentObject != null && !DevExpress.XtraPrinting.Native.Helper.IsEmpty(Property.Name) && !DevExpress.XtraPrinting.Native.Helper.IsEmpty(Property.PropertyTemplate.Caption))
                {
                    // The parent is assumed to implement IElementWithProperties so its
                    // RowPropertyHelper can be searched for a name clash.
                    result = ((parentObject as IElementWithProperties).RowPropertyHelper.GetAdditionalProperty(Property.Name) == null);
                }
                return result;
            }
            else return true;
        }
        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The handler is detached before the components are disposed.
            RecreateEventsHandlers(true);
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.valuePropertyEditor1 = new Calculation.Controls.FormsDesigner.SystemControls.AdditionalPropertyEditor();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.valuePropertyEditor1);
            this.panel1.Size = new System.Drawing.Size(694, 400);
            // 
            // okCancelBar
            // 
            this.okCancelBar.Location = new System.Drawing.Point(0, 400);
            this.okCancelBar.Size = new System.Drawing.Size(694, 49);
            // 
            // valuePropertyEditor1
            // 
            this.valuePropertyEditor1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.valuePropertyEditor1.Appearance.Options.UseBackColor = true;
            this.valuePropertyEditor1.AutoScroll = true;
            this.valuePropertyEditor1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.valuePropertyEditor1.Location = new System.Drawing.Point(0, 0);
            this.valuePropertyEditor1.Margin = new System.Windows.Forms.Padding(0);
            this.valuePropertyEditor1.Name = "valuePropertyEditor1";
            this.valuePropertyEditor1.Property = null;
            this.valuePropertyEditor1.Size = new System.Drawing.Size(694, 400);
            this.valuePropertyEditor1.TabIndex = 0;
            // 
            // AdditionalPropertyDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(694, 449);
            this.Name = "AdditionalPropertyDialog";
            this.Text = "Добавление дополнительных параметров";
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        private System.ComponentModel.IContainer components = null;
        #endregion
    }
}
