/*
 * Edits a DateTime property of one record from a DBObjectList with a DevExpress DateEdit that
 * shows date and time in the "f" pattern. A host calls SetObjects, or SetObject for one replaced
 * record; the control takes the record at Index, looks up the browsable property named by
 * PropName, and UpdateControls loads the value, shows or hides the control and sets Enabled. User
 * edits go back through the EditValueChanging handler, which writes each new value into the record
 * through the descriptor and raises OnChanged. The lockChanged flag tells those edits apart from
 * loads done by UpdateControls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;

using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using DevExpress.Utils.Controls;
using Service;

namespace Calculation.Controls.FormsDesigner.Controls
{
	/// <summary>
	/// Data-bound date-and-time editor; same binding rules as FormDate with the full "f" format.
	/// </summary>
	[ToolboxBitmap(typeof(FormDateTime), "ToolBox.Date-Time-2.png")]
	public class FormDateTime : BaseFormControl, IDataFormElement, IShowElement, IPropertyDescriptorItem, IXtraResizableControl
	{
		/// <summary>
		/// Descriptor of the bound property; null when no record is bound or no browsable property
		/// matches PropName, which makes UpdateControls hide the control.
		/// </summary>
		private PropertyDescriptor pd;
      private FormTypeDescriptorContext context;
      private FormServiceProvider service;
		/// <summary>
		/// True only while UpdateControls writes into the editor, so the change handler skips
		/// writing back.
		/// </summary>
		private bool lockChanged;
		private DBObject obj;
		private DBObjectList objects;
		string propName;
		private DevExpress.XtraEditors.DateEdit dateTimePicker;
		private System.ComponentModel.IContainer components = null;

		public FormDateTime()
		{
			InitializeComponent();
		}
	   /// <summary>
	   /// True for the three names listed here, otherwise the base class decides; "PropName"
	   /// returns true without asking the base.
	   /// </summary>
	   public override bool FilterProp(string name)
      {
         string[] a = new string[] { "PropName", "ControlText", "ControlFont" };
         List<string> list = new List<string>();
         list.AddRange(a);
         bool b = list.Contains(name);
         if (b)
            return true;
         else
            return base.FilterProp(name);
      }

	   [Browsable(false)]
      public PropertyDescriptor PropertyDescriptor
      {
         get { return pd; }
      }

	   protected override void OnSizeChanged(EventArgs e)
      {
         base.OnSizeChanged(e);
         dateTimePicker.Properties.Buttons[0].Width = dateTimePicker.Height;
      }

	   protected override void OnFontChanged(EventArgs e)
      {
         base.OnFontChanged(e);
         this.dateTimePicker.Font = this.Font;
      }

	   /// <summary>
	   /// Picks the record at Index: with Index 2, a three-record list binds objects[2], while a
	   /// two-record list clears the binding.
	   /// </summary>
	   void IDataFormElement.SetObjects(DBObjectList objs)
      {
         try
         {
            
            objects = objs;
            // Set before UpdateControls so that call is not skipped; an empty or short list then
            // clears the binding and hides the control.
            objectSetted = true;
            if (objects != null && objects.Count > Index)
            {
               obj = objects[Index];
               // TypeDescriptor.GetProperties on the instance includes properties a record
               // supplies through ICustomTypeDescriptor.
               PropertyDescriptorCollection allPropertiesColl = TypeDescriptor.GetProperties(obj);

               pd = null;
               // Get a collection of the property descriptors for the data class.
               foreach (PropertyDescriptor prop in allPropertiesColl)
               {
                  // Only a browsable property with exactly this name binds; otherwise pd stays
                  // null and the control hides.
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

               // Runs only after obj and pd are both assigned, because UpdateControls reads the
               // value from obj through pd.
               UpdateControls();
            }
            else
            {
               // The list is dropped too, so SetObject calls are ignored until SetObjects receives
               // a usable list again.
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
	   /// <summary>
	   /// Reloads the value from the record before repainting.
	   /// </summary>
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

      public void UpdateControls()
      {
         if (!objectSetted)
            return;
         // Here the lock covers the hidden branch too, because clearing EditValue in the designer
         // also raises EditValueChanging.
         lockChanged = true;
         try
         {
            if (pd != null && pd.IsBrowsable)
            {
               Hidded = false;
               Visible = true;
               // Read fresh on each call, so a change made to the record elsewhere shows on the
               // next Refresh.
               var v = pd.GetValue(obj);
               if (v is DateTime)
               {
                  // IxsafenDateTime.MinValue marks an empty date and is shown blank.
                  if ((DateTime)v == IxsafenDateTime.MinValue)
                     dateTimePicker.EditValue = null;
                  else
                     dateTimePicker.EditValue = (DateTime)v;
                  dateTimePicker.Enabled = true;
               }
               else
               {
                  dateTimePicker.Enabled = false;
               }
               // A non-DateTime value, a record that refuses manual edit, or a read-only property
               // each leave the editor disabled.
               dateTimePicker.Enabled &= obj.CanManualEdit();
               dateTimePicker.Enabled &= !pd.IsReadOnly;
            }
            else
            {
               if(!DesignMode)
               {
                  Hidded = true;
                  Visible = false;
               }
               else
               {
                  // In the designer the control stays visible but shows no sample value.
                  dateTimePicker.EditValue = null;
               }
               dateTimePicker.Enabled = false;
            }
         }
         finally
         {
            lockChanged = false;
         }
      }
	   /// <summary>
	   /// A control made visible later picks up changes made to the record while it was hidden.
	   /// </summary>
	   protected override void OnVisibleChanged(EventArgs e)
      {
         base.OnVisibleChanged(e);
         if (Visible)
            UpdateControls();
      }

	   /// <summary>
	   /// Unlike FormDate, setting the name only stores it; pd is looked up again only by the next
	   /// SetObjects or SetObject call.
	   /// </summary>
	   [DisplayName("Имя свойства")]
      [Category("Данные")]
      [Editor(typeof(FormPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
      public string PropName
      {
         get { return propName; }
         set {
            propName = value;
         }
      }

	   /// <summary>
	   /// Attached to EditValueChanged with an empty body; writes to the record happen in
	   /// dateTimePicker_EditValueChanging.
	   /// </summary>
	   private void checkBox_CheckStateChanged(object sender, EventArgs e)
      {
      }

      /// <summary>
      /// Rebinds only when the replaced record is the one at this control's Index.
      /// </summary>
      void IDataFormElement.SetObject(DBObject obj, int index)
      {
         // Guards objects[index]: index 3 on a three-record list is ignored.
         if (objects != null && objects.Count > index)
         {
            if(index == Index)
            {
               objects[index] = obj;
               ((IDataFormElement)this).SetObjects(objects);
            }
         }
      }

      bool IDataFormElement.ObjectSetted
      {
         get { return objectSetted;}
      }
      private bool objectSetted = false;

      /// <summary>
      /// Each change is written to the record while editing; a cleared editor writes null.
      /// </summary>
      private void dateTimePicker_EditValueChanging(object sender, DevExpress.XtraEditors.Controls.ChangingEventArgs e)
      {
         // OnChanged follows SetValue, so listeners see the record already updated.
         if(!lockChanged)
         {
            pd.SetValue(obj, e.NewValue);
            OnChanged();
         }
      }

      bool IXtraResizableControl.IsCaptionVisible
      {
         get { return true; }
      }

      /// <summary>
      /// Layout may stretch the width between 150 and 1000 pixels, but the height stays the
      /// editor's own height.
      /// </summary>
      Size IXtraResizableControl.MaxSize
      {
         get { return new Size(1000, dateTimePicker.Height); }
      }

      Size IXtraResizableControl.MinSize
      {
         get { return new Size(150, dateTimePicker.Height); }
      }

      /// <summary>
      /// References to the list, record and descriptor are cleared whether or not disposing is
      /// true.
      /// </summary>
      protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			objects = null;
			obj = null;
			pd = null;
			base.Dispose( disposing );
		}

      #region Component Designer generated code

      /// <summary>
      /// The sample EditValue set here is replaced by the bound value once UpdateControls runs;
      /// display, edit and mask all use the "f" pattern, long date with short time.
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
         this.dateTimePicker.Properties.DisplayFormat.FormatString = "f";
         this.dateTimePicker.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
         this.dateTimePicker.Properties.EditFormat.FormatString = "f";
         this.dateTimePicker.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
         this.dateTimePicker.Properties.Mask.EditMask = "f";
         this.dateTimePicker.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
         this.dateTimePicker.Size = new System.Drawing.Size(150, 20);
         this.dateTimePicker.TabIndex = 0;
         this.dateTimePicker.EditValueChanged += new System.EventHandler(this.checkBox_CheckStateChanged);
         this.dateTimePicker.EditValueChanging += new DevExpress.XtraEditors.Controls.ChangingEventHandler(this.dateTimePicker_EditValueChanging);
         // 
         // FormDateTime
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.Controls.Add(this.dateTimePicker);
         this.Name = "FormDateTime";
         this.Size = new System.Drawing.Size(150, 20);
         ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker.Properties.VistaTimeProperties)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.dateTimePicker.Properties)).EndInit();
         this.ResumeLayout(false);
      }

      #endregion
   }
}
