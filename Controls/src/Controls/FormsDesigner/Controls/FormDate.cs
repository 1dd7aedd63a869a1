/*
 * A data-bound date editor for the forms designer. SetObjects takes the object at Index from the
 * list and finds its browsable property named PropName. UpdateControls then copies that property's
 * value into the DevExpress DateEdit. User edits go back through EditValueChanging, which writes
 * the value via the descriptor and raises OnChanged; lockChanged blocks that write-back while
 * UpdateControls fills the editor. UpdateControls does nothing until SetObjects has run, and
 * outside design mode it hides the control when no property matches.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using DevExpress.Utils.Controls;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors;
using Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
	[ToolboxBitmap(typeof(FormDate), "ToolBox.WorkCalendar.png")]
	public class FormDate : BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, IXtraResizableControl
	{
		/// <summary>
		/// Descriptor of the bound property; null when no object is bound or no browsable property
		/// matches PropName.
		/// </summary>
		private PropertyDescriptor pd;
      private FormTypeDescriptorContext context;
      private FormServiceProvider service;
		private bool lockChanged;
		private DBObject obj;
		private DBObjectList objects;
		string propName;
		private DevExpress.XtraEditors.DateEdit dateTimePicker;
		private System.ComponentModel.IContainer components = null;

		public FormDate()
		{
			InitializeComponent();
		}

	   public override bool FilterProp(string name)
      {
         // Returns true for these three names and otherwise defers to the base class.
         string[] a = new string[] { "PropName", "ControlText", "ControlFont" };
         List<string> list = new List<string>();
         list.AddRange(a);
         bool b = list.Contains(name);
         if (b)
            return true;
         else
            return base.FilterProp(name);
      }

		void IDataFormElement.SetObjects(DBObjectList objs)
      {
         try
         {
            
            objects = objs;
            // Set even for a null or too short list, so the UpdateControls calls below still run
            // and can hide the control.
            objectSetted = true;
            // For example, with Count 2 and Index 2 the else branch clears the object and
            // descriptor, so the editor is disabled.
            if (objects != null && objects.Count > Index)
            {
               obj = objects[Index];
               PropertyDescriptorCollection allPropertiesColl = TypeDescriptor.GetProperties(obj);

               pd = null;
               // Get a collection of the property descriptors for the data class.
               foreach (PropertyDescriptor prop in allPropertiesColl)
               {
                  // The first exact, browsable name match wins; a matching property that is not
                  // browsable leaves pd null.
                  if (prop.Name == PropName && prop.IsBrowsable)
                  {
                     pd = prop;
                     break;
                  }
               }

               // Create the context for the property.
               if (pd != null)
               {
                  context = new FormTypeDescriptorContext(obj, pd);
               }
               else
               {
                  context = null;
               }

               UpdateControls();
            }
            else
            {
               objects = null;
               obj = null;

               pd = null;
               UpdateControls();

            }
         }
         finally
         {
         }
      }

	   bool IDataFormElement.ObjectSetted
	   {
         get { return objectSetted;}
	   }

	   public override void Refresh()
      {
         UpdateControls();
         base.Refresh();
      }

	   private bool hidded = false;

	   public bool Hidded
      {
         get { return hidded; }
         set { hidded = value; }
      }

	   private bool objectSetted = false;

	   public void UpdateControls()
      {
         if (!objectSetted)
            return;
         
         if (pd != null && pd.IsBrowsable)
         {
            Hidded = false;
            Visible = true;
            // Stops EditValueChanging from writing the loaded value back into the object and
            // raising OnChanged.
            lockChanged = true;
            try
            {
               var v = pd.GetValue(obj);
               if (v is DateTime)
               {
                  // IxsafenDateTime.MinValue marks an empty date and is shown as a blank editor
                  // rather than as that date.
                  if ((DateTime)v == IxsafenDateTime.MinValue)
                     dateTimePicker.EditValue = null;
                  else
                     dateTimePicker.EditValue = (DateTime)v;
                  dateTimePicker.Enabled = true;
               }
               else
               {
                  // A null or non-DateTime value leaves the editor's previous value showing, but
                  // disabled.
                  dateTimePicker.Enabled = false;
               }
               // Each check can only clear Enabled, so editing needs a DateTime value, an object
               // that allows manual edit and a writable property.
               dateTimePicker.Enabled &= obj.CanManualEdit();
               dateTimePicker.Enabled &= !pd.IsReadOnly;
            }
            finally
            {
               lockChanged = false;
            }
         }
         else
         {
            // In the designer the control stays visible so it can still be placed and configured.
            if(!DesignMode)
            {
               Hidded = true;
               Visible = false;
            }

            dateTimePicker.Enabled = false;
         }
      }

	   protected override void OnVisibleChanged(EventArgs e)
      {
         base.OnVisibleChanged(e);
         // Re-reads the value on becoming visible so the editor shows the object's current state.
         if (Visible)
            UpdateControls();
      }

	   protected override void OnFontChanged(EventArgs e)
      {
         base.OnFontChanged(e);
         this.dateTimePicker.Font = Font;
      }

      protected override void OnSizeChanged(EventArgs e)
      {
         base.OnSizeChanged(e);
         // Keeps the dropdown button square by matching its width to the editor height.
         dateTimePicker.Properties.Buttons[0].Width = dateTimePicker.Height;
      }

	   [DisplayName("Имя свойства")]
      [Category("Данные")]
      [Editor(typeof(FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public string PropName
      {
         get { return propName; }
         set {
            propName = value;
            // Only re-reads through the current pd; the descriptor is matched to the new name on
            // the next SetObjects.
            UpdateControls();
         }
      }

	   private void checkBox_CheckStateChanged(object sender, EventArgs e)
      {

      }

      /// <summary>
      /// Replaces the entry and rebinds only when index equals this control's Index; a missing list
      /// or another index is ignored.
      /// </summary>
      void IDataFormElement.SetObject(DBObject obj, int index)
      {
         if (objects != null && objects.Count > index)
         {
            if(index == Index)
            {
               objects[index] = obj;
               ((IDataFormElement)this).SetObjects(objects);
            }
         }
      }

      [Browsable(false)]
      public PropertyDescriptor PropertyDescriptor
      {
         get { return pd; }
      }

      event EventHandler IXtraResizableControl.Changed
      {
         // Empty accessors mean the layout is never notified through this event.
         add { }
         remove {  }
      }

      bool IXtraResizableControl.IsCaptionVisible
      {
         get { return true; }
      }

      private void dateTimePicker_EditValueChanging(object sender, ChangingEventArgs e)
      {
         if(!lockChanged)
         {
            // Runs only for user edits, since UpdateControls sets lockChanged; e.NewValue is
            // passed to the descriptor unconverted.
            pd.SetValue(obj, e.NewValue);
            OnChanged();
         }
      }

      Size IXtraResizableControl.MaxSize
      {
         // The layout can stretch the width from 150 to 1000 pixels, but the height stays the
         // editor's own.
         get { return new Size(1000, dateTimePicker.Height); }
      }

      Size IXtraResizableControl.MinSize
      {
         get { return new Size(150, dateTimePicker.Height); }
      }

      protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			// The bound list, object and descriptor are released whether or not disposing is true.
			objects = null;
			obj = null;
			pd = null;
			base.Dispose( disposing );
		}

      #region Component Designer generated code

      /// <summary>
      /// The display, edit and mask formats all use the "D" long date pattern, so no time part is
      /// shown or typed.
      /// </summary>
      private void InitializeComponent()
		{
         this.dateTimePicker = new DevExpress.XtraEditors.DateEdit();
         ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker.Properties.VistaTimeProperties)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker.Properties)).BeginInit();
         this.SuspendLayout();
         // 
         // dateTimePicker
         // 
         this.dateTimePicker.Dock = System.Windows.Forms.DockStyle.Fill;
         this.dateTimePicker.EditValue = new System.DateTime(2012, 2, 24, 9, 30, 24, 0);
         this.dateTimePicker.Location = new System.Drawing.Point(0, 0);
         this.dateTimePicker.Name = "dateTimePicker";
         this.dateTimePicker.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
         this.dateTimePicker.Properties.DisplayFormat.FormatString = "D";
         this.dateTimePicker.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
         this.dateTimePicker.Properties.EditFormat.FormatString = "D";
         this.dateTimePicker.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
         this.dateTimePicker.Properties.Mask.EditMask = "D";
         this.dateTimePicker.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
         this.dateTimePicker.Size = new System.Drawing.Size(142, 20);
         this.dateTimePicker.TabIndex = 1;
         this.dateTimePicker.EditValueChanged += new System.EventHandler(this.checkBox_CheckStateChanged);
         this.dateTimePicker.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.dateTimePicker_EditValueChanging);
         // 
         // FormDate
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.Controls.Add(this.dateTimePicker);
         this.Name = "FormDate";
         this.Size = new System.Drawing.Size(142, 20);
         ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker.Properties.VistaTimeProperties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker.Properties)).EndInit();
         this.ResumeLayout(false);

		}
		#endregion
	}
}
