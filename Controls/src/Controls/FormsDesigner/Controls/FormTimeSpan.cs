/*
 * Edits a TimeSpan property of one record as whole hours and minutes in two NumericUpDown boxes
 * with hour and minute captions. Unlike the DateEdit controls it binds through the record's
 * property template: PropertyDescriptor builds a PropPropertyDescriptor from obj and PropName each
 * time it is read and is null when no template matches. SetObjects picks the record at Index,
 * UpdateControls loads the value and sets Enabled and visibility, and the ValueChanged handler
 * shared by both boxes writes the combined duration back. PropName must be set before SetObjects,
 * because an empty name makes SetObjects return early.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using Calculation.Database;
using Calculation.Controls.FormsDesigner.Controls.Converters;
using DevExpress.Utils.Controls;
using System.Drawing.Design;

namespace Calculation.Controls.FormsDesigner.Controls
{
	[ToolboxBitmap(typeof(FormTimeSpan), "ToolBox.Clock.png")]
   public class FormTimeSpan : BaseFormControl, IDataFormElement, IShowElement, IXtraResizableControl, IPropertyDescriptorItem
   {
      private FormTypeDescriptorContext context;
      private FormServiceProvider service;
      /// <summary>
      /// True while UpdateControls assigns the boxes, so their ValueChanged events are not written
      /// back to the record.
      /// </summary>
      private bool lockChanged;
      private DBObject obj;
      private DBObjectList objects;
      string propName;
      private System.Windows.Forms.NumericUpDown numericMinites;
      private System.Windows.Forms.NumericUpDown numericHours;
      private Calculation.BaseControls.IxsafenLabel alnezaLabel2;
      private Calculation.BaseControls.IxsafenLabel alnezaLabel1;
      /// <summary>
      /// numericMinites and numericHours hold the duration as separate whole hours and minutes.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      public FormTimeSpan()
      {
         InitializeComponent();
         // Raises the designer's 23-hour limit so durations over a day fit, e.g. 50 h 30 min shows
         // as 50 and 30.
         numericHours.Maximum = 100000000;
         numericMinites.Maximum = 100000000;
      }

      /// <summary>
      /// True for the three names listed here, otherwise the base class decides.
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

      /// <summary>
      /// Seconds are dropped: a stored 1:30:45 reads back as 1 h 30 min.
      /// </summary>
      public TimeSpan Value
      {
         // Hours may exceed 23: 50 hours and 30 minutes give 2.02:30:00.
         get { return new TimeSpan((int) numericHours.Value, (int) numericMinites.Value, 0); }
         set
         {
            // Negative durations are skipped, so the boxes keep their previous values.
            if ((int) value.TotalHours >= 0)
               numericHours.Value = (int) value.TotalHours;
            if (value.Minutes >= 0)
               numericMinites.Value =  value.Minutes;
         }
      }

      void IDataFormElement.SetObjects(DBObjectList objs)
      {
         try
         {
            // With no PropName the call returns before setting objectSetted, so the control stays
            // as it is.
            if(PropName == null || PropName == String.Empty) return;
            objects = objs;
            objectSetted = true;
            // Unlike FormDate, an empty or short list leaves the earlier record bound.
            if (objects != null && objects.Count > Index)
            {
               // No descriptor lookup happens here; PropertyDescriptor reads obj and PropName
               // fresh on each access.
               obj = objects[Index];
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
      /// <summary>
      /// Reloads the boxes from the record before repainting.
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

      private bool objectSetted = false;

      public void UpdateControls()
      {
         if (!objectSetted)
            return;
         // PropertyDescriptor is rebuilt on every access from the record's template for PropName,
         // so each use reads current state.
         if (PropertyDescriptor != null && PropertyDescriptor.IsBrowsable)
         {
            Hidded = false;
            Visible = true;
            lockChanged = true;
            try
            {
               // Only a non-null value whose template type is TimeSpan enables editing.
               if (PropertyDescriptor.Value != null && PropertyDescriptor.PropertyTemplate.Type == PropertyType.TimeSpan)
               {
                  // Assigned under lockChanged, so loading the boxes does not write the same value
                  // back.
                  Value = (TimeSpan)PropertyDescriptor.Value;
                  numericHours.Enabled = true;
                  numericMinites.Enabled = true;
               }
               else
               {
                  numericHours.Enabled = false;
                  numericMinites.Enabled = false;
               }
               // Besides the descriptor's own flag, the template's ReadOnly flag also locks the
               // boxes.
               numericHours.Enabled &= obj.CanManualEdit() &
                                       !PropertyDescriptor.IsReadOnly & !PropertyDescriptor.PropertyTemplate.ReadOnly;
               // The single & evaluates every operand, so CanManualEdit and both ReadOnly checks
               // run for each box.
               numericMinites.Enabled &= obj.CanManualEdit() &
                                         !PropertyDescriptor.IsReadOnly & !PropertyDescriptor.PropertyTemplate.ReadOnly;
            }
            finally
            {
               lockChanged = false;
            }
         }
         else
         {
            numericHours.Enabled = false;
            numericMinites.Enabled = false;
            // Zeroes the boxes, then ResetText clears the shown text for a missing property.
            lockChanged = true;
            try
            {
               Value = TimeSpan.Zero;
               numericHours.ResetText();
               numericMinites.ResetText();
            }
            finally
            {
               lockChanged = false;
            }
            // In the designer the control stays visible with empty boxes so it can still be
            // placed.
            if (!DesignMode)
            {
               Hidded = true;
               Visible = false;
            }
         }
      }

      /// <summary>
      /// Null when no record is bound or the record has no template for PropName; a new descriptor
      /// is built on every read.
      /// </summary>
      [Browsable(false)]
      public PropPropertyDescriptor PropertyDescriptor
      {
         get
         {
            if (obj != null && (obj as IElementWithProperties).GetPropertyTemplate(PropName) != null)
               return new PropPropertyDescriptor(obj as IElementWithProperties, PropName);
            else
               return null;
         }
      }

      /// <summary>
      /// Gives IPropertyDescriptorItem callers the same descriptor, typed as the base
      /// PropertyDescriptor.
      /// </summary>
      PropertyDescriptor IPropertyDescriptorItem.PropertyDescriptor
      {
         get { return PropertyDescriptor; }
      }

      protected override void OnVisibleChanged(EventArgs e)
      {
         base.OnVisibleChanged(e);
         if (Visible)
            UpdateControls();
      }

      bool IXtraResizableControl.IsCaptionVisible
      {
         get { return true; }
      }

      Size IXtraResizableControl.MaxSize
      {
         get { return new Size(1000, numericHours.Height); }
      }

      /// <summary>
      /// The minimum width matches the designer width of 153, which fits both boxes and both
      /// captions.
      /// </summary>
      Size IXtraResizableControl.MinSize
      {
         get { return new Size(153, numericHours.Height); }
      }

      /// <summary>
      /// Setting the name only stores it; the next SetObjects or Refresh uses it, and an empty name
      /// makes SetObjects skip binding.
      /// </summary>
      [DisplayName("Имя свойства")]
      [Category("Данные")]
      [Editor(typeof(FormPropertyEditor), typeof(UITypeEditor))]
      public string PropName
      {
         get { return propName; }
         set
         {
            propName = value;
         }
      }

      /// <summary>
      /// Fires on either box's change and writes the whole duration back, so changing minutes also
      /// rewrites the hours.
      /// </summary>
      private void checkBox_CheckStateChanged(object sender, EventArgs e)
      {
         if (!lockChanged)
         {
            // Value combines both boxes with zero seconds, so any edit drops stored seconds:
            // 1:30:45 with minutes changed to 31 is written as 1:31:00.
            PropertyDescriptor.SetValue( Value);
            OnChanged();
         }
      }

      /// <summary>
      /// Rebinds only when the replaced record is at this control's Index and the index lies within
      /// the list.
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

      protected override void Dispose(bool disposing)
      {
         if (disposing && (components != null))
         {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code

      /// <summary>
      /// The Maximum values set here, 59 minutes and 23 hours, are replaced by the constructor
      /// right after this runs.
      /// </summary>
      private void InitializeComponent()
      {
         this.numericMinites = new System.Windows.Forms.NumericUpDown();
         this.numericHours = new System.Windows.Forms.NumericUpDown();
         this.alnezaLabel2 = new Calculation.BaseControls.IxsafenLabel();
         this.alnezaLabel1 = new Calculation.BaseControls.IxsafenLabel();
         ((System.ComponentModel.ISupportInitialize)(this.numericMinites)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.numericHours)).BeginInit();
         this.SuspendLayout();
         // 
         // numericMinites
         // 
         this.numericMinites.Location = new System.Drawing.Point(68, 0);
         this.numericMinites.Maximum = new decimal(new int[] {
            59,
            0,
            0,
            0});
         this.numericMinites.Name = "numericMinites";
         this.numericMinites.Size = new System.Drawing.Size(44, 20);
         this.numericMinites.TabIndex = 7;
         this.numericMinites.ValueChanged += new System.EventHandler(this.checkBox_CheckStateChanged);
         // 
         // numericHours
         // 
         this.numericHours.Location = new System.Drawing.Point(0, 0);
         this.numericHours.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
         this.numericHours.Name = "numericHours";
         this.numericHours.Size = new System.Drawing.Size(44, 20);
         this.numericHours.TabIndex = 8;
         this.numericHours.ValueChanged += new System.EventHandler(this.checkBox_CheckStateChanged);
         // 
         // alnezaLabel2
         // 
         this.alnezaLabel2.Location = new System.Drawing.Point(118, 0);
         this.alnezaLabel2.Name = "alnezaLabel2";
         this.alnezaLabel2.Size = new System.Drawing.Size(33, 20);
         this.alnezaLabel2.TabIndex = 6;
         this.alnezaLabel2.Values.Text = "мин";
         // 
         // alnezaLabel1
         // 
         this.alnezaLabel1.Location = new System.Drawing.Point(50, 0);
         this.alnezaLabel1.Name = "alnezaLabel1";
         this.alnezaLabel1.Size = new System.Drawing.Size(17, 20);
         this.alnezaLabel1.TabIndex = 5;
         this.alnezaLabel1.Values.Text = "ч";
         // 
         // FormTimeSpan
         // 
         this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
         this.Controls.Add(this.numericMinites);
         this.Controls.Add(this.numericHours);
         this.Controls.Add(this.alnezaLabel2);
         this.Controls.Add(this.alnezaLabel1);
         this.Size = new System.Drawing.Size(153, 20);
         ((System.ComponentModel.ISupportInitialize)(this.numericMinites)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.numericHours)).EndInit();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion
   }
}
